/*
 * Drives one player's or spectator's camera around a target. Update reads input and syncs the
 * target's mbObservable flags (rear view, zoom, first person). FixedUpdate then picks the
 * spectator, first-person or chase path and applies shake. All paths share the orbit angle,
 * elevation and a smoothed subject orientation. SetTarget and zoom changes call ViewDiscontinuity,
 * which makes the next FixedUpdate snap to its target instead of smoothing from the old pose.
 * SpectatorMode and PlayerMode flip the mode and enable the radar or the replay camera.
 */
using UnityEngine;
using System;

public class mbChaseCam : MonoBehaviour {
	/// <summary>
	/// Scales game time when sampling Perlin noise for shake, so higher values make the shake
	/// jitter faster.
	/// </summary>
	private const float kShakeFreq = 30f;
	/// <summary>
	/// Per-FixedUpdate decay of shake strength. The first-person smoothing reuses it as the
	/// fraction of lag it keeps.
	/// </summary>
	private const float kShakeFade = 0.95f;
	/// <summary>
	/// Rate, per second, at which mFreezeMovement moves toward 1 while the target dies and back
	/// toward 0 otherwise.
	/// </summary>
	private const float kFreezeSpeed = 1f;

	private mbReplayCam mReplayCam;
	private GameObject mTargetObj;
	private mbRacer mTargetRacer;
	private mbObservable mTargetObs;
	public float mDist;
	private float mNearDist, mFarDist;
	public Transform mStarfield;
	public bool mRearView;
	public bool mIsSpectator;
	private Vector3 mVelocity, mPrevPos;
	private float mAngle, mElevation;
	private Quaternion mSubjOrient;
	private float mLookUpMore;
	/// <summary>
	/// Set to the time at which the spectator view may switch subject, usually 10 to 13 seconds
	/// ahead.
	/// </summary>
	private float mNextSubjectSwap;
	private bool mZoomedOut;
	/// <summary>
	/// Raised for one FixedUpdate after a cut so position and velocity snap instead of being
	/// smoothed; FixedUpdate clears it at its end.
	/// </summary>
	private bool mViewDiscontinuity;
	private bool mIsFirstPerson;
	private bool mWatchDead;
	/// <summary>
	/// Blend from 0 to 1 that makes the chase cam drift on its last velocity instead of following
	/// the target.
	/// </summary>
	private float mFreezeMovement;
	private float mCamShake;



	//Input Specific handler

	public InControl.InputDevice mViewControlInput;
	public float FirstPersonCameraHeightAmount;
	public float FirstPersonCameraForwardAmount;
	public mbCarRadar mRadar;
	public float ExtraHeightOutView;
	public float ExtraHeightFarOut;
	Camera cam;

	const int kBaseMaxParticles = 2000;

	void Start()
	{
		cam = GetComponent<Camera>();
		mReplayCam = GetComponent<mbReplayCam>();
	}

	float mOrientSnapTarg;
	float mOrientSnap = 1f;
	/// <summary>
	/// Viewport height (0 bottom, 1 top) at which the chase cam tries to keep the subject;
	/// spectator and player modes change it.
	/// </summary>
	float mSubjScreenY = 0.22f;

	static int gMaxParticles = 1000;

	void OnPostRender() {
		mbDevPanel.fpsRenderCallback();
	}



	public void Reset()
	{
		mIsSpectator = false;

		// Splits the particle budget between screens, e.g. 2 humans gives 2000 / 2 = 1000; the Max
		// guards against zero humans.
		gMaxParticles = kBaseMaxParticles / Mathf.Max(Main.gNumHumans, 1);

		mStarfield.GetComponent<ParticleSystem>().maxParticles = gMaxParticles;
		mAngle = Main.kPi;
		mElevation = 0.5f;
		mLookUpMore = 0f;
		mFreezeMovement = 0f;
		mViewDiscontinuity = true;
		mCamShake = 0;
		transform.position = new Vector3(0f, 20f, -50f);
		transform.rotation = Quaternion.identity;
		mPrevPos = transform.position;
		mSubjOrient = Quaternion.identity;
		SetTarget(null);
		mRearView = false;
		// Puts the swap time well in the past so the subject may change at once.
		mNextSubjectSwap = Time.time - 1000f;
		mbEyeManager.AddPoi_All(transform);

		if (mReplayCam != null)
		{
			mReplayCam.Reset();
			mReplayCam.enabled = false;
		}
	}

