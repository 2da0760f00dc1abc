/*
 * Shows an FPS figure near the bottom left of the screen, based on the slowest frame of about the
 * last second rather than an average, and refreshed every 0.4 seconds. Update tracks the two
 * slowest frame durations with their timestamps, and OnGUI draws the last computed value.
 */
using UnityEngine;

public class mbFrameRateMonitor : MonoBehaviour
{
    private const float kSlowFrameMemory = 1f;
    private int mFps;
    private float mLastUpdate;
    private float mLastUiUpdate;
    private float mSlowest;
    private float mSecondSlowest;
    private float mSlowestTime;
    private float mSecondSlowestTime;

	// Use this for initialization
	void Start ()
    {
        mLastUpdate = Time.time;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Update dradetix's quick hack
        float lUpdateDuration = Time.time - mLastUpdate;
        mLastUpdate = Time.time;

        // Entries older than kSlowFrameMemory expire. The second slowest moves up, then its own
        // slot is cleared if it has expired too.
        if (mSlowestTime < mLastUpdate - kSlowFrameMemory)
        {
            mSlowest = mSecondSlowest;
            mSlowestTime = mSecondSlowestTime;
        }
        if (mSecondSlowestTime < mLastUpdate - kSlowFrameMemory)
        {
            mSecondSlowest = 0.0f;
            mSecondSlowestTime = 0.0f;
        }

        // A new duration takes the slowest slot and moves the old one down, or else takes the
        // second slot if it is longer.
        if (lUpdateDuration > mSlowest)
        {
            mSecondSlowest = mSlowest;
            mSecondSlowestTime = mSlowestTime;
            mSlowest = lUpdateDuration;
            mSlowestTime = mLastUpdate;
        }
        else if (lUpdateDuration > mSecondSlowest)
        {
            mSecondSlowest = lUpdateDuration;
            mSecondSlowestTime = mLastUpdate;
        }

        // If enough time has elapsed - show the fps
        if ((Time.time - mLastUiUpdate) > (1.0f / 2.5f))
        {
            // With a slowest frame of 0.04 s this shows 25.
            mFps = (int)(1.0f / mSlowest);
            mLastUiUpdate = Time.time;
        }
    }

    void OnGUI()
    {
        // The label starts at 95% of screen height and is 120 pixels wide.
        GUI.Label(new Rect(10.0f, Screen.height * 0.95f, 120.0f, Screen.height * 0.1f), "FPS:" + mFps);
    }
}
