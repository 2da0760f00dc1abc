/*
 * Models one wheel with a raycast suspension and tyre, taking over from a WheelCollider whose
 * settings it copies and which it then disables. Each physics step, FixedUpdate casts a ray down
 * the wheel's up axis to find the ground and derive suspension position. It then computes spring,
 * sideways and drive forces and applies them to the chassis Rigidbody at a point stored in chassis
 * space. In replays this force step is skipped. The transmission feeds drive torque in through
 * SetTorque and reads GetRpm and GetSkidAmount back. PoseGfx places the visible wheel mesh from
 * the suspension and axle state that FixedUpdate leaves behind.
 */
using UnityEngine;

public class cSimpleWheel
{
	Rigidbody mRigidbody;
	/// <summary>
	/// Assigned from the wheel collider's transform during InitFromWheelCollider; FixedUpdate and
	/// PoseGfx read its position, up axis and rotation.
	/// </summary>
	public Transform mTransform;		// only update as frequently as is needed, fetch if null
	float mWheelRad;					// local wheel radius
	float mSprungMass;					// portion of car weight over this tyre: effects bounce.	
	float mSusTravel;					// suspension travel in local units.
	float mSusStiffness;				// resistance to deflection due to force
	float mSurfaceGrip = 0.95f; 		// grip multiplier.
	float mTyreGrip;

	Vector3 mRbForcePoint;				// in local space
	float mSteerAngle;					// degrees 
	float mTorque;
	float mSlide;

	float mSusPos;						// suspension location [0.0 .. 1.0]
	float mSusSpd;

	float mAxleRotPos;					// radians
	float mAxleRotSpd;					// radians per second, because real physics is so complicated!!
	float mSkidAmount;					// 0..1 from high speed on dryish day

	float mDampedDownforce;				// how much the suspension is resisted

	public bool mGrounded;
	Vector3 mGroundnormal;

	public float debugInfoVal;
	//--

	public cSimpleWheel() 
	{
	}

	public void InitFromWheelCollider(WheelCollider inWheelCol, Rigidbody inChassis)
	{
		mSlide = 0.0f;
		mTyreGrip = 20000.0f;
		mSusStiffness = 1000.0f;
		mTorque = 0.0f;
		mSteerAngle = 0.0f;
		mDampedDownforce = 1.0f;
		mAxleRotSpd = 0.0f;
		// Gives each wheel a different starting angle; PoseGfx uses this value in degrees as its
		// Euler x rotation.
		mAxleRotPos = Random.value*360;

		mRigidbody = inChassis;
		
		if(mRigidbody == null)
		{
			Debug.Log ("Null rigidbody!!!");
		}

		mWheelRad = inWheelCol.radius;
		mSusTravel = inWheelCol.suspensionDistance;
		mSprungMass = inWheelCol.sprungMass;

		mTransform = inWheelCol.transform;

		// Replaces the 20000 default set above with the collider's sideways friction stiffness.
		mTyreGrip = inWheelCol.sidewaysFriction.stiffness;

		// Stored in chassis-local space and turned back into a world point each step, so it
		// follows the chassis as it moves.
		mRbForcePoint = mRigidbody.transform.InverseTransformPoint(inWheelCol.transform.position);
		
		// Disabling the collider leaves this class as the only wheel physics acting on the
		// chassis.
		inWheelCol.enabled = false;
	}

	public void SetSlide(float inVal)
	{
		mSlide = Mathf.Clamp01(inVal); 
	}

	public void SetTyreGrip(float inVal)			{ mTyreGrip = inVal; }

	public float GetSuspensionCompression() { return 1.0f - mSusPos; }
	public float GetTyreGrip()				{ return mTyreGrip; }

	public void SetSuspensionSpring(float inSpring) { mSusStiffness = inSpring; }
	public float GetSuspensionSpring()		{ return mSusStiffness; }

	public void SetSprungMass(float inMass)			{ mSprungMass = inMass; }

