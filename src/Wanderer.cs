/*
 * Steers a path toward random target orientations. Each target is the current facing randomly
 * perturbed. Every step moves the orientation's Ont.AngleAxisFromQuat vector along a unit turn
 * direction, scaled by the parent's manoeuvre speed, the turn speed and the frame time. The
 * previous turn direction is blended in with an inertia weight that fades from 1 to 0 over
 * kInertiaDuration seconds. A new target is picked when the path comes close to the target, passes
 * it, or spends longer than kLongestSegmentDuration on it.
 */
using UnityEngine;

public class Wanderer : iRibbonProvider
{
    private uint mSeed;
    private Quaternion mNextAngle;
    private Vector3 mNextAngAx;
    private Vector3 mTurnAngAx;
    private Vector3 mInertiaAngAx;
    private float mInertiaFade;
	private float mTurnSpeed;
    private mbPacer mParent;

    private float kInertiaDuration = 2.0f;
    private float kLongestSegmentDuration = 20.0f;

    private float mSegmentStartTime;

    public void Reset( Vector3 startPos, Quaternion startOrient, uint seed, mbPacer inParent )
    {
        mParent = inParent;
        mSeed = seed;
        // The turn is cleared before NewTarget, so the first segment starts with no inertia to
        // blend.
        mInertiaAngAx = mTurnAngAx = Vector3.zero;
        mInertiaFade = 0.0f;
        NewTarget( startOrient );
        mTurnSpeed = 60.0f;
    }

    public void IncrementPos( float step, Vector3 inPos, Quaternion inOrient,
							 out Vector3 outPos, out Quaternion outOrient )
    {
        Vector3 inAngAx = Ont.AngleAxisFromQuat( inOrient );
        if ( mInertiaFade > 0.0f )
        {
            mInertiaFade -= Time.deltaTime / kInertiaDuration;
            if ( mInertiaFade < 0.0f ) { mInertiaFade = 0.0f; }
        }


        // The new turn gets weight 1 - mInertiaFade and the old one mInertiaFade; at a fade of
        // 0.5, each contributes half.
        Vector3 outAngAx = inAngAx + mTurnAngAx * mParent.GetManoeverSpeed() * mTurnSpeed * Time.deltaTime * ( 1.0f - mInertiaFade );
        if ( mInertiaFade > 0.0f )
        {
            outAngAx += mInertiaAngAx * mParent.GetManoeverSpeed() * mTurnSpeed * Time.deltaTime * mInertiaFade;
        }

        // Are we close enough to the next-target axis?
        if ( Mathf.Abs( Mathf.Sin( ( outAngAx - mNextAngAx ).magnitude * Mathf.Deg2Rad ) ) <  0.01f )
        {
            NewTarget( inOrient );
        }

        // Did we just cross over the next-target axis?
        if ( Vector3.Dot( outAngAx - mNextAngAx, inAngAx - mNextAngAx ) <= 0.0f )
        {
            NewTarget( inOrient );
        }

        // ... or have we been wandering too long? (we don't always hit the target because of the set-speed nature)
        if ( Time.time - mSegmentStartTime > kLongestSegmentDuration )
        {
            NewTarget( inOrient );
        }

        outOrient = Ont.QuatFromAngleAxis( outAngAx );
        outPos = inPos + step * ( outOrient * Vector3.forward );
    }

    private void NewTarget( Quaternion currentOrient )
    {
        mNextAngle = PerturbPose( currentOrient );
        mInertiaAngAx = mTurnAngAx;
        mNextAngAx = Ont.AngleAxisFromQuat( mNextAngle );
        Vector3 currentAxis = Ont.AngleAxisFromQuat( currentOrient );
        mTurnAngAx = ( mNextAngAx - currentAxis );
        // Unit length, so turn speed depends on the scale factors and not on the distance to the
        // target, which is why the timeout below is needed.
        mTurnAngAx = mTurnAngAx.normalized;
        mInertiaFade = 1.0f;

        mSegmentStartTime = Time.time;
    }

    private Quaternion PerturbPose( Quaternion inPose )
    {
        Vector3 fwd = inPose * Vector3.forward;

        Vector3 pacerPos = mParent.transform.position;
        // 10000 × 8 × 8 = 640000, so this applies beyond 800 units from the origin. The base
        // direction then becomes a length-3 vector pointing back toward the origin, which
        // outweighs the unit forward used otherwise.
        if ( pacerPos.sqrMagnitude > ( 10000.0f * 8.0f * 8.0f ) ) 
        { 
            fwd = pacerPos.normalized * -3.0f; 
        }

        Vector3 newFwd = 3.4f * Ont.RndVec3() + fwd; 
        newFwd = newFwd.normalized;

        Vector3 newUp = 4.4f * Ont.RndVec3() + inPose * Vector3.up;
        newUp = newUp.normalized;

        Quaternion outPose = Quaternion.LookRotation( newFwd, newUp );

        return outPose;
    }
}