	/// <summary>
	/// Target's rotation at the end of the previous FixedUpdate, used to detect sudden turns.
	/// </summary>
	Quaternion targPrevOrient = Quaternion.identity;
	public float FirstPeronVRScale = 5.0f;
	public float OutViewVRScale = 50.0f;
	public float FarOutVRScale = 50.0f;

	void ViewDiscontinuity()
	{
		mVelocity = Vector3.zero;
		mFreezeMovement = 0f;
		mCamShake = 0;
		mViewDiscontinuity = true;
		// Clears shake still pending on the old target so it does not carry across the cut.
		if (mTargetObs != null && mTargetObs.mCamShake != 0)
		{
			mTargetObs.mCamShake = 0;
		}
		if (mReplayCam != null && mReplayCam.enabled)
		{
			mReplayCam.NewShot(true);
		}
	}

	public void SetTarget(GameObject nuTarget)
	{
		mTargetObj = nuTarget;
		ViewDiscontinuity();
		if (nuTarget == null)
		{
			mTargetObs = null;
			mTargetRacer = null;
			return;
		}

		mbObservable nuObs = mTargetObj.GetComponent<mbObservable>();
		if (nuObs != null)
		{
			mNearDist = nuObs.mNearLookDist;
			mFarDist = nuObs.mFarLookDist;
			mTargetObs = nuObs;
		}
		else
		{
			mTargetObs = null;
		}

		// Spectators get a random orbit offset and a random zoom level, so each new subject is
		// framed differently.
		if (mIsSpectator) {
			mAngle += UnityEngine.Random.value * 1000f;
			if (UnityEngine.Random.value > 0.5f) {
				SetZoomedIn ();
			} else {
				SetZoomedOut ();
			}
		}

		mTargetRacer = mTargetObj.GetComponent<mbRacer>();
	}

	public GameObject GetTarget()
	{
		return mTargetObj;
	}
	
	void Update()
	{
		// Keeps the starfield 500 units ahead of the camera so it always fills the view.
		mStarfield.transform.position = transform.position + 500f * transform.forward;

		if ((mViewControlInput != null) && (mIsSpectator))
		{
			if (mViewControlInput.LeftBumper.WasPressed)
			{
				if (Main.gPlayerInfo[0].raceCar != null) {
					SetTarget (Main.gPlayerInfo [0].raceCar.gameObject);
				} 
				else 
				{
					SetTarget (Main.mPacer.gameObject);
				}

				mNextSubjectSwap = Time.time + 10.0f + (UnityEngine.Random.value * 3.0f);
			}
			else if   (mViewControlInput.RightBumper.WasPressed)
			{
				GameObject nuTarget = Main.GetRandomSpectatorTarget();
				SetTarget(nuTarget);
				mNextSubjectSwap = Time.time + 10f + UnityEngine.Random.value * 3f;
			}
			if (Main.gNumHumans > 0)
			{
				// Full stick deflection turns the orbit 4 radians per second; elevation eases
				// toward 0.5 + 0.6 * stickY, i.e. from -0.1 to 1.1.
				mAngle -= mViewControlInput.LeftStickX.Value * Time.deltaTime * 4.0f;
				mElevation = Ont.EaseTo(mElevation, 0.5f  + 0.6f * mViewControlInput.LeftStickY.Value, 3.0f, Time.deltaTime);
			}
		}

		if (Main.mState == Main.eGameState.MENU)
		{
			if (!mIsSpectator)
			{
				SpectatorMode();
			}
		}
		else if (!mIsSpectator)
		{
			if (mTargetObs != null)
			{
				mIsFirstPerson = mTargetObs.mIsFirstPerson;
				// Flipping rear view is a cut, so the next frame snaps to the other side.
				if (mRearView != mTargetObs.mRearView)
				{
					mRearView = mTargetObs.mRearView;
					ViewDiscontinuity();
				}
				if (mIsFirstPerson)
				{
				}
				else if (mTargetObs.mZoomedOut != mZoomedOut)
				{
					if (mTargetObs.mZoomedOut)
					{
						SetZoomedOut();
					}
					else
					{
						SetZoomedIn();
					}
				}
				// During replays a player camera switches into spectator mode.
				if (mbReplayable.IsReplay() && !mIsSpectator)
				{
					SpectatorMode();
				}
			}
		}
	}