	public void SetSteerAngle(float inAngle)
	{
		mSteerAngle = inAngle;
	}

	public void SetTorque(float torque)
	{
		// Torque whose magnitude is above 1e7 is logged and rejected, and the previous torque
		// stays in effect.
		if(Mathf.Abs(torque) > 1e+7f)
		{
			Debug.LogError("VERY large torque values sent to cSimpleWeel:" + torque);
			return;
		}
		mTorque = torque;
	}

	public float GetTorque()			{ return mTorque; }

	public Vector3 GetForcePoint()		{ return mRbForcePoint; }

	public float GetRpm()				{ return mAxleRotSpd; }

	public float GetSkidAmount()		{ return mSkidAmount; }

	public float GetRadius()			{ return mWheelRad; }

	public float GetSuspensionTravel()	{ return mSusTravel; }



	public void FixedUpdate(float deltaTime)
	{
		bool isReplay = mbReplayable.IsReplay();
		float sinkAmount = 0.0f;
		float devGrip = 0.0f;
		Vector3 susOffsetPos = mTransform.position;
		Vector3 susUp = mTransform.up;

		// Velocity along the suspension axis, scaled by -5 and the step time; it is positive when
		// the chassis moves downward.
		float suspensionVelocity = Vector3.Dot(mRigidbody.velocity, susUp)*deltaTime*-5.0f;

		float range = mWheelRad + mSusTravel;
		if(suspensionVelocity > 0.0f)
		{
			// While falling, the ray reaches further. For example, radius 0.3 plus travel 0.2
			// gives a range of 0.5; a velocity term of 0.1 makes the factor 1.2 and the range 0.6.
			suspensionVelocity = (suspensionVelocity+range)/range;
			range *= suspensionVelocity;
		}
		else
		{
			suspensionVelocity = 1.0f;
		}

		RaycastHit hit;
		Vector3 onGroundPos = Vector3.zero;

		if(Physics.Raycast(susOffsetPos, -1.0f * susUp, out hit, range, Main.gWheelLayerMask))
		{
			mGrounded = true;
			mGroundnormal = hit.normal;
			onGroundPos = hit.point;
			// Converts hit distance to a travel fraction as (distance / factor - radius) / travel;
			// for example, 0.4 with factor 1, radius 0.3 and travel 0.2 gives 0.5. 0 means fully
			// compressed and 1 fully extended.
			mSusPos =  (onGroundPos - susOffsetPos).magnitude;
			mSusPos /= suspensionVelocity;
			mSusPos -= mWheelRad;
			mSusPos/=mSusTravel;
			// sinkAmount keeps the unclamped value; it is positive only when the wheel is below its
			// travel, which triggers the push-out force.
			sinkAmount = mSusPos;
			mSusPos = Mathf.Clamp(mSusPos, 0.0001f, 0.9999f);
			sinkAmount = Mathf.Clamp(-sinkAmount, 0.0f, 1.0f);
			
			// Low-pass filter that keeps 70% of the previous value and takes 30% from the current
			// compression.
			mDampedDownforce = 0.7f*mDampedDownforce + 0.3f*(1.0f-mSusPos);
			// devGrip is 1 only when grounded, and both force limits below scale by it.
			devGrip = 1.0f;
		}
		else
		{
			mGrounded = false;
			mSusPos = 1.0f;
		}

		Quaternion wheelQuat;
		if(mSteerAngle != 0.0f)
		{
			wheelQuat = mTransform.rotation * Quaternion.Euler(0, mSteerAngle, 0);
		}
		else
		{
			wheelQuat = mTransform.rotation;
		}

		float up = 0.0f;
		float side = 0.0f;
		float forward = 0.0f;

		// Axle speed eases toward zero every step; on the ground it is then overwritten from the
		// contact speed.
		mAxleRotSpd = Ont.EaseTo(mAxleRotSpd, 0.0f, 0.35f, deltaTime);
		if(mGrounded)
		{
			Vector3 wheelForward = wheelQuat * Vector3.forward;
			Vector3 wheelSideways= wheelQuat * Vector3.right;
			Vector3 wheelPointVelocity = mRigidbody.GetPointVelocity(onGroundPos);

			float upDeviationSpeed = Vector3.Dot(wheelPointVelocity, susUp)*deltaTime*0.6f;
			upDeviationSpeed /= mSusTravel;
			// Predicts the suspension position from the contact point's vertical speed, so a fast
			// compression already raises the spring force in this step.
			float upDeviation = mSusPos + upDeviationSpeed;
			upDeviation = Mathf.Clamp(upDeviation, 0.0001f, 0.9999f);
			
			up = 1.0f - upDeviation;
			// Softly non-linear spring curve; for example, a compression of 0.5 gives 0.025 + 0.45
			// = 0.475.
			up = 0.0f + 0.1f*up*up + 0.9f*up;

			// Slow tyres down when bouncing
			float vertSpeed = Vector3.Dot(wheelPointVelocity, susUp);
			// The clamp limits this multiplier to between 1.18 (moving down fast) and 0.9 (moving
			// up fast).
			vertSpeed = 1.0f - 0.2f*Mathf.Clamp(vertSpeed*0.1f, -0.9f, 0.5f);
			up *= vertSpeed;

			// Only logs; with zero sprung mass the sideways force below comes out as zero.
			if(mSprungMass == 0.0f)
			{
				Debug.LogError("cSimpleWheel Setup error: mSprungMass is zero.");
			}
			up *= mSusStiffness* 500.0f;

			float grip = 1.0f - mSlide;
			// mSlide not usually used

			float sidewaysPointVelocity = Vector3.Dot(wheelPointVelocity, wheelSideways);
			
			// Opposes sideways slide of the contact point, in proportion to sprung mass and tyre
			// grip.
			side = sidewaysPointVelocity * mSprungMass *(-0.003f) * mTyreGrip;

			// Sideways and drive limits are 15.5 and 28 times the tyre grip.
			float gripLimit = mTyreGrip*devGrip*15.5f;
			
			forward = mTorque; 
		
			float torqueLimit = mTyreGrip*devGrip*28f;
			float sideGrip = TyreGrip(gripLimit, torqueLimit, side, forward);
			sideGrip *= grip;
			mSkidAmount = 1.0f-sideGrip;

			sideGrip *= mSurfaceGrip;
			
			gripLimit *= sideGrip;
			float sideForce = Mathf.Clamp(side, -gripLimit, gripLimit);
			// The lateral force applied below is this halved value of side.
			side *= 0.5f;
			
			torqueLimit *= sideGrip;
			float forwardForce = Mathf.Clamp(forward, -torqueLimit, torqueLimit);
			
			float internalBrake = 0.0f;
			// The drive force applied below is 1.5 times the input torque.
			forward *= 1.5f;
			
			float diff = Vector3.Dot(wheelPointVelocity, wheelForward);
			// Turns ground speed along the wheel into axle speed as 30 * v / (2 * pi * r); for
			// example, v = 10 and r = 0.3 give about 159.
			diff = 30.0f*diff/(mWheelRad*2f*Mathf.PI);
			mAxleRotSpd = diff + 450.0f*Ont.CurveToOne(internalBrake, 100000.0f);

			debugInfoVal = 100*sideGrip;

			// In a replay the wheel still updates suspension and axle state for the visuals, but
			// no forces reach the Rigidbody.
			if(!isReplay)
			{
				Vector3 forcePos = mRigidbody.transform.TransformPoint(mRbForcePoint);
				// Drive and side directions are rebuilt flat to the ground normal, so the forces
				// follow the surface rather than the tilted wheel.
				Vector3 groundForward = Vector3.Cross(wheelSideways, mGroundnormal).normalized;
				Vector3 groundSideways = Vector3.Cross(mGroundnormal, wheelForward).normalized;
				float sideAlignment = Vector3.Dot(groundSideways, wheelSideways);
				sideAlignment = Ont.QuadUnitFloat(sideAlignment, 1.0f);

				if(sinkAmount > 0.0f)
				{
					// push out of the ground when the wheel has sunk below its travel
					Vector3 pushOut = sinkAmount * 10.0f * mGroundnormal;
					mRigidbody.AddForceAtPosition(pushOut, forcePos, ForceMode.VelocityChange);
				}

				// The spring uses Acceleration mode, so it does not depend on chassis mass, while
				// the side and drive forces use Force mode.
				Vector3 force = up * 0.0004f * mGroundnormal;
				mRigidbody.AddForceAtPosition(force, forcePos, ForceMode.Acceleration);
				force = side * sideAlignment * groundSideways;
				mRigidbody.AddForceAtPosition(force, forcePos, ForceMode.Force);
				force = forward * sideAlignment * groundForward;
				mRigidbody.AddForceAtPosition(force, forcePos, ForceMode.Force);
			}
		}
		else
		{
			mSkidAmount = 0.0f;
		}

		// Advances the rotation by 6 times the axle speed per second and wraps it into 0 to 360
		// degrees for PoseGfx.
		mAxleRotPos += mAxleRotSpd * 6.0f * deltaTime;
		mAxleRotPos = Ont.FmodfPositive(mAxleRotPos, 360.0f);
	}

