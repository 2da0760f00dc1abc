using UnityEngine;
using System.Collections.Generic;

public class cSimpleTransmission
{
	const float kAutoTimeBetweenShifts = 0.7f; // seconds
	float mGearRatio = 0.1f; // 0.1 .. 0.35
	int mNumGears = 7;
	float mAxleSpeed;
	float mClutch;
	float mGearShiftTimer;

	int mGear;

	List<cSimpleWheel> mDriveWheels;
	cSimpleEngine mEngine;
	//--

	public cSimpleTransmission()
	{
	}

	public void Init(cSimpleEngine inEngine, int numGears)
	{
		mEngine = inEngine;
		mNumGears = numGears;
		mDriveWheels = null;

		mClutch = 0;
		mAxleSpeed = 0;
		mGearShiftTimer = 0.0f;

		mGear = 0;
		ShiftToGear(mGear);
	}

	public void SetReverse(bool reverseOn)
	{		
		if(reverseOn)
		{
			// if already reversing don't do anything
			if(mGear >= 0)
			{
				ShiftToReverse();
			}
		}
		else
		{
			// only go forward if we are reversing
			if(mGear < 0)
			{
				ShiftToGear(0);
			}
		}
	}


	public void SetClutch(float inClutch)
	{
		mClutch = Mathf.Clamp01(inClutch); 
	}

	#region getters
	public int GetGear()						{ return mGear; }
	public float GetClutch()					{ return mClutch; }
	public float GetAxleSpeed()					{ return mAxleSpeed; }
	#endregion getters

	public void AddDriveWheel(cSimpleWheel inWheel)
	{
		if(mDriveWheels == null)
			mDriveWheels = new List<cSimpleWheel>();

		mDriveWheels.Add(inWheel);
	}


	public void FixedUpdate()
	{
		bool skidding = false;

		if(mEngine == null)
			return;

		if(mDriveWheels == null)
			return;

		mAxleSpeed = 0.0f;
		// Averages wheel rpm across drive wheels; with an empty but non-null list this divides by
		// zero.
		float averageFactor = 1.0f/mDriveWheels.Count;
		for(int i=0; i<mDriveWheels.Count; i++)
		{
			mAxleSpeed += averageFactor * mDriveWheels[i].GetRpm();
			skidding = skidding || mDriveWheels[i].GetSkidAmount() > 0.1f;
		}

		// The engine receives 1 - clutch as slip, so a clutch of 1 fully couples engine revs to
		// axle revs.
		mEngine.TransmissionFeedback(1.0f - GetClutch(), mAxleSpeed/mGearRatio);

		// Calculate how much torque the engine is generating.
		float torque = mEngine.GetOutput() * GetClutch()/mGearRatio;
		// Boosts torque that opposes the gear direction, scaled by gear: in first gear (0) and in
		// reverse it is 0.75 times, in gear 3 it is 9.75 times.
		if(Mathf.Sign(torque) != Mathf.Sign(mGearRatio))
			torque *= 3.0f*(Mathf.Max(mGear, 0) + 0.25f);

		// Apply the torque to each of the drive wheels. (The input torque is proportional to the
		// number of wheels).
		for(int i=mDriveWheels.Count -1; i>=0; --i)
		{
			mDriveWheels[i].SetTorque(torque*averageFactor);
		}

		float engineRevs = mEngine.ProportionalRevs();

		// Check if its time to consider a shift.
		mGearShiftTimer += Time.deltaTime;

		// Reverse is held until SetReverse(false); no automatic shifting happens while in it.
		if(mGear < 0)
		{
			//reverse gear- do nothing for tau.
		}
		else if(engineRevs<= 0.0f)
		{
			ShiftToGear(0);
		}
		else if(mGearShiftTimer > kAutoTimeBetweenShifts && !skidding)
		{
			int newGear = mGear;
			float optimalRevs = 0.6f;

			// Try right gear
			float potentialRevRight = engineRevs/(GearRatio(mGear - 1)/mGearRatio);
			float currentGap = Mathf.Abs(engineRevs - optimalRevs);
			potentialRevRight = Mathf.Abs(potentialRevRight - optimalRevs);

			// Upshift threshold falls with gear: 0.95 in first gear, 0.83 in gear 6.
			if(engineRevs > (0.95f - mGear*0.02f))
			{
				newGear ++;
			}
			else if(potentialRevRight < currentGap)
			{
				newGear--;

				// double shift down if possible
				float optimDoubleGap = engineRevs/(GearRatio(mGear - 2)/mGearRatio);
				optimDoubleGap = Mathf.Abs(optimDoubleGap - optimalRevs);
				if(optimDoubleGap < potentialRevRight)
				{
					newGear--;
				}
			}
			
			// Shifts outside 0 .. mNumGears-1 are dropped, so a double downshift from gear 1 is
			// discarded entirely.
			if(newGear > -1 && newGear < mNumGears && newGear != mGear)
			{
				ShiftToGear(newGear);
			}
		}
	}

	float GearRatio(int gear)
	{
		if(gear < 0)
		{
			// reverse gear ratio
			return -1.0f *0.1f;
		}
		// Gear 0 is 0.05, gear 6 is 0.35; a lower ratio means more torque per engine output.
		return 0.05f + 0.05f*gear; // 0.1 .. 0.35
	}

	void ShiftToReverse()
	{
		mGearRatio = GearRatio(-1);
		mGear = -1;
		mGearShiftTimer = 0.0f;
	}

	void ShiftToGear(int nuGear)
	{
		mGearRatio = GearRatio(nuGear);
		mGear = nuGear;
		mGearShiftTimer = 0.0f;
	}
}