	void FixedUpdate () 
	{
		if (mIsSpectator ||  (Main.mState == Main.eGameState.MENU))
		{
			SpectatorViewUpdate();
		}
		else if (mIsFirstPerson)
		{
			FirstPersonViewUpdate();
		}
		else 
		{
			ChaseCamViewUpdate();
		}

		// The target's shake request is consumed here, so each request is applied only once.
		if ((mTargetObs != null) && (mTargetObs.mCamShake != 0f))
		{
			ShakeCamera(mTargetObs.mCamShake);
			mTargetObs.mCamShake = 0f;
		}
		if (mCamShake > 0f)
		{
			// Noise is sampled along a line that moves with game time and gives pitch and yaw
			// offsets applied on top of the view. Because the strength is multiplied by 0.95 each
			// tick, a shake of 1 falls under 0.001 and is zeroed after about 135 ticks.
			float shakeMag = 5f * Ont.CurveToOne(mCamShake, 5f);
			Vector3 vNoise = new Vector3(Main.gGameTime * kShakeFreq + 324f, 234f, 238f);
			vNoise = Ont.Perlin3d(vNoise);

			Quaternion qRot = Quaternion.Euler(vNoise.y * shakeMag, vNoise.x * shakeMag, 0.0f);
			transform.rotation = transform.rotation * qRot;

			mCamShake *= kShakeFade;
			if (mCamShake < 0.001f)
				{mCamShake = 0f;}
		}
		mViewDiscontinuity = false;
		if ((mTargetRacer != null))
		{
			targPrevOrient = mTargetRacer.transform.rotation;
		}
	}
	