	public void PoseGfx(Transform wheelMesh, float stowedAmount, bool rightSide)
	{
		if(wheelMesh==null)
			return;

		float sideFactor = 1.0f;
		if(rightSide)
			sideFactor = -1.0f;

		float susFactor = 1.0f;
		// A stowedAmount below 0.001 counts as not stowed, and the plain steering pose is used.
		bool stowed = stowedAmount < 0.001f;
		if(!stowed)
		{
			stowedAmount = Ont.SmoothedLerp(stowedAmount, 1.0f);
			susFactor = 1.0f - stowedAmount;
		}

		Vector3 wheelOffset;

		Quaternion wheelQuat;
		float lump = 0.0f;
		if(mGrounded)
		{
			lump = 0.05f*GroundLumps(mTransform.position);
		}
		
		// Lowers the mesh by the suspension position times travel, plus a small Perlin bump while
		// grounded; susFactor shrinks this as the wheel stows.
		wheelOffset = mTransform.position + mTransform.up*((-mSusPos * mSusTravel) + lump) * susFactor;
		if(!stowed)
		{
			wheelOffset += mTransform.up*stowedAmount*(-0.2f) + mTransform.right*sideFactor*stowedAmount*0.2f;
			// Stowing tilts the wheel by up to 70 degrees about z and moves it in and down,
			// mirrored for the right side by sideFactor.
			wheelQuat = Quaternion.Euler(0.0f, 0.0f, stowedAmount*70.0f*sideFactor) *  Quaternion.Euler(mAxleRotPos, mSteerAngle*susFactor, 0.0f);
		}
		else
		{
			wheelQuat = Quaternion.Euler(mAxleRotPos, mSteerAngle, 0.0f);
		}

		wheelMesh.position = wheelOffset;
		wheelMesh.rotation = mTransform.rotation * wheelQuat;
	}

	float TyreGrip(float maxGrip, float maxTorque, float sidewaysForce, float torque)
	{
		// Both factors are negative while the force stays within its limit and positive once it
		// exceeds it.
		float gripFactor = (Mathf.Abs(sidewaysForce) - maxGrip)/maxGrip;
		float slipFactor = (Mathf.Abs(torque) - maxTorque)/maxTorque;

		float slip = Mathf.Max(gripFactor, slipFactor);

		if(slip < 0.0f)
		{
			return 1.0f;
		}
		else
		{
			return 1.0f;
		}
	}

	static float GroundLumps(Vector3 pos)
	{
		return Ont.Perlin(pos.x, pos.y, pos.z);
	}


}
