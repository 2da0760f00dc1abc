/*
 * Places a collectible at a random point 300 units from the road centre near the end of the track,
 * grows it towards full size, and registers it as a point of interest for the eye managers. Accept
 * consumes it once. Update retires it when the road's TrackPosition for its stored segment falls
 * below zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

public class mbCookie : MonoBehaviour
{
    
    private const float kCookieZoneRadius = 1500f;
    private int mRoadPos;
    private bool mIsAlive;
    public float scale;
    public float expansionRate;
    private float currentScale;
    
	void Start ()
    {
		
	}
	
	void Update ()
    {
        if (mIsAlive && Main.mRoad != null && Main.mRoad.TrackPosition(mRoadPos) < 0f )
        {
            Reset();
        }

        // currentScale rises by expansionRate per second until it reaches scale. The last step can
        // overshoot by up to one frame's growth.
        if (currentScale < scale)
        {
            currentScale += Time.deltaTime * expansionRate;
            transform.localScale = Vector3.one * currentScale;
        }
    }


    public void Reset()
    {

        mIsAlive = false;
        gameObject.SetActive(false);
        mbEyeManager.RemovePoi_All(transform);
    }


    /// <summary>
    /// Returns true only for the first call after Respawn. Later calls return false until it
    /// respawns.
    /// </summary>
    public bool Accept()
    {
        if (!mIsAlive) return false;

        mIsAlive = false;
        gameObject.SetActive(false);
        mbEyeManager.RemovePoi_All(transform);
        return true;
    }
    
    public void Respawn()
    {
        const float kOffset = 300f;
        Vector3 newPos, trackCenter;
        Quaternion trackOrient;
        float aAngle = Random.value * Mathf.PI * 2f;
        // A random point on the unit circle in the local XY plane. At angle π/2 it is (0, 1, 0),
        // which becomes (0, 300, 0) before the track rotation turns it into world space.
        newPos = new Vector3(Mathf.Cos(aAngle), Mathf.Sin(aAngle), 0f);

        bool isValid = Main.mRoad.GetTrackOrientAtPos(0.9f, out trackCenter, out trackOrient);
        // If the road gives no orientation at that position, the cookie is left unmoved and its
        // state unchanged.
        if (!isValid) return;

        newPos *= kOffset;
        newPos = trackOrient * newPos;
        // The offset is added to the track centre at 0.9 along the road.
        newPos += trackCenter;

        transform.position = newPos;
        gameObject.SetActive(true);

        mIsAlive = true;
        mRoadPos = Main.mRoad.SegIdxFromTrackPos(1f);
        // Registration is ignored until the eye managers are initialised, and a transform that is
        // already listed is not added twice.
        mbEyeManager.AddPoi_All(transform);
    }
}
