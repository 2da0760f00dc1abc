using UnityEngine;

// Observable is a car model that's being observed - actually being driven
// by a human..
public class mbObservable : MonoBehaviour
{
    public float mNearLookDist = 10.0f;
    public float mFarLookDist = 50.0f;

    public bool mRearView;
    public bool mZoomedOut;
    public bool mHasFirstPerson;
    public bool mIsFirstPerson;
    public Vector3 mFirstPersonLocalPos;
    public float mCamShake;

    public void ShakeCamera(float inAmount)
    {
        // Keeps the strongest shake requested, so smaller requests do not reduce it.
        mCamShake = Mathf.Max(mCamShake, inAmount);
    }

    public void LoadCameraPrefs()
    {
        Main.LoadCameraPrefs(out mIsFirstPerson, out mZoomedOut);
        Debug.Log("Zoomed out is: " + mZoomedOut);
    }
}