	void ChaseCamViewUpdate()
	{
		bool targIsDying = false;
		float extraHeight = 0.0f;
		// choose a look-at distance, normal or far-out
		if (mZoomedOut)
		{
			mDist = mFarDist;
			if(Main.isVR)
			{
			transform.localScale =  Vector3.one * FarOutVRScale;
				extraHeight = ExtraHeightFarOut;
			}


		}
		else
		{
			mDist = mNearDist;
			if(Main.isVR)
			{
			transform.localScale =  Vector3.one * OutViewVRScale;
				extraHeight = ExtraHeightOutView;
			}
		}
		
		if (mTargetObj == null)
		{
			return;
		}

		Vector3 posPrev = transform.position;
		Quaternion targOrient;
		
		if (mTargetRacer != null)
		{
			// Near gravity sources the reference frame leans toward gravity. The pull is scaled by
			// 0.03 and capped at length 1, and that length is the blend, so a pull of 20 gives 0.6
			// and one of about 33 or more gives full alignment.
			if (mTargetRacer.GetGravDir().sqrMagnitude > 0.01f)
			{
				Vector3 gravDir = mTargetRacer.GetGravDir() * 0.03f;
				if (gravDir.sqrMagnitude > 1f)
					{gravDir = gravDir.normalized;}

				Vector3 vfGrav = Ont.FlattenToNormal(mTargetObj.transform.forward, gravDir.normalized);
				targOrient = Quaternion.LookRotation(vfGrav, -1f * gravDir);
				float blend = gravDir.magnitude;
				targOrient = Quaternion.Slerp(mTargetObj.transform.rotation, targOrient, blend);
			}
			else
			{
				targOrient = mTargetObj.transform.rotation;
			}
		}
		else
		{
			targOrient = mTargetObj.transform.rotation;
		}

		

		if ( (mTargetRacer != null) && (mTargetRacer.IsDead()) )
		{
			// A dead target keeps the current smoothed orientation, so the camera stops tumbling
			// with the wreck.
			targOrient = mSubjOrient;       // freeze target orientation if dead
		}

		if (mTargetRacer != null) {
			// A turn of more than 5 degrees since the last tick, a skid or a hit drops the follow
			// rate to 0.1, so the camera lags through the jolt. Otherwise the rate eases back
			// toward 4.
			if (Quaternion.Angle (targPrevOrient, mTargetRacer.transform.rotation) > 5.0f
			    || mTargetRacer.GetSkidState () || mTargetRacer.CheckHit ()) {
				mOrientSnap = 0.1f;
			} else {
				mOrientSnapTarg = 4f;
				mOrientSnap = Mathf.Lerp (mOrientSnap, mOrientSnapTarg, Time.deltaTime * 4.0f);
			}
		}

		mSubjOrient = Quaternion.Slerp(mSubjOrient, targOrient, Time.deltaTime * mOrientSnap);

		if (mIsSpectator)
		{
			if(!Main.isVR)
				mAngle += Time.deltaTime * (0.2f + 0.4f * Mathf.Sin(Time.time*0.1f));

			if ( (!mWatchDead) && (mTargetRacer != null) && (!mTargetRacer.IsAlive()) )
			{
				mNextSubjectSwap = Time.time - 100f;
			}
		}
		else if (mTargetRacer != null)
		{
			Vector3 viewCheat = Vector3.zero;
			if (!mRearView)
				{viewCheat = mTargetRacer.GetViewCheat();}
			// Player view sits behind the car (pi) and is offset by the racer's view cheat and the
			// right stick; mViewControlInput must be set, as PlayerMode does.
			mAngle = Main.kPi + 0.35f * viewCheat.x + 1.4f * mViewControlInput.RightStickX.Value;
			mElevation = 0.5f - 0.5f * viewCheat.y - 0.3f * mViewControlInput.RightStickY.Value;
		}
		
		if ((!Main.IsGameResetting()) && (mTargetRacer != null) && (!mbReplayable.IsReplay()) )
		{
			if (mTargetRacer.GetGravDir().sqrMagnitude < 0.3f)
			{
				if (!mTargetRacer.IsAlive())
				{
					targIsDying = true;
					// 129600 is 360 squared, so once a dying target is more than 360 units from
					// the camera it switches to a random subject and keeps watching.
					if ((transform.position - mTargetObj.transform.position).sqrMagnitude > 129600f)
					{
						GameObject nuTarget = Main.GetRandomSpectatorTarget();
						SetTarget(nuTarget);
						mWatchDead = true;
						mNextSubjectSwap = Time.time + 10f + UnityEngine.Random.value * 3f;
					}	
				}
				
			}
		}
		
		float angle = mAngle;
		if (mRearView)
			{angle += Main.kPi;}
		
		Vector3 up = transform.up;
		
		// Offset from the target: orbit direction from the angle, height replaced by the
		// elevation, scaled by the current distance, then turned into the smoothed subject frame.
		Vector3 behindVec = Ont.AngleToVec3(angle);
		behindVec.y = mElevation;
		behindVec *= mDist;
		behindVec = mSubjOrient * behindVec;
		
		Vector3 camPos = mTargetObj.transform.position + behindVec;
		Vector3 lookPos = mTargetObj.transform.position;
		Vector3 camUp = mSubjOrient * Vector3.up;
		
		if (mTargetRacer != null)
		{
			Vector3 lookUp;
			mTargetRacer.GetCamPos(out lookPos, out lookUp);
		}
		
		Vector3 raiseHead = transform.up * extraHeight;
		if (mFreezeMovement > 0f)
		{
			// if frozen, maintain velocity vector but pivot to match up-vector
			mVelocity *= 0.99f;
			transform.position = posPrev + mVelocity * Time.deltaTime;
			camUp = Vector3.Lerp(camUp, up, mFreezeMovement);
			camUp = camUp.normalized;
		}
		else
		{
			transform.position = raiseHead + camPos;
			// Velocity is not recorded on a cut, so the jump to the new target does not become a
			// huge drift speed if a freeze follows.
			if (!mViewDiscontinuity)
			{
				mVelocity = raiseHead + camPos - posPrev;
				mVelocity /= Time.deltaTime;
			}
		}
		
		lookPos -= camUp * mLookUpMore * (1f - mFreezeMovement);
		transform.LookAt(lookPos, camUp);



		// Feedback loop keeping the subject at mSubjScreenY. If it sits higher on screen than
		// wanted, mLookUpMore falls, which lifts the look point and moves the subject down. Only
		// points in front of the camera (z > 0) count. Multiplying by 0.9 each tick keeps the
		// offset from growing without limit.
		Vector3 onScreenCoord = cam.WorldToViewportPoint(mTargetObj.transform.position);
		if (onScreenCoord.z > 0)
		{
			float err = onScreenCoord.y - mSubjScreenY;
			mLookUpMore -= err * mDist;
		}
		mLookUpMore *= 0.9f;
		
		
		if (targIsDying)
		{
			mFreezeMovement += Time.deltaTime * kFreezeSpeed;
		}
		else
		{
			mFreezeMovement -= Time.deltaTime * kFreezeSpeed;
		}
		// With a ramp of 1 per second, a dying target is fully frozen after one second and
		// released just as quickly.
		mFreezeMovement = Mathf.Clamp01(mFreezeMovement);
	}
	
