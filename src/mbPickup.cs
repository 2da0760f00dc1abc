/*
 * Removes a spawned pickup after Main.mGlobal.variables.timeToDestroyPickups seconds, and on any
 * destruction removes it from Main.mGlobal.pickupsInPlay.
 */
using UnityEngine;

public class mbPickup : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
        Invoke ( "DestroySelf", Main.mGlobal.variables.timeToDestroyPickups );
	}

    void DestroySelf () {
        Destroy ( gameObject );
    }

    void OnDestroy () {
        if(Main.mGlobal.pickupsInPlay.Contains(gameObject))
                Main.mGlobal.pickupsInPlay.Remove(gameObject);
    }

}
