/*
 * Holds per-class tuning multipliers, all defaulting to 1, on a scene object. GetClassFromName
 * finds the child named inName under RaceClasses and returns its component, logging an error and
 * returning null when either is missing.
 */
using UnityEngine;

public class mbRaceClass : MonoBehaviour {

    public string mTitle;
    public float mGravity                   = 1.0f;
    /// <summary>
    /// Also scales the pacer's thrust in mbPacer.ApplyRaceClass.
    /// </summary>
    public float mCarSpeed                  = 1.0f;     
    public float mCarAccel                  = 1.0f;
    public float mCarDownforce              = 1.0f;
    public float mWheelGrip                 = 1.0f;
    public float mSlipstreamStrength        = 1.0f;
    public float mSlipstreamDecayRate       = 1.0f;
    public float mSlipstreamGrowthRate      = 1.0f;
    
    
    static public mbRaceClass GetClassFromName ( string inName ) {
        GameObject classChild = GameObject.Find ( "RaceClasses/" + inName );
        if ( classChild != null ) {
            mbRaceClass classType = classChild.GetComponent<mbRaceClass>();
            if ( classType != null ) {
                return classType;
            }
        }
        Debug.LogError ( "Failed to find race class called " + inName );
        return null;
    }

}
