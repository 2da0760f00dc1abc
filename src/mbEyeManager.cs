using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Updates:
///     Orientation of eyes
///     State of eyelids
///     Eye targeting interest - an evolving value, driven by :
///         How interesting other Objects are
///         How far the player is
///         The amount of time Eye has been idle
///         How interesting current target is
/// 
/// Authoring notes : 
///     The base orientation of each eye is considered to set it's orbital sockets.
///     Target should be specified relative to this orbital.
/// </summary>
public class mbEyeManager : MonoBehaviour
{
    // Eyes will turn at a finite rate - how quickly they look around
    private const float kEyeSpeed = 580f;	// In degrees, per second. Should be enough to cross the eye orbit over the space of two blinks.

    /// <summary>
    /// mEye, mUpperLid and mLowerLid are matched by index; both lid arrays must be at least as long
    /// as mEye.
    /// </summary>
    public Transform[] mEye;
    public Transform[] mUpperLid;
    public Transform[] mLowerLid;

    // Interesting things
    private static List<Transform> mPoi = null;
    private Vector3 mTargetPos;
    private Transform mTarget;
    private Transform mPrevTarget;
    private float mLookTime;                            // ** Timestamp of the last point of interest focus **
    private float mInterest;
    private float mTargetOpenAmount;
    private float mOpenAmount;
    private float mMaxEyeAngle = 30f;
    private float mEyePitch;
    private float mEyeYaw;
    private float mBlinkCtr;
    private Quaternion mBaseOrient;
    private Quaternion mInvBaseOrient;

    // Global controls
    private static List<mbEyeManager> gEyeManagers;

    // Initialise this Eye Manager
    private void Start()
    {
        mTarget = null;
        mPrevTarget = null;
        // The first eye's rest rotation is used as the orbital base for all eyes.
        mBaseOrient = mEye[0].localRotation;
        mInvBaseOrient = Quaternion.Inverse(mBaseOrient);

        if (gEyeManagers == null)
        {
            InitEyeManagers();
        }

        gEyeManagers.Add(this);

        mTargetOpenAmount = mOpenAmount = 0.7f;
    }

    static public void InitEyeManagers()
    {
        gEyeManagers = new List<mbEyeManager>();
        mPoi = new List<Transform>();
    }

    // Update the eyeball
    private void Update()
    {
        // Open/close eye at random rate
        mOpenAmount = Ont.EaseTo(mOpenAmount, mTargetOpenAmount, 2f, Time.deltaTime);

        if (Ont.RndFloat() < 0.01f)
        {
            // Squaring biases towards low values, so the target opening is mostly near 1 and never
            // below 0.2.
            mTargetOpenAmount = UnityEngine.Random.value;
            mTargetOpenAmount *= mTargetOpenAmount;
            mTargetOpenAmount = 1f - (mTargetOpenAmount * 0.8f);
        }

        UpdateBlinking();
        CheckForNewTarget();

        if (mTarget != null)
        {
            if (!mTarget.gameObject.activeInHierarchy)
            {
                mTarget = null;
            }
            else
            {
                // Interest decays with time since the target was picked: after 2 s it is half of
                // the one second value.
                mInterest = 1f / (Time.time - mLookTime);
                mInterest *= ClassifyPoi(mTarget);
                mTargetPos = mTarget.position;
                // Fade this point of interest if not worthwhile
                if (mInterest < 0.0001f)
                {
                    mTarget = null;
                    mInterest = 0f;
                }
            }
        }
        else
        {
            mInterest = 0f;
        }

        UpdatePupilDir();
        UpdateLids();
    }

    private void UpdatePupilDir()
    {
        // Pivot pupil towards target
        if (mTarget != null)
        {
            foreach (Transform lEye in mEye)
            {
                Quaternion lTarg;
                lTarg = new Quaternion();
                Vector3 lDir = mInvBaseOrient * (lEye.parent.InverseTransformPoint(mTargetPos) - lEye.localPosition);
                lTarg.SetLookRotation(lDir, Vector3.up);
                // Offset from the orbital is turned at most kEyeSpeed degrees per second, then
                // clamped to mMaxEyeAngle.
                Quaternion lOff = mInvBaseOrient * lEye.localRotation;
                lOff = Quaternion.RotateTowards(lOff, lTarg, kEyeSpeed * Time.deltaTime);
                // Clamp delta between Eye and Orbital
                float lDiffAngle;
                Vector3 lDiffAxis;
                lOff.ToAngleAxis(out lDiffAngle, out lDiffAxis);
                if (lDiffAngle > mMaxEyeAngle)
                {
                    lOff = Quaternion.AngleAxis(mMaxEyeAngle, lDiffAxis);
                    lDiffAngle = mMaxEyeAngle;
                }

                // Remember how much the eye is turning
                mEyePitch = lDiffAngle * lDiffAxis.x;
                mEyeYaw = lDiffAngle * lDiffAxis.y;

                lEye.localRotation = mBaseOrient * lOff;
            }
        }
    }