	void FirstPersonViewUpdate()
	{

		Vector3 lookAtPosition = new Vector3();
		Vector3 worldUp = new Vector3();
		Vector3 worldPos = new Vector3();

		// Only a player's racer scales the camera for first person in VR.
		if (Main.isVR && mTargetRacer != null && mTargetRacer.IsPlayerControlled () ) {
			transform.localScale =  Vector3.one * FirstPeronVRScale;
		}


		if (mTargetObj == null)
		{
			return;
		}
		if (mTargetRacer != null)
		{
			mTargetRacer.GetFirstPersonCamPos(out worldPos, out worldUp);
			// Racer eye position is shifted by the observable's local y along up and local z along
			// forward; this branch also reads mTargetObs.
			worldPos += worldUp * mTargetObs.mFirstPersonLocalPos.y;
			worldPos += mTargetObj.transform.forward * mTargetObs.mFirstPersonLocalPos.z;
		}
		else if (mTargetObs != null)
		{
			worldPos = mTargetObj.transform.TransformPoint(mTargetObs.mFirstPersonLocalPos);
			worldUp = mTargetObj.transform.up;
		}

		// Looks at a point 150 units ahead in the target's space, or behind it in rear view.
		lookAtPosition = new Vector3(0f, 0f, 150f);
		if (mRearView)
		{
			lookAtPosition *= -1f;
		}
		lookAtPosition = mTargetObj.transform.TransformPoint(lookAtPosition); 
		if (mViewDiscontinuity)
		{
			transform.position = worldPos;
			transform.LookAt(lookAtPosition, worldUp);
		}
		else
		{
			Vector3 diff = transform.position;
			diff -= worldPos;
			// Lets the camera trail its new position by at most 0.5 units, and keeps 0.95 of that,
			// so up to 0.475 of lag damps small jitter.
			float err = diff.magnitude;
			if (err > 0.5f)
				{err = 0.5f;}
			err *= kShakeFade;
			worldPos += diff.normalized * err;
			// Only a racer adds its own first-person camera height and forward offsets.
			transform.position = worldPos + (mTargetRacer != null ? transform.up * mTargetRacer.cam.FP_CameraHeight + transform.forward * mTargetRacer.cam.FP_CameraForward : Vector3.zero);
			
			Quaternion orient = transform.rotation;
			transform.LookAt(lookAtPosition, worldUp);
			Quaternion orient2 = transform.rotation;
			// Rotation likewise holds back at most 6 degrees times 0.95, i.e. 5.7 degrees, toward
			// the previous orientation.
			err = Quaternion.Angle(orient2, orient);
			if (err > 6f)
				{err = 6f;}
			err *= kShakeFade;
			orient2 = Quaternion.RotateTowards(orient2, orient, err);
			transform.rotation = orient2;
		}
	}
	
