/*
 * Simulates engine revs and power output once per physics step. FixedUpdate eases revs toward a
 * target set by throttle, rev limit and boost. TransmissionFeedback then blends those revs with
 * the gearbox revs according to clutch slip and derives the power signal that GetOutput scales.
 * Init and a non-zero SetBoostLevel are needed before the first FixedUpdate.
 */
using UnityEngine;

public class cSimpleEngine
{
	float mRevs;
	float mSmoothRevs;
	float mTargetRevs;
	float mPowerRating;
	float mThrottle;
	float mRevLimit;
	float mBoostLevel;
	float mGearRevs;
	float mClutchSlip;
	float mPowerOut;
	float mTuneAccel;
	float mTuneDecel;
	//--

	public cSimpleEngine()
	{

	}

	public void SetBoostLevel(float inBoost)	{ mBoostLevel = inBoost; }

	public void SetPowerRating(float inPower)
	{
		// The rev limit grows with power; for example, Init's rating of 1000 gives 2000 + 30 =
		// 2030.
		mRevLimit = 2000.0f + inPower*0.03f;
		mPowerRating = inPower;
	}

	public float GetSmoothRevs()	{ return mSmoothRevs; }

	public float GetBoostLevel()	{ return mBoostLevel; }

	public void Init(float tuneAcceleration, float tuneDeceleration)
	{
		mRevs = 0.0f;
		mThrottle = 0.0f;
		SetPowerRating(1000);
		mClutchSlip = 1.0f;
		mGearRevs = 0.0f;
		mTuneAccel = tuneAcceleration;
		mTuneDecel = tuneDeceleration;
	}

	public void FixedUpdate(float inThrottlePos)
	{
		// The 0.001 floor keeps the target above zero whenever boost is positive, even at zero
		// throttle.
		mThrottle = Mathf.Clamp(inThrottlePos, 0.001f, 1.0f);

		// Boost scales the ceiling, so a boost level of zero gives a target of zero and makes
		// ProportionalRevs divide by zero.
		mTargetRevs = mThrottle*(mRevLimit * mBoostLevel);

		if(mRevs < mTargetRevs)
		{
			mRevs = Ont.EaseTo(mRevs, mTargetRevs, 0.8f, Time.deltaTime);
		}
		else
		{
			mRevs = Ont.EaseTo(mRevs, mTargetRevs, 1.23f, Time.deltaTime); // Revs drop off faster than revs rize
		}

		float revVal = mRevs;
		revVal = mRevLimit*2.0f * Ont.CurveToOne(revVal, mRevLimit);

		mSmoothRevs = Ont.EaseTo(mSmoothRevs, revVal, 12, Time.deltaTime);
	}

	public void TransmissionFeedback(float clutchSlip, float gearRevs)
	{
		mGearRevs = gearRevs;
		mClutchSlip = clutchSlip;

		// A clutch slip of 1 keeps the engine's own revs and 0 locks them to the gear revs; for
		// example, 0.5 with revs 1000 and gear revs 600 gives 800.
		mRevs = mRevs*mClutchSlip + mGearRevs*(1.0f - mClutchSlip);

		mPowerOut = Ont.CurveToOne(mTargetRevs - mRevs, mRevLimit*0.2f);
	}
		
	public float GetOutput()
	{
		if(mPowerOut>0.0f)
		{
			// Driving output scales with boost and the acceleration tune, while negative output
			// (engine braking) uses 30% of the rating and the deceleration tune, without boost.
			return mPowerOut * mPowerRating * mBoostLevel * mTuneAccel; 
		}
		else
		{
			// engine braking
			return mPowerOut * mPowerRating*0.3f * mTuneDecel;
		}
		
	}

	public float ProportionalRevs()
	{
		return Mathf.Abs(mRevs)/(mRevLimit * mBoostLevel);
	}
}