    private void UpdateBlinking()
    {
        mBlinkCtr -= Time.deltaTime;
        if (mBlinkCtr < 0f)
        {
            // Next blink comes 2 to 9 seconds later, weighted towards the short end.
            mBlinkCtr = UnityEngine.Random.value;
            mBlinkCtr *= mBlinkCtr;
            mBlinkCtr *= 7f;
            mBlinkCtr += 2f;
        }

        if (mBlinkCtr < 0.3f)
        {
            float lEyeOpen;

            // The blink closes over 0.1 s then reopens over 0.2 s as the counter runs down; it
            // only ever closes the eye further.
            if (mBlinkCtr < 0.2f)
            {
                lEyeOpen = 1f - mBlinkCtr * 5f;
            }
            else
            {
                lEyeOpen = mBlinkCtr - 0.2f;
                lEyeOpen *= 10f;
            }

            if (lEyeOpen < mOpenAmount)
            {
                mOpenAmount = lEyeOpen;
            }
        }
    }

    private void UpdateLids()
    {
        // Rotate lids
        for (int i = 0; i < mEye.Length; i++)
        {
            Transform lEye = mEye[i];
            Transform lUpper = mUpperLid[i];
            Transform lLower = mLowerLid[i];

            Quaternion lRot = Quaternion.AngleAxis(
                                                    (1f - mOpenAmount) * 55f + (mEyePitch * 0.5f), 					// Look down to close
                                                    Vector3.right
                                                    );

            lUpper.localRotation = lRot;

            lRot = Quaternion.AngleAxis(
                                            (1f - mOpenAmount) * 55f - (mEyePitch * 0.5f), 					// Look down to close
                                            Vector3.left
                                            );
            lLower.localRotation = lRot;
        }
    }

    // Look in the direction of the most interesting Poi
    private void CheckForNewTarget()
    {
        if (mPoi == null)
        {
            return;
        }

        if (mPoi != null && mPoi.Count < 1)
        {
            return;
        }

        // Pick a candidate target at random
        Transform lCandidate = mPoi[Ont.RangedRndInt(mPoi.Count)];
        if ((lCandidate == null) || !lCandidate.gameObject.activeInHierarchy)
        {
            return;
        }

        float lInterest = ClassifyPoi(lCandidate);

        // Ignore the previous target
        if (lCandidate == mPrevTarget)
        {
            // Discourages flicking straight back to the target just left.
            lInterest *= 0.1f;
        }

        // Switch to target if more interesting than previous
        if (lInterest > mInterest)
        {
            NewTarget(lCandidate);
        }
    }

    private float ClassifyPoi(Transform target)
    {
        // A manager never targets itself; -1 loses to any positive interest.
        if (target == base.transform)
        {
            return -1f;
        }

        float lInterest;
        // Direction runs from the target to the eye, so the dot is positive for targets behind
        // this transform's forward.
        Vector3 lDir = base.transform.position - target.position;
        lInterest = Vector3.Dot(base.transform.forward, lDir.normalized);
        float lDist = lDir.magnitude;
        lDist = 1f - Ont.CurveToOne(lDist, 250f);
        lInterest *= lDist;

        return lInterest;
    }

    private void NewTarget(Transform nuTarget)
    {
        mPrevTarget = mTarget;
        mTarget = nuTarget;
        mLookTime = Time.time;
    }

    static public void AddPoi_All(Transform inPoi)
    {
        if (gEyeManagers == null)
        {
            return;
        }

        // Duplicates are rejected so a single Remove takes a point out fully.
        if (mPoi.Contains(inPoi))
        {
            return;
        }

        mPoi.Add(inPoi);
    }

    static public void RemovePoi_All(Transform inPoi)
    {
        if (gEyeManagers == null)
        {
            return;
        }

        mPoi.Remove(inPoi);
    }

    static public void ClearPois_All()
    {
        if (gEyeManagers == null)
        {
            return;
        }

        mPoi.Clear();
    }
}