	public void NewGame() {
		
	}

	void SpectatorViewUpdate()
	{
		// While the replay camera is enabled it drives the view and the spectator chase update is
		// skipped.
		if ((mReplayCam != null) && mReplayCam.enabled)
		{
			return;
		}

		if (mbReplayable.IsReplay() && (mbReplayable.gPlaybackSpeed != 1) )
		{
			// During slowed or sped-up playback the next subject swap stays at least 8 seconds
			// away.
			mNextSubjectSwap = Mathf.Max(mNextSubjectSwap, Time.time + 8);
		}

		if (Input.GetKeyDown(KeyCode.Tab))
		{
			GameObject NuTarget = Main.GetRandomSpectatorTarget();
			SetTarget(NuTarget);
			mWatchDead = true;
			mNextSubjectSwap = Time.time + 10f + UnityEngine.Random.value * 3f;
		}
		ChaseCamViewUpdate();
	}

	public void SetZoomedOut()
	{
		if (!mZoomedOut)
		{
			// Scales the look-up offset by the distance ratio so framing holds across the cut,
			// e.g. near 10 and far 20 doubles it. The flag is written back to the observable so
			// Update does not flip the zoom again.
			mLookUpMore *= mFarDist/mNearDist;
			ViewDiscontinuity();
		}
		mZoomedOut = true;
		if (mTargetObs != null)
		{
			mTargetObs.mZoomedOut = mZoomedOut;
		}
	}
	
	public void SetZoomedIn()
	{
		if (mZoomedOut)
		{
			mLookUpMore *= mNearDist/mFarDist;
			ViewDiscontinuity();
		}
		mZoomedOut = false;
		if (mTargetObs != null)
		{
			mTargetObs.mZoomedOut = mZoomedOut;
		}
	}

	public void ShakeCamera(float mag)
	{
		mCamShake = Mathf.Max(mCamShake, mag);
	}

	/// <summary>
	/// Switches to the auto-orbiting spectator view, with the subject framed higher at 0.42, the
	/// radar hidden and a new replay camera session.
	/// </summary>
	public void SpectatorMode()
	{
		mOrientSnap = 2f;
		mSubjScreenY = 0.42f;
		mIsSpectator = true;
		mNextSubjectSwap = Time.time + 3f;
		mWatchDead = true;
		if (mRadar != null)
		{
			mRadar.gameObject.SetActive(false);
		}
		if (mReplayCam != null)
		{
			mReplayCam.enabled = true;
			mReplayCam.NewSession();
		}
	}

	/// <summary>
	/// Takes the player's controller for the view. With a racer target it follows quickly (8),
	/// keeps the car low on screen and binds the radar; otherwise it follows more slowly with the
	/// subject at 0.62.
	/// </summary>
	public void PlayerMode(int playerIdx)
	{
		if (mReplayCam != null)
		{
			mReplayCam.enabled = false;
		}
		mViewControlInput = Main.gPlayerInfo[playerIdx].controller;



			if ((mTargetObj != null) && (mTargetRacer != null) )
			{
				mOrientSnap = 8f;
				mSubjScreenY = 0.22f;
				mIsSpectator = false;
				if (mRadar != null)
				{
					mRadar.gameObject.SetActive(true);
					mRadar.BindToCar(mTargetRacer);
				}
			}
			else
			{
				mOrientSnap = 5f;
				mSubjScreenY = 0.62f;
				mIsSpectator = false;
			}

		
	}
}
