/*
 * Draws a line through positions fed in by AddTrackPiece, keeping at most one point per road
 * segment. Its colours fade in from transparent once Main.gGameTime passes five seconds. Start
 * caches the LineRenderer that Setup needs, so Setup must come after it. Setup hides the object
 * when there are no humans and otherwise resets the point buffer.
 */
using UnityEngine;

public class mbOverheadWires : MonoBehaviour
{
    const float kFadeInTime = 7.0f;
    float mStartTime = 5.0f;
    LineRenderer mTrackLine;
    Vector3[] mPoints;
    int mIdx;

    Color mStartColour;
    Color mEndColour;

    private int mNumSegs;

    void Start()
    {
        mTrackLine = GetComponent<LineRenderer>();
        mEndColour = Color.red;
        mStartColour = Color.cyan;
    }

    public void Setup()
    {
        if (Main.gNumHumans == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        mNumSegs = Main.mRoad.GetTotalSegNum();
        mPoints = new Vector3[mNumSegs];
        mIdx = 0;

        for (int i = mIdx; i < mPoints.Length; i++)
            mPoints[i] = Vector3.zero;

        mEndColour = Color.red;
        mStartColour = Color.cyan;
        mTrackLine.SetColors(new Color(0, 0, 0, 0), new Color(0, 0, 0, 0));
    }

    void Update()
    {
        float elapsed = Main.gGameTime - mStartTime;
        // Colours change only between 5 and 12 seconds of game time and keep their last value
        // outside that window.
        if (elapsed < 0 || elapsed > kFadeInTime)
            return;
        float alpha = elapsed / kFadeInTime;
        alpha = Ont.QuadUnitFloat(alpha, 1.0f);
        alpha *= 0.65f;
        mEndColour.a = alpha;
        mStartColour.a = alpha;
        mTrackLine.SetColors(mStartColour, mEndColour);
    }

    // Add a new point to the track line..
    public void AddTrackPiece(Vector3 pos)
    {
        // Optimisation if we've got humans but we're not able to draw..
        if (!gameObject.activeInHierarchy)
            return;

        // Replays don't know what's drawn in the scene, so we can't really use a line renderer.
        if (mbReplayable.IsReplay())
        {
            // In a replay the object is switched off, after which the activeInHierarchy check
            // returns early on every later call.
            gameObject.SetActive(false);
            return;
        }

        // Once the buffer is full, the oldest point is dropped and the rest shift down, so with 3
        // segments [a, b, c] plus d becomes [b, c, d].
        if (mIdx == mNumSegs)
        {
            for (int i = 0; i < mPoints.Length - 1; i++)
                mPoints[i] = mPoints[i + 1];
            mPoints[mNumSegs - 1] = pos;
            mTrackLine.SetPositions(mPoints);
        }
        else
        {
            // Until the buffer is full, the vertex count grows by one and only the filled prefix
            // is passed, so no unset points are drawn.
            mTrackLine.SetVertexCount(mIdx + 1);
            mPoints[mIdx] = pos;
            mIdx++;

            Vector3[] visible;
            int s = mIdx;
            visible = new Vector3[s];
            for (int i = 0; i < s; i++)
            {
                visible[i] = mPoints[i];
            }
            mTrackLine.SetPositions(visible);
        }
    }
}
