/*
 * Simulates and controls one racing car. Update chooses AI driving or player input, then
 * UpdateDriving sets the steering and wheel visuals. FixedUpdate applies road-following gravity,
 * downforce, engine power with rubber banding and slipstream boost, track recovery and roll
 * recovery. UpdateRoadPosition ties the car to the generated road through mCurrentSeg,
 * mTrackPosition and mGravDir, and those values feed AI steering, race position, wall forcefields,
 * slipstream pairing in the static UpdateSlipStreams and the off-road destruction timer. Pickups
 * are held in two enums plus the ammo property, whose setter also updates HUD counters. Init must
 * run before ApplyRaceClass, because Init creates the wheels, engine and gearbox that
 * ApplyRaceClass configures.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using InControl;

/// <summary>
/// One instance per car. StartClient stores it in Main.gPlayerInfo[playerIdx].raceCar, and the
/// static UpdateSlipStreams and the race-position count in Update read other cars through those
/// same references.
/// </summary>
public class mbRacer : MonoBehaviour
{

	//--- Const data for car tuning ----

	private const float kRollbarSpringSpd = 40.1f;

	/// <summary>
	/// Multipliers applied once in Awake to the Rigidbody's inspector mass, drag and angular drag,
	/// so prefab values are scaled rather than replaced.
	/// </summary>
	private const float kTune_Mass = 6.0f;
	private const float kTune_Drag = 0.2f;
	private const float kTune_AngDrag = 0.5f;
	/// <summary>
	/// The suspension distances scale each WheelCollider's suspensionDistance in Init, before the
	/// colliders are converted to cSimpleWheel. The spring factors are multiplied by the tuning
	/// stiffness and by mGravity in ApplyRaceClass, so a class with stronger gravity also gets
	/// stiffer springs.
	/// </summary>
	private const float kTune_RearSusDist = 0.35f;
	private const float kTyre_RearSpring = 5.6f;
	private const float kTune_FrontSusDist = 0.35f;
	private const float kTyre_FrontSpring = 4.8f;

	/// <summary>
	/// Base tyre grip for each axle, multiplied by the race class wheel grip in ApplyRaceClass.
	/// </summary>
	private const float kTyre_StiffnessFront = 20000.0f;
	private const float kTyre_StiffnessRear = 20000.0f;
	/// <summary>
	/// Normal spin cap for the rigidbody. SetSkid lifts it to infinity, and UpdateDriving puts this
	/// value back when the bomb skid ends.
	/// </summary>
	private const float kMaxAngularVelocity = 10.0f;

	/// <summary>
	/// Used by OnTriggerStay against walls. A turn amount of zero makes the push point exactly the
	/// centre of mass, so the wall push adds no torque.
	/// </summary>
	private const float kForcefieldStrength = 100.0f;
	private const float kForcefieldTurnAmount = 0.0f;

	/// <summary>
	/// kRecoverSpinSpd is the minimum yaw rate SkidOut keeps up. kRecoveryJetSpeed is the target
	/// speed in RegainTheTrack and BuzzPanda. kRecoveryMinSafeLandingSegIdx keeps landing targets
	/// at least that many segments past the road's oldest segment.
	/// </summary>
	private const float kRecoverSpinSpd = 25.0f;
	private const float kRecoveryJetSpeed = 300.0f;
	private const int kRecoveryMinSafeLandingSegIdx = 50;
	private const float kMinRecoveryLimiter = 0.45f;

	/// <summary>
	/// AiDrive turns this distance into a segment count rounded to the nearest whole segment.
	/// kNumWheelsDownForGrounded counts a car with three or four wheels touching as grounded.
	/// </summary>
	private const float kAiLookAheadDist = 28.0f;
	private const int kNumWheelsDownForGrounded = 3;

	/// <summary>
	/// UpdateCamCheat divides this by mbRoadGen.kRoadLength, because mTrackPosition is measured in
	/// units where the whole road length is one.
	/// </summary>
	private const float kViewCheatLookAheadDist = 120.0f;

	/// <summary>
	/// ApplyRaceClass multiplies the rubber band amount by the current race's rubberBand value.
	/// kSlipStreamMaxVol sets the steady-state slipstream volume at full slipstream in
	/// UpdateSounds.
	/// </summary>
	private const float kRubberBandAmount = 0.5f;
	private const float kSlipStreamMaxVol = 0.3f;

	private const float kJumpPower = 100.0f;

	private const float kFinalApproachRollSpd = 5.0f;

	/// <summary>
	/// kSmokeChance is the chance per wheel per frame of a smoke puff while the tyre slips.
	/// kNagRate is the gap in seconds between warning pips while the car is off the road.
	/// </summary>
	private const float kSmokeChance = 0.13f;
	private const float kNagRate = 0.5f;

	/// <summary>
	/// Baseline physics values. ApplyRaceClass multiplies them by class and tuning factors, and the
	/// instance fields below start at these values so a car is drivable even before a class is
	/// applied.
	/// </summary>
	private const float kStdGravity = 140.0f;
	private const float kStdDownforce = 28000;
	private const float kStdCarSpeed = 8000f;
	private const float kStdCarAccel = 5f;
	private const float kStdCarDecel = 2f;
	private const float kStdSlipstreamStrength = 0.8f;
	private const float kStdSlipstreamDecayRate = 1.0f;
	private const float kStdSlipstreamGrowthRate = 0.004f;
	private const float kSlipstreamPulseRate = 0.1f;
	/// <summary>
	/// Static, so shared by every car. Each ApplyRaceClass call overwrites the width and distance
	/// from the current race, and the last car configured decides the values that all cars use.
	/// </summary>
	private static float gSlipstreamDistance = 200f;
	private static float gSlipstreamWidth = 5.0f;
	private static float gSteerSensitivity = 2.8f;
	private static float gAiSteerSpeed = 120.0f;
	/// <summary>
	/// Scratch plane reused by SlipstreamStr for every pair of cars, rebuilt from the car ahead's
	/// right axis on each call.
	/// </summary>
	static tPlane streameeAlign = new tPlane(Vector3.forward, 0);

	/// <summary>
	/// Static scratch values shared by all cars. Each is written and read within a single method
	/// call, so none carries state between frames.
	/// </summary>
	private static Color ptclColour;
	private static tPlane lanePlane;
	private static float[] wheelCompression = new float[4];

	/// <summary>
	/// Setting ammo on a human player's car also refreshes that player's HUD counter for the
	/// current weapon type. Reaching zero or less clears offensivePickup and hides every weapon
	/// icon. The backing field is always stored, even when there is no counter to update.
	/// </summary>
	private int ammo
	{
		get { return ammo_; }
		set
		{
			if (Main.IsHumanPlayer(playerIdx, false)) {
				// Null when offensivePickup is None or playerIdx has no matching layout slot; the
				// value is still stored before returning.
				Image ammoCounter = ThisMissileIcon();
				if (ammoCounter == null) {
					ammo_ = value;
					return;
				}

				// The counter's first child carries the number text. Bombs show no number.
				Text ammoNumber = ammoCounter.transform.GetChild(0).GetComponent<Text>();
				if (offensivePickup == OffensivePickups.Bomb) {
					ammoNumber.text = string.Empty;
				}
				else {
					ammoNumber.text = value.ToString();
				}

				// Ammo has run out, so the pickup slot is freed for FindPickup to accept any
				// offensive pickup again.
				if (value <= 0) {
					//Ammo is empty
					ammoCounter.gameObject.SetActive(false);
					offensivePickup = OffensivePickups.None;

					if (references.iconRefs.frontIcons.missileIcon != null) {
						references.iconRefs.frontIcons.missileIcon.SetActive(false);
					}
					if (references.iconRefs.backIcons.missileIcon != null) {
						references.iconRefs.backIcons.missileIcon.SetActive(false);
					}
					if (references.iconRefs.frontIcons.minigunIcon != null) {
						references.iconRefs.frontIcons.minigunIcon.SetActive(false);
					}
					if (references.iconRefs.backIcons.minigunIcon != null) {
						references.iconRefs.backIcons.minigunIcon.SetActive(false);
					}
					if (references.iconRefs.frontIcons.bombIcon != null) {
						references.iconRefs.frontIcons.bombIcon.SetActive(false);
					}
					if (references.iconRefs.backIcons.bombIcon != null) {
						references.iconRefs.backIcons.bombIcon.SetActive(false);
					}
				}
				else {
					// Re-shows the counter after it was hidden by an earlier empty value.
					if (!ammoCounter.gameObject.activeSelf) {
						ammoCounter.gameObject.SetActive(true);
					}
				}
			}

			// Always store the value inside.
			ammo_ = value;
		}
	}
	private int ammo_;


	/// <summary>
	/// SetGhostVisual runs only when the value actually changes, so repeated writes do not rebuild
	/// the materials. Reset writes ghostOn_ directly and so skips the visual switch.
	/// </summary>
	private bool ghostOn
	{
		get { return ghostOn_; }
		set 
		{
			if (ghostOn_ != value) {
				SetGhostVisual(value);
				ghostOn_ = value;
			}
		}
	}
	private bool ghostOn_;



	/// <summary>
	/// Colour applied to this car's player entry in StartClient when the instance is not the
	/// server.
	/// </summary>
	public tHSV mNetColour;


	/// <summary>
	/// Per-car tuning multipliers; SetSuspensionWeightDistribution may also move mCenterOfMass at
	/// run time.
	/// </summary>
	[Header("Car Stats")]
	[SerializeField]
	CarTuning carTuning;

	[Header("Object and Prefab References")]
	[SerializeField]
	private References references;

	[Header("Particle References")]
	[SerializeField]
	private Particles particles;

	[Header("Audio Mechanics")]
	[SerializeField]
	private Audio audio;

	/// <summary>
	/// Holds the pose the server publishes and non-server copies follow in FixedUpdate.
	/// </summary>
	[Header("Net Vars")]
	[SerializeField]
	private Net net;

	[Header("Camera Variables")]
	public Cam cam;

	//----------- Private Variables ---------

	[HideInInspector] public InputDevice inputDevice;
	/// <summary>
	/// Random per-car seed set in Reset. It varies the AI target offset, the engine power wobble
	/// and the Perlin noise used for afterburner pulses and BuzzPanda.
	/// </summary>
	private uint mRndSeed;

	/// <summary>
	/// When false, FixedUpdate makes the car follow net.syncPos and net.syncRotation instead of
	/// simulating, unless it is locally controlled and Main.readyToControl is set.
	/// </summary>
	private bool isServer = true;
	private bool keyboardControlled = false;

	/// <summary>
	/// Index into Main.gPlayerInfo, the name-label children and the per-player UI arrays. It stays
	/// -1 until assigned, which would break those lookups.
	/// </summary>
	public int playerIdx = -1;

	/// <summary>
	/// mWheelsDown is recounted each FixedUpdate. mRecoveryRoadSegIdx is zero while the car is not
	/// recovering; any other value is the segment RegainTheTrack is flying toward, and Update then
	/// ranks the car last.
	/// </summary>
	private int mWheelsDown;
	private int mRecoveryRoadSegIdx;

	private int mAfterburnerTintIdx;


	/// <summary>
	/// Copy of the segment index taken when mCurrentSeg was last set. When mCurrentSeg.mSegIdx no
	/// longer matches it, the car is treated as moved and its segment is looked up again.
	/// </summary>
	private int mCurrentSegIdx;
	/// <summary>
	/// Upgrade indices filled by SetAIUpgrades, each one less than a decimal digit of its input.
	/// </summary>
	private int AIengine;
	private int AIwheels;
	private int AIchassis;
	private int minigunIdx;


	[HideInInspector]
	public int racePos;
	[HideInInspector]
	public int champPos;

	/// <summary>
	/// Network smoothing factor for followers. At a 0.02 s step, each step covers 60% of the gap to
	/// the synced pose.
	/// </summary>
	private float lerpRate = 30.0f;
	private float mPrimaryStreameePow;

	[HideInInspector] public float mReflectionProbeGroundDist;

	//Ammo
	private float missileSpeed;

	//AI Misc
	private float AIMissileCounter;
	/// <summary>
	/// -1 means no wait has been chosen yet; AiUpdate picks one the next time it has ammo.
	/// </summary>
	private float AIMissileWaitTime = -1;


	//Timings
	private float slowStallTimer;

	//Physics Misc
	private float mFrontAxleStiffness_base;
	/// <summary>
	/// ApplyRaceClass sets base and current stiffness to the same value; UpdateRollBarsDamped reads
	/// the current values as the full axle stiffness.
	/// </summary>
	private float mRearAxleStiffness_base;
	private float mFrontAxleStiffness;
	private float mRearAxleStiffness;
	private float mGravity = kStdGravity;

	//Controls
	private float mThrottle;
	/// <summary>
	/// Control inputs shared by AI and player paths. DriveInput turns a negative throttle positive
	/// and sets the gearbox reverse flag, so after it runs with the clutch engaged mThrottle is
	/// never negative.
	/// </summary>
	private float mSteer;
	private float mPitch;

	//Misc
	private float mSpeed;
	/// <summary>
	/// Yaw rate around the car's own up axis, refreshed each FixedUpdate.
	/// </summary>
	private float mTurnSpeed;
	/// <summary>
	/// mSkidAmount falls by 2 per second in FixedUpdate and is pushed back to 1 by SkidOut.
	/// mUndercarriageState eases toward 1 on the road and toward 0 off it, and PoseGfx uses one
	/// minus it.
	/// </summary>
	private float mSkidAmount;
	private float mTyreSlip;
	private float mSlipStream;
	private float mUndercarriageState;
	/// <summary>
	/// The custom tensor is captured once, on the first non-replay Update, as 3.5 times the
	/// physics-computed tensor.
	/// </summary>
	private bool mInertiaTensorSet;
	private Vector3 mCustomTensor;


	//AI
	private float mAiSteerTarget;
	/// <summary>
	/// Smoothed AI path error, used as the threshold below which the AI keeps full throttle.
	/// </summary>
	private float mAiRoadTwist;

	// -- New Car Variables --
	private float mCarSpeed = kStdCarSpeed;
	private float mCarAccel = kStdCarAccel;
	private float mCarDecel = kStdCarDecel;
	/// <summary>
	/// 1 means no handicap. Values below 1 shrink the rubber band pull toward the leader in
	/// FixedUpdate.
	/// </summary>
	private float mAiHandicap = 1.0f;
	private float mDownforce = kStdDownforce;
	private float mSlipstreamGrowthRate = kStdSlipstreamGrowthRate;
	private float mSlipstreamDecayRate = kStdSlipstreamDecayRate;
	private float mSlipstreamStrength = kStdSlipstreamStrength;
	private float mRubberBandStrength = kRubberBandAmount;

	//Shield
	private float shieldSize = 10.0f;
	/// <summary>
	/// The shield grows and shrinks along z at shieldSpeed units per second up to shieldSize plus
	/// one. Each missile hit on a shielded car takes missileShieldDamage seconds off shieldtimer.
	/// </summary>
	private float shieldSpeed = 100.0f;
	private float missileShieldDamage = 5.0f;

	//Animation
	private float mDestructCtr;
	
	// If we are flying under our own steam, allow us to right ourselves up
	// rather than wait for us to waste away in a dark place far away
	private float mRecoveryLimiter;
	/// <summary>
	/// Roll recovery lowers the centre of mass by an amount that ramps from 0 to 1 while the car is
	/// stuck on its side or roof.
	/// </summary>
	private bool mRollRecoveryOn;
	private float mRollRecoveryAmount;
	
	//New Track Logic
	private float mCurrentSegInfluence;
	/// <summary>
	/// Game time of the last BlowUp. Wall forcefields are skipped for one second after it so the
	/// hit can throw the car.
	/// </summary>
	private float mLastJumpTime;

	// Bool vars
	private bool mIsGrounded;
	/// <summary>
	/// Set when RegainTheTrack finds the car far from, or on the underside of, its landing segment.
	/// It switches the final approach over the front of the car once the car is close again.
	/// </summary>
	private bool mWasInSpace;
	/// <summary>
	/// Set only on the server by Die. It stops throttle, gravity, downforce and recovery, and hands
	/// the car to BuzzPanda once the pacer is gone.
	/// </summary>
	private bool mIsDead;
	/// <summary>
	/// shieldOn becomes true only once the shield has fully grown. shieldReady is the request that
	/// starts the grow or shrink.
	/// </summary>
	private bool shieldOn;
	private bool shieldReady;

	/// <summary>
	/// checkedForBoost makes the start boost be judged once per accelerator press during the
	/// countdown. startBoostMult multiplies engine boost and drifts back to 1 after the start.
	/// </summary>
	private bool checkedForBoost;
	float startBoostMult = 1;

	//UI
	private float mStandardMass;
	/// <summary>
	/// Burning emission rate at full destruction progress; UpdateAfterburners scales it by how far
	/// the off-road timer has run.
	/// </summary>
	private float mSmokeRate;



	//New Particle System Stuff
	private float mSlipstreamEmitCtr;


	private ParticleSystem.EmitParams _emitParams = new ParticleSystem.EmitParams();

	//Nag for dying
	private float mNagCtr;

	// Forcefield
	private float mLastForcefieldTime;

	/// <summary>
	/// Timer state for pickups and skids. shieldtimer is -1 when no shield countdown is running,
	/// and lastUsedShieldtimer and lastUsedGhostTimer keep the full duration so the HUD fill can
	/// show the fraction left.
	/// </summary>
	private float wrongWayStart;

	private float skidTimer;
	private float skidDelay;
	private bool skidOn;
	private bool flying;
	private float earlyPenalty;
	private float shieldtimer;
	private float rubberBand;
	private bool checkingControls = false;
	private float lastUsedShieldtimer;
	/// <summary>
	/// Seconds the fire button has been held; on release, under 0.5 s fires one shot and longer
	/// fires all remaining ammo.
	/// </summary>
	private float leftBumperTimer;
	private float lastUsedGhostTimer;
	private float ghostTimer;
	private float driftTimer;
	private float vSmooth;
	/// <summary>
	/// Durations granted by the last pickup, copied into the running timers when the shield or
	/// ghost is used.
	/// </summary>
	private float ghostTime;
	private float shieldTime;


	private float targetEmission;
	/// <summary>
	/// minigunStagger spaces bullets apart. minigunTimers holds each pooled bullet's flight time,
	/// indexed like minigunBullets.
	/// </summary>
	private float minigunStagger;
	private float[] minigunTimers;

	/// <summary>
	/// Network control flags set from outside. Either one keeps the car off the AI path in Update.
	/// </summary>
	private bool locallyControlled = false;
	private bool remotelyControlled = false;
	/// <summary>
	/// True for 0.5 s after BlowUp, which blocks roll recovery while the car is thrown.
	/// </summary>
	private bool beingHit;

	//sound
	private bool hasGone;

	private Vector3 shieldScale = Vector3.zero;

	/// <summary>
	/// mTrackPosition is progress along the road in units where kRoadLength is one. mLanePosition
	/// is a smoothed sideways offset from the segment centre. mRoadSubSegPos is the 0 to 1 fraction
	/// through the current segment.
	/// </summary>
	[HideInInspector]
	public float mTrackPosition;
	[HideInInspector]
	public float mLanePosition;
	[HideInInspector]
	public float mRoadSubSegPos;
	/// <summary>
	/// mGravDir points into the road, or is zero off the road. mHasGravity records whether
	/// UpdateRoadPosition found a road this step. mViewCheat is a camera offset that eases back to
	/// zero.
	/// </summary>
	private Vector3 mGravDir;
	private bool mHasGravity;
	private Vector3 mViewCheat;


	/// <summary>
	/// The child named DirtyReflection under the car's second child, found in SetupUpgrades and
	/// hidden while ghosted.
	/// </summary>
	private GameObject reflection;
	private GameObject LeftSkidParticle;
	private GameObject RightSkidParticle;
	private GameObject HandleObject;
	private GameObject PlayerCamera;

	private Transform shield;
	private Transform engineUpgradeRoot;
	private Transform chassisUpgradeRoot;
	[HideInInspector]
	public Transform nameParent;
	[HideInInspector]
	public Transform[] nameRender;
	/// <summary>
	/// Inactive parent for the unfired minigun bullets; detaching a bullet from it makes that
	/// bullet active.
	/// </summary>
	private Transform minigunPool;

	/// <summary>
	/// Bombs this car dropped, so GetPickup can ignore them when the owner drives over one.
	/// </summary>
	private List<GameObject> placedBombs = new List<GameObject>();
	/// <summary>
	/// Renderers whose materials and layers SetGhostVisual switches, supplied through
	/// SetGhostObjects.
	/// </summary>
	private List<MeshRenderer> objectsToGhost = new List<MeshRenderer>();
	private List<Transform> minigunBullets = new List<Transform>();

	public enum DefensivePickups
	{
		None,
		Shield,
		Ghost,
	}

	public enum OffensivePickups
	{
		None,
		Missile,
		Minigun,
		Bomb,
	}

	/// <summary>
	/// Strongest car this car is slipstreaming this frame, reset to null at the end of every
	/// UpdateSlipStreams.
	/// </summary>
	private mbRacer mPrimaryStreamee;

	private OffensivePickups offensivePickup;
	private DefensivePickups defensivePickup;

	private mbObservable mObservInfo;
	private Rigidbody mRigidbody;
	/// <summary>
	/// Four simulated wheels. Indices 0 and 1 are steered, and 2 and 3 are the drive wheels that
	/// ApplyRaceClass gives the gearbox.
	/// </summary>
	private cSimpleWheel[] mWheel;

	[Header("Need to get rid of this!")]
	public UpgradeRefs upgradeRefs;

	private Material mAfterburnerMat;
	private mbRoadSeg mCurrentSeg;

	//New gearbox and engine
	private cSimpleTransmission mGearbox;
	private cSimpleEngine mEngine;

	/// <summary>
	/// Used only as a counter while Update works out racePos.
	/// </summary>
	private List<int> carsAhead = new List<int>();
	/// <summary>
	/// Other cars whose name label this player currently sees, so labels are switched on and off
	/// once per entry and exit.
	/// </summary>
	private List<mbRacer> nearbyCars = new List<mbRacer>();

	//Name options
	private float maxDistToSeeName = 30;
	/// <summary>
	/// Read from the SavedShowRacerNames preference in Init; when false, Update never calls
	/// CheckNearbyCars.
	/// </summary>
	private bool lookForNames = true;

	//----------- Unity Functions ---------

	void Awake()

	{
		// Missiles fired later multiply their own moveSpeed by the race pacer speed read here.
		missileSpeed = RaceEvent.GetCurrentRace().pacerSpeed;

		mRigidbody = GetComponent<Rigidbody>();
		mRigidbody.maxAngularVelocity = kMaxAngularVelocity;

		mRigidbody.centerOfMass = carTuning.mCenterOfMass;

		mSmokeRate = 50;
		mNagCtr = 0;
		mObservInfo = GetComponent<mbObservable>();

		mSkidAmount = 0;

		// The scaled mass is stored as mStandardMass after these lines, and
		// SetSuspensionWeightDistribution splits it between the wheels.
		mRigidbody.mass *= kTune_Mass;
		mRigidbody.drag *= kTune_Drag;
		mRigidbody.angularDrag *= kTune_AngDrag;

		mStandardMass = mRigidbody.mass;

		mInertiaTensorSet = false;
	}


	/// <summary>
	/// Registers this car as its player's race car. A non-server instance also initialises itself
	/// here, takes the colour and pose it was spawned with, and clears any earlier finishing
	/// result.
	/// </summary>
	public void StartClient()
	{
		Main.gPlayerInfo[playerIdx].raceCar = this;

		if (!isServer) {
			Main.gPlayerInfo[playerIdx].raceCar.Init();
			Main.gPlayerInfo[playerIdx].SetColour(mNetColour);

			Reset(transform.position);

			//Make sure that they don't have a victory pose
			Main.gPlayerInfo[playerIdx].ClearResult();

			mbEyeManager.AddPoi_All(transform);
		}
	}



	void Start()
	{
		// Runs first so the car is registered in Main.gPlayerInfo before the rest of Start looks
		// up its camera.
		StartClient();

		// The shield mesh is parented to the car at a fixed offset and starts at whatever scale
		// the resource has; UpdatePickups then drives its scale.
		GameObject shieldObj = Instantiate(Resources.Load("Shield"), transform.position + new Vector3(0,1.5f,0.5f), Quaternion.identity) as GameObject;
		shieldObj.transform.parent = transform;
		shield = shieldObj.transform;

		// Reading MeshRenderer.material gives this car its own material instance, so tinting the
		// afterburner does not affect other cars.
		mAfterburnerMat = particles.mAfterburner.GetComponent<MeshRenderer>().material;
		mAfterburnerTintIdx = Shader.PropertyToID("_TintColor");

		if (IsPlayerControlled()) {
			PlayerCamera = Main.GetPlayerCamera(playerIdx);
		}

		//turns off any particle system emission at the start, so they are appropriately turned on at start of race
		foreach (ParticleSystem ps in particles.chassisParticles) {
			// Chassis particles start silent; FixedUpdate ramps their rate with speed once the car
			// moves.
			ps.emissionRate = 0;
		}

		if (IsPlayerControlled()) {
			GetComponent<mbObservable>().LoadCameraPrefs();
		}
	}



	/// <summary>
	/// Builds the physical car: tunes the WheelColliders, converts them to cSimpleWheel, sets
	/// sprung masses, creates the engine and gearbox, and creates one name label per human player.
	/// ApplyRaceClass depends on the objects made here.
	/// </summary>
	public void Init()
	{
		TuneFrontWheel(references.mWheelCol[0]);
		TuneFrontWheel(references.mWheelCol[1]);
		TuneRearWheel(references.mWheelCol[2]);
		TuneRearWheel(references.mWheelCol[3]);

		mWheel = new cSimpleWheel[4];
		for (int i = 0; i < 4; i++) 
		{
			mWheel[i] = new cSimpleWheel();
			mWheel[i].InitFromWheelCollider(references.mWheelCol[i],mRigidbody);
			// After this loop only mWheel describes the wheels; references.mWheelCol holds nulls.
			references.mWheelCol[i] = null;
		}

		// Needs mWheel and mStandardMass to be set, so it comes after the wheel loop and after
		// Awake.
		SetSuspensionWeightDistribution();

		mEngine = new cSimpleEngine();
		mGearbox = new cSimpleTransmission();

		//----- Racer Names ------
		nameParent = new GameObject().transform;
		nameParent.name = "Name";
		nameParent.SetParent(transform);
		nameParent.localPosition = Vector3.zero;
		nameParent.localEulerAngles = Vector3.zero;

		// One label per human viewer. Child i is shown only through player i's camera by its layer
		// name, for example i = 0 gives the layer P1Text. CheckNearbyCars switches the child whose
		// index is the viewing player's playerIdx.
		for (int i = 0; i < Main.gNumHumans; i++) {
			GameObject nameGo = new GameObject();
			nameGo.transform.SetParent(nameParent);
			nameGo.transform.localPosition = new Vector3(0, 4, 0);
			nameGo.transform.localScale = Vector3.one * 0.2f;
			nameGo.name = i.ToString();

			TextMesh nameText = nameGo.AddComponent<TextMesh>();
			nameText.text = Main.gPlayerInfo[playerIdx].name;
			nameText.anchor = TextAnchor.MiddleCenter;
			nameText.alignment = TextAlignment.Center;
			nameText.fontSize = 50;
			nameText.font = references.nameTextFont;

			MeshRenderer rend = nameGo.GetComponent<MeshRenderer>();
			rend.material = references.nameTextFont.material;
			rend.material.color = Main.gPlayerInfo[playerIdx].worldColour;

			BillBoard bill = nameGo.AddComponent<BillBoard>();
			// Each label turns to face the camera of the human player it belongs to.
			bill.target = Main.mCam[i].transform;

			//Put it on the correct layer
			string layerName = "P";
			layerName += (i + 1).ToString();
			layerName += "Text";

			nameGo.layer = LayerMask.NameToLayer(layerName);

			//Hide it while we wait for the race to start
			nameGo.SetActive(false);
		}

		SetupUpgrades();

		if (PlayerPrefs.HasKey("SavedShowRacerNames")) {
			// A stored value of 0 disables name labels; any other value enables them. Without the
			// key the field keeps its default.
			lookForNames = PlayerPrefs.GetInt("SavedShowRacerNames") == 0 ? false : true;
		}
	}


	void Update() 
	{
		// During replays Update does nothing; FixedUpdate hands over to ReplayFixedUpdate instead.
		if (mbReplayable.IsReplay()) {
			return;
		}

		if (!mInertiaTensorSet) {
			mCustomTensor = mRigidbody.inertiaTensor * 3.5f;
			mInertiaTensorSet = true;
		}

		// Applies the custom tensor only when the rigidbody reports a zero x component.
		if (mRigidbody.inertiaTensor.x == 0) {
			mRigidbody.inertiaTensor = mCustomTensor;
		}

		// Race position counts cars further along the track plus cars with a finishing result. A
		// car both ahead and finished is counted once, and the car itself never counts because its
		// position is not greater than its own. For example, two cars ahead and one finished
		// behind gives racePos 4. A recovering car is ranked last.
		if (mRecoveryRoadSegIdx == 0) {
			for (int i = 0; i < Main.gPlayerInfo.Length; i++) {
				if (Main.gPlayerInfo[i].raceCar != null) {
					if (Main.gPlayerInfo[i].raceCar.mTrackPosition > mTrackPosition || Main.gPlayerInfo[i].GetResult() != -1) {
						carsAhead.Add(0);
					}
				}
			}
			racePos = carsAhead.Count + 1;

			carsAhead.Clear();
		}
		else {
			racePos = RaceEvent.GetCurrentRace().numRacers;
		}

		// Non-server copies that this machine does not drive stop here; their pose comes from
		// FixedUpdate's network follow.
		if (!isServer) {
			if (!locallyControlled)
				return;
		}

		// The start boost fades for every car that gets this far, AI or player.
		AmendStartBoost();

		// && binds tighter than ||, so the AI drives when there is no input device and no network
		// control, or whenever the game is in the Overview state.
		if (!IsPlayerControlled() && !remotelyControlled && !locallyControlled || Main.mState == Main.eGameState.Overview) {
			AiUpdate();
		}
		else {
			if (lookForNames) {
				CheckNearbyCars();
			}

			UpdateCamCheat();
			UpdateSounds();

			if (inputDevice != null) {
				DriveInput();
			}
			else {
				// Fallback when a network-controlled car has no InControl device: the legacy Input
				// axes steer.
				mSteer = Input.GetAxis("Horizontal");
				mPitch = Input.GetAxis("Vertical");
			}
		}

		// Every non-returning path runs the driving, afterburner and pickup updates, whoever chose
		// the inputs.
		UpdateDriving();
		UpdateAfterburners();
		UpdatePickups();

		if (IsPlayerControlled()) {
			// Only player-controlled cars move their fired minigun bullets.
			UpdateMinigun();
		}
	}



	/// <summary>
	/// Shows or hides this player's name label on other cars within maxDistToSeeName. A car
	/// entering the range is added to nearbyCars and its label child at playerIdx is shown. A car
	/// beyond the range is removed and its label hidden.
	/// </summary>
	private void CheckNearbyCars() {
		foreach (PlayerInfo player in Main.AllPlayers()) {
			if (player.raceCar != this && player.raceCar != null && !nearbyCars.Contains(player.raceCar) && Vector3.Distance(player.raceCar.transform.position, transform.position) < maxDistToSeeName) {
				nearbyCars.Add(player.raceCar);
				player.raceCar.nameParent.GetChild(playerIdx).gameObject.SetActive(true);
			}
		}

		// The removal loop walks a copy, because removing from a List while enumerating it throws.
		List<mbRacer> nearbyCarsCopy = new List<mbRacer>();
		nearbyCarsCopy.AddRange(nearbyCars);
		foreach (mbRacer car in nearbyCarsCopy) {
			if (Vector3.Distance(car.transform.position, transform.position) > maxDistToSeeName) {//Out of bounds
				nearbyCars.Remove(car);
				car.nameParent.GetChild(playerIdx).gameObject.SetActive(false);
			}
		}
	}


	/// <summary>
	/// Sets mSteer, mThrottle and the clutch for an AI car. It compares where the car points
	/// against a target line in the frame of a segment about kAiLookAheadDist ahead. The target
	/// line wanders sideways on a seed that changes every five seconds and is pulled against the
	/// upcoming curve.
	/// </summary>
	void AiDrive() 
	{
		if (mCurrentSeg == null) {
			return;
		}

		if (mCurrentSeg.mSegIdx != mCurrentSegIdx) {
			// AI was forcibly moved last frame.  Force them to look up
			// their spot in the new place.
			mCurrentSeg = null;
			return;
		}
		
		mAiSteerTarget = 0.0f;
		float aimDist = kAiLookAheadDist;

		Vector3 targetPos;
		Vector3 lineErr;

		// Target position
		Vector3 targetOfs = Vector3.zero;
		// The cast truncates, so the seed steps by one every five seconds. For example, mRndSeed
		// 50000 gives 500 plus t/5, and each car offsets the steps by its own seed.
		uint ofsSeed = (uint)(mRndSeed * 0.01f + Time.time / 5f);	// This seed changes every five seconds
		// Lateral target offset: 7.5 minus 15 times the random value, so a random value of 0.2
		// gives an offset of 4.5.
		targetOfs.x = 7.5f - Ont.RndFloat(ofsSeed) * 15f;

		float twistFac = mAiRoadTwist;
		// Twisty roads shrink the wander, for example a smoothed twist of 16 halves the offset.
		if (twistFac > 8.0f) {
			targetOfs.x *= 8.0f / twistFac;
		}
		
		//----- Work out target proportions -----
		
		Vector3 carRel = RelPos(transform.position,
								mCurrentSeg.mPos, mCurrentSeg.mOrient);

		mbRoadGen roadInfo = mCurrentSeg.mRoad;


		// Road still to navigate

		mbRoadSeg lookTarget = roadInfo.GetSeg(mCurrentSeg.mSegIdx +
					(int)(0.5f + kAiLookAheadDist / mbRoadGen.kRoadSegLen));
		Vector3 aiNextRoadPos;
		Quaternion aiNextRoadOrient;
		
		// Beyond the generated road there is no segment, so the current segment is projected
		// straight ahead by the aim distance instead.
		if (lookTarget == null) {
			aiNextRoadPos = mCurrentSeg.mPos + mCurrentSeg.mForward * aimDist;
			aiNextRoadOrient = mCurrentSeg.mOrient;
		}
		else {
			aiNextRoadPos = lookTarget.mPos;
			aiNextRoadOrient = lookTarget.mOrient;
		}


		//Track position of lookahead spot
		targetPos = mCurrentSeg.mPos + mCurrentSeg.mForward * aimDist;   
		targetPos = RelPos(targetPos, aiNextRoadPos, aiNextRoadOrient);

		float trackPos = targetPos.x;

		trackPos = Mathf.Clamp(trackPos, -1.0f, 1.0f);
		targetOfs.x += trackPos * -9.0f;

		//Aim towards ideal line
		targetPos = transform.position + transform.forward * aimDist;
		targetPos = RelPos(targetPos, aiNextRoadPos , aiNextRoadOrient);
	 
		// Distance from ideal line and horiz error sensitifity
		lineErr = (targetPos - targetOfs);

		float horizErr = lineErr.x;
		float totErr = Mathf.Abs(targetPos.x-targetOfs.x);

		// Vertical curvature thing
		totErr += Mathf.Max(targetPos.y * 0.3f, 0.0f);
		// aimDist equals kAiLookAheadDist here, so this factor is 1.
		totErr *= kAiLookAheadDist / aimDist;

		// Bring into final Value form
		float delta = horizErr;
		// A sideways error of 5 gives -0.55 before clamping to the -1 to 1 steer range.
		delta *= -0.11f;

		mAiSteerTarget = Mathf.Clamp(delta, -1.0f, 1.0f);
		// Error grows faster than linearly, for example 2 becomes 1 + 2 = 3, so sharp
		// misalignments dominate the throttle decision.
		totErr = totErr * 0.5f + totErr * totErr * 0.5f;

		
		// P.D. control		
		if (totErr < mAiRoadTwist || mSpeed < 50) {
			mThrottle = 1.0f;
		}
		else {
			if (totErr * 2.5f > mSpeed) {
				mThrottle = 0.0f;
			}
			else {
				mThrottle = 1.0f;
		  }
		}
		// Moves 5% of the way to this frame's error each frame.
		mAiRoadTwist = mAiRoadTwist*0.95f + 0.05f*totErr;

		// Eases toward the target at gAiSteerSpeed rather than jumping, so the AI steering input
		// has no sudden steps.
		mSteer = Ont.EaseTo(mSteer, mAiSteerTarget, gAiSteerSpeed, Time.deltaTime);


		// The clutch stays disengaged during the start countdown and during roll recovery, so the
		// engine cannot drive the wheels then.
		if (Main.underStartersOrders || mRollRecoveryOn) {
			mGearbox.SetClutch(0.0f);
		}
		else {
			mGearbox.SetClutch(1.0f);
		}
	}

	private void AiUpdate() {
		if (Main.mGlobal.aiCanRace) {
			AiDrive();
		}

		// The wait is an integer from 0 to 2 seconds, since the int form of Random.Range excludes
		// its maximum. After each FireObject call a new wait is chosen.
		if (ammo > 0 && racePos != 0) {
			if (AIMissileWaitTime == -1) {
				AIMissileWaitTime = Random.Range(0, 3);
			}
			AIMissileCounter += Time.deltaTime;
			if (AIMissileCounter >= AIMissileWaitTime) {
				FireObject();

				AIMissileWaitTime = -1;
				AIMissileCounter = 0;
			}
		}

		// AI cars spend a defensive pickup as soon as neither a ghost nor a shield is active.
		if (defensivePickup == DefensivePickups.Ghost && ghostOn == false && shieldOn == false) {
			UseGhost();
		}

		if (defensivePickup == DefensivePickups.Shield && ghostOn == false && shieldOn == false) {
			UseShield();
		}
	}


	/// <summary>
	/// After the countdown the start multiplier returns to 1. A boost falls at 1 / startBoostLength
	/// per second, so a 1.5 boost with a 2 s length takes about 1 s. A failed start rises at 1 /
	/// startFailLength per second. Within 0.01 of 1 it snaps to exactly 1.
	/// </summary>
	void AmendStartBoost() {
		if (!Main.underStartersOrders) {
			if (startBoostMult > 1.01) {
				startBoostMult -= Time.deltaTime / Main.mGlobal.variables.startBoostLength;

				if (particles.startBoostParticles != null && !particles.startBoostParticles.activeSelf) {
					particles.startBoostParticles.SetActive(true);
				}
			}
			else if (startBoostMult < .99) {
				startBoostMult += Time.deltaTime / Main.mGlobal.variables.startFailLength;
			}
			else {
				startBoostMult = 1;
			}
		}
	}

	/// <summary>
	/// Combines baseline constants, race class factors, car tuning and the handicap into the
	/// engine, gearbox, grip, slipstream and suspension settings. It must run after Init, which
	/// creates mEngine, mGearbox and mWheel.
	/// </summary>
	public void ApplyRaceClass(mbRaceClass inClass, float handicap, float raceSpeed) 
	{
		mAiHandicap = 1.0f;

		//Gravity
		mGravity = kStdGravity * inClass.mGravity;

		//Speed
		mCarSpeed = kStdCarSpeed * inClass.mCarSpeed * carTuning.mTuneCarSpeed * (1 + (handicap * 0.75f)) * raceSpeed;
		mCarAccel = kStdCarAccel * inClass.mCarAccel * carTuning.mTuneCarAccel;
		mCarDecel = kStdCarDecel * carTuning.mTuneBreaking;
		mEngine.Init(mCarAccel, mCarDecel);
		mEngine.SetPowerRating(mCarSpeed);

		mGearbox.Init(mEngine, NumGearsForCar());
		// Only the rear wheels, indices 2 and 3, receive engine drive.
		mGearbox.AddDriveWheel(mWheel[2]);
		mGearbox.AddDriveWheel(mWheel[3]);

		//Grip
		mDownforce = kStdDownforce * inClass.mCarDownforce * carTuning.mTuneDownforce;

		//Slipstreaming
		mSlipstreamGrowthRate = kStdSlipstreamGrowthRate * inClass.mSlipstreamGrowthRate;
		mSlipstreamDecayRate = kStdSlipstreamDecayRate * inClass.mSlipstreamDecayRate;
		mSlipstreamStrength = kStdSlipstreamStrength * inClass.mSlipstreamStrength * carTuning.mTuneSlipstreamStrength;

		//Handicap
		mSlipstreamStrength *= (0.5f + 0.5f * handicap);

		mRubberBandStrength = kRubberBandAmount * RaceEvent.GetCurrentRace().rubberBand;


		//Tyre Stiffness
		float tyreStiffnessFront = kTyre_StiffnessFront * inClass.mWheelGrip;
		float tyreStiffnessRear = kTyre_StiffnessRear * inClass.mWheelGrip;

		mWheel[0].SetTyreGrip(tyreStiffnessFront);
		mWheel[1].SetTyreGrip(tyreStiffnessFront);
		mWheel[2].SetTyreGrip(tyreStiffnessRear);
		mWheel[3].SetTyreGrip(tyreStiffnessRear);

		// Springs scale with gravity so cars in stronger gravity classes keep a similar ride
		// height.
		mFrontAxleStiffness = mFrontAxleStiffness_base = carTuning.mTuneSuspensionStiffness * kTyre_FrontSpring * mGravity;
		mRearAxleStiffness = mRearAxleStiffness_base = carTuning.mTuneSuspensionStiffness * kTyre_RearSpring * mGravity;
		
		mWheel[0].SetSuspensionSpring(mFrontAxleStiffness);
		mWheel[1].SetSuspensionSpring(mFrontAxleStiffness);
		mWheel[2].SetSuspensionSpring(mRearAxleStiffness);
		mWheel[3].SetSuspensionSpring(mRearAxleStiffness);


		//Slipstream Data
		gSlipstreamWidth = RaceEvent.GetCurrentRace().slipstreamWidth;
		gSlipstreamDistance = RaceEvent.GetCurrentRace().slipstreamDistance;
		mSlipstreamDecayRate = RaceEvent.GetCurrentRace().slipstreamDecay;
	}

	/// <summary>
	/// Throws an unshielded car with an upward impulse applied ahead of its centre of mass, plays
	/// the jump sound and burning particles, and blocks forcefields and roll recovery briefly. A
	/// shielded car instead loses missileShieldDamage seconds of shield time.
	/// </summary>
	public void BlowUp() {
		if (shieldOn == false) {
			beingHit = true;

			//Resetting rigidbodies 
			mRigidbody.isKinematic = true;
			mRigidbody.isKinematic = false;

			Vector3 missileForce = transform.up * 60000;

			// The impulse point is 2.5 ahead of the centre of mass with a small random sideways
			// offset, so the car pitches up and rolls slightly differently each hit.
			Vector3 impactPoint = mRigidbody.worldCenterOfMass + transform.forward * 2.5f + transform.right * (0.5f - Ont.RndFloat()) * 0.3f;
			mRigidbody.AddForceAtPosition(missileForce, impactPoint, ForceMode.Impulse);

			audio.mJumpSound.enabled = true;
			audio.mJumpSound.Play();
			particles.mBurning.Emit(Main.MaxParticles);
			// Starts the one-second window in which OnTriggerStay skips wall forcefields.
			mLastJumpTime = Main.gGameTime;
			earlyPenalty = 0;
			// beingHit clears 0.5 s later.
			Invoke("UnHit", 0.5f);
		}
		else {
			shieldtimer -= missileShieldDamage;
		}
	}


	public void BoostCameraEffect(bool TurnOn) {
		// The camera is looked up lazily because AI cars have none from Start.
		if (PlayerCamera == null) {
			PlayerCamera = Main.GetPlayerCamera(playerIdx);
		}

		FOV_Controller camFOV;
		if (PlayerCamera != null) {
			camFOV = PlayerCamera.GetComponent<FOV_Controller>();
		}
		else {
			return;
		}

		if (camFOV != null) {
			camFOV.IsForward = TurnOn;
			camFOV.enabled = true;
			camFOV.IsForward = TurnOn;
		}
	}


	/// <summary>
	/// Flies a dead car toward a noisy point orbiting the pacer's head and above it, once the pacer
	/// is no longer alive. The target velocity is jet speed scaled by Perlin noise; the torque
	/// damps the current spin and turns the nose toward that velocity.
	/// </summary>
	void BuzzPanda()
	{
		float rndSpd = kRecoveryJetSpeed * (1.0f + 0.7f * Ont.Perlin(mRndSeed * 0.1f, Main.gGameTime * 0.25f, 0.4f));
		Vector3 pandaPos = Main.mPacer.GetHeadOrbit(transform.position,
													70.0f + 20.0f * Ont.Perlin(mRndSeed * 0.05f, Main.gGameTime * 0.15f, 0.4f));
		Vector3 pandaUp = Main.mPacer.transform.up;
		pandaPos += pandaUp * (20.0f + 30.0f * Ont.Perlin(mRndSeed * 0.9f, Main.gGameTime * 0.5f, 0.9f));

		// Squared distances avoid a square root; beyond 200 units the noise is dropped and the car
		// flies at plain jet speed.
		if ((pandaPos - transform.position).sqrMagnitude > 200 * 200) {
			// Recover at full speed if the pacer is far away.
			rndSpd = kRecoveryJetSpeed;
		}

		Vector3 newVel = pandaPos - transform.position;
		newVel = newVel.normalized * rndSpd;
		Vector3 accel = newVel - mRigidbody.velocity;

		Vector3 tgtDir = Vector3.Cross(transform.forward, newVel.normalized);
		Vector3 reOrient = -1.0f * mRigidbody.angularVelocity;
		mRigidbody.AddTorque(reOrient + tgtDir * 5.2f, ForceMode.Acceleration);
		// Half of the velocity difference is applied each step as an acceleration, so the car
		// converges on the target velocity rather than snapping to it.
		mRigidbody.AddForce(accel * 0.5f, ForceMode.Acceleration);

		if (IsPlayerControlled()) {
			// For player cars the current camera mode is saved on every call.
			try {
				mbObservable obs = GetComponent<mbObservable>();

				bool isFirstPerson = obs.mIsFirstPerson;
				bool isZoomedOut = obs.mZoomedOut;


				Main.SaveCameraPrefs(isFirstPerson, isZoomedOut);
			}
			catch {
				Debug.Log("Failed to Get Camera Prefs");
			}
		}
	}


	/// <summary>
	/// Kills the car once. Only the server sets mIsDead and reports the death to Main, but every
	/// instance silences the engine and slipstream audio and spawns two explosions parented to the
	/// car.
	/// </summary>
	public void Die() {
		if (mIsDead) {
			return;
		}

		if (isServer) {
			mIsDead = true;
			Main.RacerDeath(this);
		}

		audio.mEngineSound.enabled = false;
		audio.mSlipStreamSound.enabled = false;

		// The explosion objects stay attached to the car, so they move with it.
		GameObject deathES = Instantiate(Main.mGlobal.prefabs.explosionGoQuick, transform.position, transform.rotation);
		deathES.transform.SetParent(transform);
		deathES.transform.localPosition = Vector3.zero;

		GameObject deathE = Instantiate(Main.mGlobal.prefabs.explosionGo, transform.position, transform.rotation);
		deathE.transform.SetParent(transform);
		deathE.transform.localPosition = Vector3.zero;

		if (audio.mCarExplosion != null) {
			// The explosion sound starts one second after the visuals.
			audio.mCarExplosion.PlayDelayed(1.0f);
		}
	}


	public void DisableEngineAudio()
	{
		audio.mEngineSound.enabled = false;
	}


	/// <summary>
	/// Reads one player's controller each frame: weapon and defence buttons, steering, the view
	/// toggle, throttle and reverse, the start-boost check, and the clutch and reverse gear.
	/// </summary>
	void DriveInput()
	{
		if (offensivePickup == OffensivePickups.Bomb || offensivePickup == OffensivePickups.Missile) {
			//Bomb - fire on button up
			if (Main.gPlayerInfo[playerIdx].controller != null) {
				// Holding the fire button accumulates time, and the shot happens on release.
				if (Main.mGlobal.variables.keyInputs.FireWeaponVal(keyboardControlled, playerIdx) != 0) {
					leftBumperTimer += Time.deltaTime;
				}

				if (Main.mGlobal.variables.keyInputs.FireWeaponUp(keyboardControlled, playerIdx)) {
					if (leftBumperTimer < 0.5f) {
						FireObject();
						leftBumperTimer = 0;
					}
					else {
						// The count is copied first because each FireObject call lowers ammo and
						// can reset it to zero.
						int initial = ammo;
						for (int i = 0; i < initial; i++) {
							FireObject();
						}
						leftBumperTimer = 0;
					}
				}
			}
		}

		// The minigun fires continuously while the button is held; FireMinigun spaces the bullets.
		if (offensivePickup == OffensivePickups.Minigun) {
			if (Main.gPlayerInfo[playerIdx].controller != null) {
				if (Main.mGlobal.variables.keyInputs.FireWeaponVal(keyboardControlled, playerIdx) != 0) {
					FireMinigun();
				}
			}
		}


		//Fire shields
		if (defensivePickup == DefensivePickups.Shield && Main.gPlayerInfo[playerIdx].controller != null && Main.mGlobal.variables.keyInputs.UseDefenseDown(keyboardControlled, playerIdx)) {
			UseShield();
		}

		//Fire ghost
		if (defensivePickup == DefensivePickups.Ghost && Main.gPlayerInfo[playerIdx].controller != null && Main.mGlobal.variables.keyInputs.UseDefenseDown(keyboardControlled, playerIdx)) {
			UseGhost();
		}


		mSteer = inputDevice.Direction.X;
		mPitch = inputDevice.Direction.Y;

		// Any input marks the player as having moved, which suppresses the controls reminder from
		// CheckForControlsWarning.
		if (!hasGone) {
			if (inputDevice.AnyButton || inputDevice.Direction.Vector != Vector2.zero || inputDevice.RightTrigger.Value != 0 || inputDevice.LeftTrigger.Value != 0)
				hasGone = true;
		}


		//Swap view
		bool viewButton = Main.mGlobal.variables.keyInputs.ChangeViewUp(keyboardControlled, playerIdx);

		// With a first-person view the button cycles default, zoomed out, first person and back to
		// default. Entering first person shows the front HUD icons and leaving it shows the back
		// ones. Without a first-person view it just toggles the zoom.
		if (viewButton) {
			//If has first person
			if (mObservInfo.mHasFirstPerson) {
				//If looking first person, switch to default and show logos
				if (mObservInfo.mIsFirstPerson) {
					mObservInfo.mIsFirstPerson = false;
					mObservInfo.mZoomedOut = false;

					references.iconRefs.frontIconsParent.SetActive(false);
					references.iconRefs.backIconsParent.SetActive(true);
				}
				else {
					//If zoomed in, rewind zoom
					if (mObservInfo.mZoomedOut) {
						mObservInfo.mIsFirstPerson = true;

						references.iconRefs.frontIconsParent.SetActive(true);
						references.iconRefs.backIconsParent.SetActive(false);
					}
					else {//swap zoom
						mObservInfo.mZoomedOut = true;
					}
				}
			}
			else {
				mObservInfo.mZoomedOut = !mObservInfo.mZoomedOut;
			}
		}


		float throttleInput = Main.mGlobal.variables.keyInputs.AccelerateVal(keyboardControlled, playerIdx);
		bool accelPress = throttleInput != 0;

		float reverseInput = Main.mGlobal.variables.keyInputs.ReverseVal(keyboardControlled, playerIdx);
		bool reversePress = reverseInput != 0;

		if (accelPress) {
			//Positive Throttle
			mThrottle = throttleInput;

			// During the countdown the accelerator press time decides a boost or a failed start,
			// judged once per press.
			if (Main.underStartersOrders && !checkedForBoost) {
				startBoostMult = ApplyStartBoost();
			}
		}
		else if (reversePress) {
			//Reverse
			mThrottle = -reverseInput;
		}
		else {
			//No Throttle
			mThrottle = 0;
			// Releasing the accelerator clears any pending start result and allows a new check on
			// the next press.
			startBoostMult = 1;
			checkedForBoost = false;
		}


		if (Main.underStartersOrders || mRollRecoveryOn) {
			mGearbox.SetClutch(0.0f);
		}
		else {
			mGearbox.SetClutch(1.0f);

			// Reverse is sent to the gearbox as a positive throttle with the reverse flag set.
			if(mThrottle<0) {
				mThrottle*= -1;
				mGearbox.SetReverse(true);
			}
			else {
				mGearbox.SetReverse(false);
			}
		}

		mObservInfo.mRearView = inputDevice.Action3;
	}


	/// <summary>
	/// Gives the pickup named by name. Defensive pickups and bombs are taken only when their slot
	/// is empty, and missiles and miniguns also when the same weapon is held. fromRandom overrides
	/// these checks. Setting ammo to 0 first runs the ammo setter, which clears the old weapon and
	/// hides its icons before the new one is set.
	/// </summary>
	public void FindPickup(string name, bool fromRandom = false) {
		switch (name) {
			case "Shield":
			if (defensivePickup == DefensivePickups.None || fromRandom) {
				defensivePickup = DefensivePickups.Shield;

				PickupShield(Main.mGlobal.variables.shieldTimer);
			}
			break;

			case "Missile":
			if (offensivePickup == OffensivePickups.None || offensivePickup == OffensivePickups.Missile || fromRandom) {
				ammo = 0;
				offensivePickup = OffensivePickups.Missile;

				// The stacked case refills to the standard amount rather than adding to it.
				PickupAmmo(Main.mGlobal.variables.missileAmmo);

				references.iconRefs.frontIcons.missileIcon.SetActive(true);
				references.iconRefs.backIcons.missileIcon.SetActive(true);
			}
			break;

			case "Ghost":
			if (defensivePickup == DefensivePickups.None || fromRandom) {
				defensivePickup = DefensivePickups.Ghost;

				PickupGhost(Main.mGlobal.variables.ghostTimer);
			}
			break;

			case "Minigun":
			if (offensivePickup == OffensivePickups.None || offensivePickup == OffensivePickups.Minigun || fromRandom) {
				ammo = 0;
				offensivePickup = OffensivePickups.Minigun;

				PickupAmmo(Main.mGlobal.variables.minigunAmmo);

				references.iconRefs.frontIcons.minigunIcon.SetActive(true);
				references.iconRefs.backIcons.minigunIcon.SetActive(true);
			}
			break;

			case "Bomb":
			if (offensivePickup == OffensivePickups.None || fromRandom) {
				ammo = 0;
				offensivePickup = OffensivePickups.Bomb;

				PickupAmmo(Main.mGlobal.variables.bombAmmo);

				references.iconRefs.frontIcons.bombIcon.SetActive(true);
				references.iconRefs.backIcons.bombIcon.SetActive(true);
			}
			break;

			case "Random":
			if (IsPlayerControlled()) {
				// Only player cars trigger the random pickup handler; for AI cars a Random pickup
				// gives nothing.
				Main.mGlobal.sceneReferences.randomPickupHandler.Trigger(playerIdx);
			}
			break;
		}
	}



	/// <summary>
	/// Fires one pooled bullet per stagger interval while ammo lasts. A fired bullet is detached
	/// from the inactive pool, which activates it, given a small random yaw, and then flown by
	/// UpdateMinigun. The index wraps round the pool list.
	/// </summary>
	void FireMinigun() {
		if (ammo > 0) {
			if (minigunPool.childCount > 0) {
				// Bullets leave at least 0.01 s apart; on the frame the stagger is reached the
				// bullet is released and the stagger restarts.
				if (minigunStagger < 0.01f * 1.0f) {
					minigunStagger += Time.deltaTime;
				}
				else {
					minigunBullets[minigunIdx].SetParent(null);
					Vector3 euler = minigunBullets[minigunIdx].localEulerAngles;
					// The int form of Random.Range excludes its maximum, so the yaw change is -2,
					// -1, 0 or 1 degrees.
					euler.y += Random.Range(-2, 2);
					minigunBullets[minigunIdx].localEulerAngles = euler;

					minigunStagger = 0;
					if (minigunIdx < minigunBullets.Count - 1) {
						minigunIdx++;
					}
					else {
						minigunIdx = 0;
					}

					ammo -= 1;
				}
			}

			//Minigun Sound -> Only play for player controlled car
			if (IsPlayerControlled() && playerIdx == 0) {
				Main.mGlobal.audioRefs.PlayMinigunSound();
			}
		}
	}

	/// <summary>
	/// Spends one unit of ammo on a missile or a bomb, and does nothing for cars without an input
	/// device. Missiles start 10 ahead and 1 up, learn the current segment for their own path
	/// following, and are parented to the car; bombs are dropped at the car's position.
	/// </summary>
	void FireObject() {
		if (IsPlayerControlled()) {
			if (ammo > 0) {
				Vector3 missilePos = transform.position;

				switch (offensivePickup) {
					case OffensivePickups.Missile:
					//Work out missile position
					missilePos += transform.forward * 10.0f;
					missilePos += transform.up;

					GameObject missile = Instantiate(Main.mGlobal.prefabs.pickups.projectile, missilePos, transform.rotation);
					mbProjectile missileInfo = missile.GetComponent<mbProjectile>();
					missileInfo.currentSeg = mCurrentSeg;
					missileInfo.parentCar = gameObject;
					// Scales the prefab's speed by the race pacer speed read in Awake.
					missileInfo.moveSpeed *= missileSpeed;

					missile.transform.SetParent(transform);
					Main.mGlobal.missilesInPlay.Add(missile);
					break;

					case OffensivePickups.Bomb:
					GameObject bomb = Instantiate(Main.mGlobal.prefabs.pickups.playerBomb, missilePos, transform.rotation);
					// The name is how GetPickup recognises bombs, so it must stay PlacedBomb.
					bomb.name = "PlacedBomb";

					placedBombs.Add(bomb);
					break;
				}

				ammo -= 1;

				//Missile Sound -> Only play for player controlled car
				if (IsPlayerControlled() && playerIdx == 0) {
					Main.mGlobal.audioRefs.PlayMissileSound();
				}
			}
		}
	}

	/// <summary>
	/// Invoked 0.5 s after Reset. It leaves only vertical movement free, so the car settles onto
	/// its wheels in place until UnfreezeRig releases it.
	/// </summary>
	void FreezeRig()
	{
		mRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
		Main.carsFrozen = true;
	}



	/// <summary>
	/// lookPos is the mean of the four wheel meshes. lookUp comes from the sum of the two axle
	/// vectors, wheel 0 minus wheel 1 plus wheel 2 minus wheel 3, crossed with the car's forward
	/// axis, so it follows the tilt of the wheels rather than the body.
	/// </summary>
	public void GetCamPos(out Vector3 lookPos, out Vector3 lookUp) 
	{
		//----- Average all the wheels -----
		lookPos = Vector3.zero;
		for (int i = 0; i < 4; i++) {
			lookPos = lookPos + references.mWheelGeom[i].position;
		}
		lookPos = lookPos * 0.25f;

		//----- Work out the normal from diagonals -----
		lookUp = references.mWheelGeom[0].position - references.mWheelGeom[1].position + references.mWheelGeom[2].position - references.mWheelGeom[3].position;
		lookUp = Vector3.Cross(lookUp, transform.forward);
		lookUp = lookUp.normalized;
	}

	public void GetFirstPersonCamPos(out Vector3 lookPos, out Vector3 lookUp) {
		GetCamPos(out lookPos, out lookUp);
	}

	/// <summary>
	/// Bombs not dropped by this car spin it out unless a ghost or shield is active, and are
	/// crumbled or destroyed unless ghosted. Any other pickup is handed to FindPickup by object
	/// name and always destroyed, even if the slot was full.
	/// </summary>
	void GetPickup(GameObject input)
	{
		if(input.name == "PlacedBomb" || input.name == "PacerBomb")	//will get non-class specific bombs as well
		{
			//Stop players from hitting their own dropped bombs
			if (!placedBombs.Contains(input)) {
				//Start spinning out when hit by someone's bomb
				if (ghostOn == false && shieldOn == false) {
					SetSkid();
				}

				if (ghostOn == false) {
					// Bombs without an mbCrumble component throw here, and the catch destroys them
					// instead.
					try {
						input.GetComponent<mbCrumble>().Crumble();
					}
					catch {
						Destroy(input);
					}

					if (IsPlayerControlled() && playerIdx == 0) {
						Main.mGlobal.audioRefs.PlayBombHit();
					}
				}
			}
		}
		else
		{
			//Pickup Sound -> No sync required
			if (IsPlayerControlled() && playerIdx == 0) {
				Main.mGlobal.audioRefs.PlayPickupSound();
			}

			FindPickup(input.name);
			Destroy(input);
		}
	}

	/// <summary>
	/// Only player cars run engine and slipstream audio; AI cars have both sources disabled.
	/// </summary>
	void InitSounds()
	{
		if (audio.mEngineSound != null)
		{
			if (IsPlayerControlled())
			{
				audio.mEngineSound.enabled = true;
				audio.mEngineSound.loop = true;
				audio.mEngineSound.Play();

				audio.mSlipStreamSound.enabled = true;
				audio.mSlipStreamSound.loop = true;
			}
			else
			{
				audio.mEngineSound.enabled = false;
				audio.mSlipStreamSound.enabled = false;
			}
		}
	}

	/// <summary>
	/// Goes through the ammo setter so the HUD counter updates. The first time a solo human picks
	/// up a weapon, the fire-controls hint is shown and a preference is saved so it does not appear
	/// again.
	/// </summary>
	void PickupAmmo(int amount) {
		ammo = amount;

		if (Main.IsHumanPlayer(playerIdx, false) && Main.gNumHumans < 2) {
			if (!PlayerPrefs.HasKey("ToldHowToFireWeapons") || PlayerPrefs.GetInt("ToldHowToFireWeapons") == 0) {
				Main.mGlobal.sceneReferences.weaponsControlContext.gameObject.SetActive(true);
				PlayerPrefs.SetInt("ToldHowToFireWeapons", 1);
			}
		}
	}

	/// <summary>
	/// Stores the ghost duration for later use and swaps the HUD from the shield icon to the ghost
	/// icon, since a car holds one defensive pickup at a time.
	/// </summary>
	void PickupGhost(float time) {
		if (references.iconRefs.frontIcons.shieldIcon != null) {
			references.iconRefs.frontIcons.shieldIcon.SetActive(false);
		}
		if (references.iconRefs.backIcons.shieldIcon != null) {
			references.iconRefs.backIcons.shieldIcon.SetActive(false);
		}

		ghostTime = time;

		if (references.iconRefs.frontIcons.ghostIcon != null) {
			references.iconRefs.frontIcons.ghostIcon.SetActive(true);
		}
		if (references.iconRefs.backIcons.ghostIcon != null) {
			references.iconRefs.backIcons.ghostIcon.SetActive(true);
		}
	}

	/// <summary>
	/// Same as PickupGhost, with the shield icon shown in place of the ghost icon.
	/// </summary>
	void PickupShield(float time) {
		if (references.iconRefs.frontIcons.ghostIcon != null) {
			references.iconRefs.frontIcons.ghostIcon.SetActive(false);
		}
		if (references.iconRefs.backIcons.ghostIcon != null) {
			references.iconRefs.backIcons.ghostIcon.SetActive(false);
		}

		shieldTime = time;

		if (references.iconRefs.frontIcons.shieldIcon != null) {
			references.iconRefs.frontIcons.shieldIcon.SetActive(true);
		}
		if (references.iconRefs.backIcons.shieldIcon != null) {
			references.iconRefs.backIcons.shieldIcon.SetActive(true);
		}
	}

	/// <summary>
	/// A boost above 1 plays the boost sound, below 1 plays the failed-start sound, and exactly 1
	/// plays nothing.
	/// </summary>
	public void PlayStartBoostAudio() {
		if (startBoostMult > 1) {
			Main.mGlobal.audioRefs.PlayStartBoost();
		}
		else if (startBoostMult < 1) {
			Main.mGlobal.audioRefs.PlayStartFail();
		}
	}


	/// <summary>
	/// Flies an airborne car back to the road. It picks a landing segment at least
	/// kRecoveryMinSafeLandingSegIdx past the oldest road segment, sometimes jumps to a far random
	/// segment that lies closer to where the car is heading, then refines to the nearest neighbour.
	/// Thrust goes toward a point above, beside or just past that segment. Any wheel contact ends
	/// recovery.
	/// </summary>
	void RegainTheTrack()
	{
		if (Main.underStartersOrders)
		{
			mWasInSpace = false;
			return;
		}

		if (mWheelsDown > 0)
		{
			mRecoveryRoadSegIdx = 0;
			return;
		}

		mbRoadGen ri = Main.mRoad;

		// Force the recovery seg to a fixed distance from the oldest we know about.
		if (mRecoveryRoadSegIdx < ri.mOldestSegIdx + kRecoveryMinSafeLandingSegIdx)
		{
			mRecoveryRoadSegIdx = ri.mOldestSegIdx + kRecoveryMinSafeLandingSegIdx;
		}

		if (Main.IsHumanPlayer(playerIdx, false))
		{
			ResetOverrideUI();
		}

		mbRoadSeg landSeg = ri.GetSeg(mRecoveryRoadSegIdx);


		// Find an appropriate road seg to land on
		if (landSeg == null) {
			landSeg = ri.GetSeg(ri.mOldestSegIdx + kRecoveryMinSafeLandingSegIdx);
			if (landSeg == null) {
				return;
			}
		}

		// A random segment between the safe minimum and the newest one. It is used only when it
		// lies more than 400 units of road further on and is nearer the point 200 units along the
		// car's velocity.
		mbRoadSeg trySeg = ri.GetSeg(ri.mOldestSegIdx + kRecoveryMinSafeLandingSegIdx + Ont.RangedRndInt(ri.mNewestSegIdx - ri.mOldestSegIdx - kRecoveryMinSafeLandingSegIdx));
		if (trySeg != null) {
			// If the seg exists, look ahead of the current velocity and see if it's more direct.
			if (trySeg.mSegIdx > landSeg.mSegIdx + (int)(400.0f / mbRoadGen.kRoadSegLen)) {
				Vector3 lookForward = transform.position + mRigidbody.velocity.normalized * 200.0f;
				if ((landSeg.mPos - lookForward).sqrMagnitude > (trySeg.mPos - lookForward).sqrMagnitude) {
					landSeg = trySeg;
				}
			}
		}

		// First candidate is the nearest road seg.
		trySeg = ri.GetSeg(landSeg.mSegIdx + 1);
		if (trySeg != null) {
			if ((landSeg.mPos - transform.position).sqrMagnitude > (trySeg.mPos - transform.position).sqrMagnitude) {
				landSeg = trySeg;
			}
		}
		trySeg = ri.GetSeg(landSeg.mSegIdx - 1);
		if (trySeg != null) {
			if ((landSeg.mPos - transform.position).sqrMagnitude > (trySeg.mPos - transform.position).sqrMagnitude) {
				landSeg = trySeg;
			}
		}
		
		//Is the seg directly below us
		bool below = false;
		
		Vector3 aimPos = landSeg.mPos;
		
		// A positive dot product with the segment's up means the car is underneath the road
		// surface. The aim then moves 0.9 road widths to the side the car is already on, so the
		// car goes round the edge instead of through the road.
		Vector3 delta = aimPos - transform.position;
		if (Vector3.Dot(delta, landSeg.mUp) > 0.0f) {
			below = true;
			if (Vector3.Dot(delta, landSeg.mLeft) < 0) {
				aimPos += landSeg.mLeft * ri.mRoadWidth * 0.9f;
			}
			else {
				aimPos += landSeg.mLeft * ri.mRoadWidth * -0.9f;
			}
		}
		
      
		// A car more than 0.3 road widths off the centre line aims 60 units plus camber above the
		// road, and a car nearer the centre aims only 5 above.
		if (Mathf.Abs(Vector3.Dot(delta, landSeg.mLeft)) > ri.mRoadWidth * 0.3f ) {
			aimPos += landSeg.mUp * (60.0f + landSeg.mCamber);
		} else {
			aimPos += landSeg.mUp * (5.0f + landSeg.mCamber);
		}
		
		float spd = kRecoveryJetSpeed;
		bool fireOverFront = false;
		
		// If the road's not here, move over the front of the car, heading for the new road's normal
		if (delta.magnitude < ri.mRoadWidth && !below) {
			if (mWasInSpace) {
				fireOverFront = true;
				trySeg = ri.GetSeg(landSeg.mSegIdx + (int)(ri.mRoadWidth / mbRoadGen.kRoadSegLen));
				if (trySeg == null) {
					aimPos += landSeg.mForward * ri.mRoadWidth;
				}
				else {
					aimPos = trySeg.mPos;
				}
				aimPos -= landSeg.mUp * 15;
				spd *= 0.5f;
			}
		}
		else {
			mWasInSpace = true;
		}
		
		// Move towards the desired position
		Vector3 moveDelta = aimPos - transform.position;
		moveDelta = moveDelta.normalized * spd;
		// Difference between the desired and current velocity. When it opposes the current motion
		// it is tripled so the car brakes out of a wrong heading faster.
		Vector3 accel = moveDelta - mRigidbody.velocity;
		
		Vector3 tgtDir = Vector3.Cross(transform.forward, moveDelta.normalized);
		Vector3 reOrient = -1.0f * mRigidbody.angularVelocity;
		mRigidbody.AddTorque(reOrient + tgtDir * 2.2f, ForceMode.Acceleration);
		if (Vector3.Dot(accel, mRigidbody.velocity) < 0.0f) {
			accel *= 3.0f;
		}
		
		float accelPow = 1.2f;
		if (fireOverFront) {
			accelPow = 2.1f;
		}
		
		// Thrust scales with how well the car faces its target: head-on gives 2 times, sideways 1
		// times, and facing away 0.
		accelPow *= (1.0f + Vector3.Dot(moveDelta.normalized, transform.forward));

		mRigidbody.AddForce(accel * accelPow, ForceMode.Acceleration);
		
		// The chosen segment is remembered, so the next step starts its search from it.
		mRecoveryRoadSegIdx = landSeg.mSegIdx;
		
		// Rotate to a vertical position if we're close
		if (fireOverFront) {
			// On the final approach, while the car's up and the road's up are more than about 45
			// degrees apart, a fixed roll torque turns it toward the road's up. The torque sign
			// comes from which way the car's right axis points along the road's left.
			float alignProd = Vector3.Dot(transform.up, landSeg.mUp);
			if (alignProd < 0.7f) {
				alignProd = kFinalApproachRollSpd;
				if (alignProd < 0.0f) {
				  alignProd *= 4.0f;
				}
				float rightProd = Vector3.Dot(transform.right, landSeg.mLeft);
				if (rightProd < 0.0f) {
				  alignProd *= -1.0f;
				}
		   
				mRigidbody.AddTorque(transform.forward * alignProd, ForceMode.Acceleration);
			}
		}
	}



	/// <summary>
	/// Replay version of the physics step: it rebuilds the derived state from the replayed motion
	/// instead of applying forces. Steering is inferred from the yaw rate so the wheels turn
	/// believably, and wheels and smoke are updated from the simulated wheels.
	/// </summary>
	void ReplayFixedUpdate()
	{
		mIsDead = false;
		mDestructCtr = 0.0f;
		mWheelsDown = 0;
 
		mSpeed = Vector3.Dot(transform.forward, mRigidbody.velocity);

		float spdForSteer = mSpeed;
		// Speeds between -1 and 1 are replaced by 1 so the division cannot blow up near a
		// standstill.
		if (spdForSteer > -1.0f && spdForSteer < 1.0f) {
			spdForSteer = 1.0f;
		}
		float tilt = Vector3.Dot(mRigidbody.angularVelocity, transform.up);
		// The steer angle is smoothed from yaw rate divided by speed. A yaw rate of 0.5 at speed
		// 50 adds 1 per step, with 90% of the previous angle kept.
		mSteer = mSteer * 0.9f + tilt * 100.0f / spdForSteer;
		mSteer = Mathf.Clamp(mSteer, -50.0f, 50.0f);

		// Differential
		float leftSteer = mSteer;
		float rightSteer = mSteer;

		// Differential: the wheel on one side steers at 70% of the angle, matching UpdateDriving.
		if (mSteer > 0.0f) {
			leftSteer *= 0.7f;
		}
		else {
			rightSteer *= 0.7f;
		}
		
		UpdateUndercarriageState();

		mWheel[0].SetSteerAngle(leftSteer);
		mWheel[1].SetSteerAngle(rightSteer);

		
		// Update wheels
		float deltaTime = Time.deltaTime;
		for (int i = 0; i < 4; i++) {
			mWheel[i].FixedUpdate(deltaTime);
			mWheel[i].PoseGfx(references.mWheelGeom[i], 1.0f - mUndercarriageState, ((i & 1) != 0));

			if (mWheel[i].mGrounded) {
				float playbackModifier = Mathf.Abs(mbReplayable.gPlaybackSpeed);

				mWheelsDown += 1;
				float curSkidAmount = mWheel[i].GetSkidAmount();

				// Replays only smoke above a slip of 1.4, where live driving uses 0.2.
				if (curSkidAmount > 1.4f && Ont.RndFloat() < kSmokeChance) {
					Vector3 smokePos = references.mWheelGeom[i].position;

					Vector3 smokeVel = mRigidbody.velocity * 0.9f + references.mWheelGeom[i].up * 3.6f;

					if (Main.MaxParticles > 0) {
						Main.mGlobal.sceneReferences.mSmoke.Emit(smokePos, smokeVel, 1.0f, 2.0f, new Color(0.7f, 0.7f, 0.7f, 0.5f));
					}
				}
			}
		}

		UpdateRoadPosition();

		// Off the road the car smokes at half the burning rate.
		if (!mHasGravity) {
			particles.mBurning.emissionRate = mSmokeRate * 0.5f;
		}
		else {
			particles.mBurning.emissionRate = 0;
		}
	}

	/// <summary>
	/// Puts the car at startPos facing world forward with no motion and clears the race, recovery,
	/// pickup and control state. It then rebuilds the upgrades and the minigun pool, starts the
	/// sounds, and freezes the rigidbody 0.5 s later until UnfreezeRig is called.
	/// </summary>
	public void Reset(Vector3 startPos) {
		mRigidbody = GetComponent<Rigidbody>();
		mRigidbody.centerOfMass = carTuning.mCenterOfMass;
		// Goes through the ammo setter, so a human player's weapon slot and HUD icons are cleared
		// too.
		ammo = 0;

		particles.mBurning.Clear();

		mRecoveryLimiter = 1;
		mRecoveryRoadSegIdx=0;
		mReflectionProbeGroundDist = 0;
		mUndercarriageState = 0.0f;
		mAiHandicap = 1.0f;

		particles.mBurning.emissionRate = 0;

		mRigidbody.position = startPos;
		mRigidbody.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);

		mRigidbody.velocity = Vector3.zero;
		mRigidbody.angularVelocity = Vector3.zero;
		mLastJumpTime = 0;

		mGravDir = Vector3.zero;
		mThrottle = 0;
		// Writes the backing field directly; SetupUpgrades below calls SetGhostVisual(false) to
		// restore the visuals.
		ghostOn_ = false;

		mTrackPosition = 0;
		mCurrentSeg = null;
		mCurrentSegInfluence = 0;

		// The first warning pip comes kNagRate seconds after the car leaves the road.
		mNagCtr = kNagRate;
		mSkidAmount = 0;
		
		mLastForcefieldTime = -1;
		mRollRecoveryOn = false;
		mRollRecoveryAmount = 0;
		mSteer = 0;
		mThrottle = 0;
		mPitch = 0;
		mSpeed = 0;
		mAiRoadTwist = 0;
		mDestructCtr = 0;
		mIsDead = false;
		// A new seed each reset gives the car a fresh AI wander and power wobble.
		mRndSeed = (uint) (UnityEngine.Random.value * 100000);

		// The slider is only touched when playerIdx is a valid index into slipstreamSliders and
		// that entry is set.
		if (playerIdx >= 0 && playerIdx < Main.mGlobal.sceneReferences.uiElements.slipstreamSliders.Length && Main.mGlobal.sceneReferences.uiElements.slipstreamSliders[playerIdx] != null) {
			Main.mGlobal.sceneReferences.uiElements.slipstreamSliders[playerIdx].maxValue = 1.0f;
			Main.mGlobal.sceneReferences.uiElements.slipstreamSliders[playerIdx].minValue = 0.0f;
		}

		SetupUpgrades();
		// Destroys the previous bullets and creates a new pool of 50 on every reset.
		SetupObjectPool();

		//New Colours
		tHSV hsvCol = Main.gPlayerInfo[playerIdx].GetColour();
		hsvCol.v = 0.3f;
		hsvCol.s = Mathf.Min(hsvCol.s, 0.5f);

		//Sounds
		InitSounds();

		//Start Engine
		Invoke("FreezeRig", 0.5f);
	}


	/// <summary>
	/// Hides this player's manual-override prompt. One human uses the single layout, two use the
	/// split layout, and any other count uses the four-player layout, where the child index is
	/// playerIdx.
	/// </summary>
	private void ResetOverrideUI() {
		if (Main.gNumHumans == 1) {
			Main.mGlobal.sceneReferences.uiElements.manualOverrideSingle.SetActive(false);
		}
		else if (Main.gNumHumans == 2) {
			Main.mGlobal.sceneReferences.uiElements.manualOverrideTwo.transform.GetChild(playerIdx).gameObject.SetActive(false);
		}
		else {
			Main.mGlobal.sceneReferences.uiElements.manualOverrideFour.transform.GetChild(playerIdx).gameObject.SetActive(false);
		}
	}

	void ResetShieldTimerIcon(Image img) {
		img.fillAmount = 0;
	}

	/// <summary>
	/// Gives an AI car a random start: values 0 to 29 of 0 to 99 boost it, 30% of starts, and 30 to
	/// 49 make it a failed start, 20%. The remaining 50% keep whatever multiplier the car already
	/// has.
	/// </summary>
	public void SetAIBoost() {
		int chanceOfBoost = Random.Range(0, 100);

		if (chanceOfBoost < 30) {
			startBoostMult = Main.mGlobal.variables.startBoostMultiplier;
		}
		else if (chanceOfBoost < 50) {
			startBoostMult = Main.mGlobal.variables.startFailMultiplier;
		}
	}

	/// <summary>
	/// Reads the first three decimal digits of inUpgrades, each minus one. For example, 213 gives
	/// engine 1, wheels 0 and chassis 2. Fewer than three digits makes the indexing throw.
	/// </summary>
	void SetAIUpgrades(int inUpgrades) {
		AIengine = int.Parse(inUpgrades.ToString()[0].ToString()) - 1;
		AIwheels = int.Parse(inUpgrades.ToString()[1].ToString()) - 1;
		AIchassis = int.Parse(inUpgrades.ToString()[2].ToString()) - 1;
	}

	void SetDebugText()
	{
		if (playerIdx == 0) {
			string txt = string.Empty;
			txt += "mSpeed " + mSpeed + "\n";

			txt += "mCarSpeed " + mCarSpeed + "\n\n\n";

			txt += "  mGravDir " + mGravDir + "\n\n";

			Main.mGlobal.sceneReferences.uiElements.debugText.text = txt;
		}
	}

	void SetGhostTimerIcon(Image img) {
		// Fraction of the ghost time left; 3 s remaining of a 6 s ghost fills the icon to 0.5.
		float percent = ((ghostTimer * 100) / lastUsedGhostTimer);
		img.fillAmount = percent / 100;
	}

	/// <summary>
	/// Switches the car between ghost and normal. Ghosting moves the listed renderers and the car
	/// onto the ghost layer, sets alpha 0 and switches the materials to premultiplied-alpha
	/// blending. Turning it off restores opaque settings and picks the grounded or airborne layer
	/// from the wheel count.
	/// </summary>
	void SetGhostVisual(bool on) {
		reflection.SetActive(!on);

		if (on) {
			//turn on ghost collisions - changing the layer makes the visual transition slow, but collisions updated instantly
			foreach (MeshRenderer rend in objectsToGhost) {
				rend.gameObject.layer = Main.gGhostLayer;
				// Reading Renderer.materials returns per-renderer instances, so other cars sharing
				// these materials are unaffected.
				Material[] mats = rend.materials;
				foreach (Material mat in mats) {
					Color matCol = mat.color;
					matCol.a = 0;
					mat.color = matCol;

					mat.SetFloat("_Mode", 3);
					mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
					mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
					mat.SetInt("_ZWrite", 1);
					mat.DisableKeyword("_NORMALMAP");
					mat.EnableKeyword("_ALPHAPREMULTIPLY_ON");
					mat.renderQueue = (int)UnityEngine.Rendering.RenderQueue.GeometryLast;
				}
			}
			gameObject.layer = Main.gGhostLayer;
		}
		else {
			//turn off ghost collisions - changing the layer makes the visual transition slow, but collisions updated instantly
			foreach (MeshRenderer rend in objectsToGhost) {
				if (rend != null) {
					rend.gameObject.layer = Main.gCarsGroundedLayer;
					Material[] mats = rend.materials;
					foreach (Material mat in mats) {
						Color matCol = mat.color;
						matCol.a = 1;
						mat.color = matCol;

						mat.SetFloat("_Mode", 0);
						mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
						mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
						mat.SetInt("_ZWrite", 1);
						mat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
						mat.EnableKeyword("_NORMALMAP");
						mat.renderQueue = 300;
					}
				}
				else {
					Debug.Log("Not ghosted, what is wrong");
				}
			}

			// Matches the layer FixedUpdate would choose, since FixedUpdate only changes layers
			// when groundedness changes.
			if (mWheelsDown >= kNumWheelsDownForGrounded) {
				gameObject.layer = Main.gCarsGroundedLayer;
			}
			else {
				gameObject.layer = Main.gCarsAirborneLayer;
			}
		}
	}


	public void SetLocallyControlled(bool input) {
		locallyControlled = input;
	}

	/// <summary>
	/// Replaces the list rather than appending, so repeated calls do not ghost the same renderer
	/// twice.
	/// </summary>
	public void SetGhostObjects(List<MeshRenderer> ghostObjects) {
		objectsToGhost.Clear();
		objectsToGhost.AddRange(ghostObjects);
	}

	public void SetRemotelyControlled(bool input) {
		remotelyControlled = input;
	}

	void SetShield(bool input) {
		shieldReady = input;
	}

	void SetShieldTimerIcon(Image img) {
		float percent = ((shieldtimer * 100) / lastUsedShieldtimer);
		img.fillAmount = percent / 100;
	}

	/// <summary>
	/// Starts a bomb spin-out. The spin cap is lifted so SkidOut's torque can take effect, speed
	/// drops to 40% of its current value, and a random delay of up to 0.1 s either way varies the
	/// skid length.
	/// </summary>
	public void SetSkid() {
		mRigidbody.maxAngularVelocity = Mathf.Infinity;
		skidTimer = 0;
		skidOn = true;
		mRigidbody.velocity /= 2.5f;
		skidDelay = Random.Range(-0.1f, 0.1f);
	}

	/// <summary>
	/// Destroys any earlier bullets, then creates a new inactive pool parent and 50 bullets
	/// scattered slightly inside it. Every bullet is also listed in Main.mGlobal.missilesInPlay.
	/// The bullets stay invisible until FireMinigun detaches them.
	/// </summary>
	void SetupObjectPool() {
		if (minigunBullets != null) {
			foreach (Transform bullet in minigunBullets) {
				Destroy(bullet.gameObject);
			}
			minigunBullets.Clear();
		}

		minigunPool = new GameObject().transform;
		minigunPool.SetParent(transform);
		minigunPool.localPosition = Vector3.zero;
		minigunPool.gameObject.SetActive(false);
		minigunPool.name = "Minigun Pool";

		int poolSize = 50;

		for (int i = 0; i < poolSize; i++) {
			GameObject bullet = Instantiate(Main.mGlobal.prefabs.pickups.minigunBullet, minigunPool.position + RandomVector3(-0.25f, 0.25f), transform.rotation, minigunPool);
			minigunBullets.Add(bullet.transform);
			Main.mGlobal.missilesInPlay.Add(bullet);

			// Keeps the prefab name instead of the clone suffix.
			bullet.name = Main.mGlobal.prefabs.pickups.minigunBullet.name;
		}

		// One flight timer per bullet, indexed like minigunBullets.
		minigunTimers = new float[poolSize];
	}

	/// <summary>
	/// Player cars apply their saved part upgrades; a null result from the save data leaves the car
	/// as it is and returns early. Every other path finds the DirtyReflection object and resets the
	/// ghost visuals, which needs that object.
	/// </summary>
	void SetupUpgrades() {
		if (IsPlayerControlled()) {
			string[] upgrades = SaveManager.gameSave.GetSelectedUpgrade(Main.ccLevel, Main.gPlayerInfo[playerIdx].selectedCar, playerIdx);

			mbCarUpgrade upgrader = GetComponent<mbCarUpgrade>();
			upgrader.SetID(Main.gPlayerInfo[playerIdx].selectedCar);

			//Only if we get meaningful returns from the selected upgrade (invalid choices return null)

			if (upgrades == null) {
				return;
			}

			// The save data gives eleven upgrade strings, passed in order to the upgrader.
			upgrader.SetUpgrades(upgrades[0], upgrades[1], upgrades[2], upgrades[3], upgrades[4], upgrades[5], upgrades[6], upgrades[7], upgrades[8], upgrades[9], upgrades[10]);
		}

		for (int i = 0; i < transform.GetChild(1).childCount; i++) {
			if (transform.GetChild(1).GetChild(i).name == "DirtyReflection") {
				reflection = transform.GetChild(1).GetChild(i).gameObject;
			}
		}
		SetGhostVisual(false);
	}

	public void SetupWheelGeom(Transform wheelParent) {
		for (int i = 0; i < wheelParent.childCount; i++) {
			// Wheel meshes are mapped by child order, so the parent's children must be in the same
			// order as the wheel colliders.
			references.mWheelGeom[i] = wheelParent.GetChild(i);
		}
	}

	/// <summary>
	/// Keeps a bomb-hit car spinning. Full skid is set, which FixedUpdate turns into wheel slide,
	/// and if the yaw rate is below kRecoverSpinSpd a torque pushes it back up in the direction it
	/// is already turning. A yaw rate of exactly zero counts as negative.
	/// </summary>
	void SkidOut()
	{
		mSkidAmount = 1.0f;
		mWheel[2].SetSlide(0.0f);
		mWheel[3].SetSlide(0.0f);

		float spn = Vector3.Dot(mRigidbody.angularVelocity, transform.up);
		float dir = spn > 0 ? 1 : -1;
		spn *= dir;

		if (spn < kRecoverSpinSpd) {
			spn = kRecoverSpinSpd * dir;
			mRigidbody.AddTorque(spn * transform.up * Main.mGlobal.variables.spinOutForce, ForceMode.Acceleration);
		}
	}


	void SkidParticles(bool TurnOn)
	{
		// Cars whose object name contains Space have no skid particles; for the others the two
		// particle objects are found once and cached.
		if (!transform.name.Contains("Space")) {
			if (LeftSkidParticle == null) {
				LeftSkidParticle = transform.GetChild(0).Find("Particle_Skiding_Left").gameObject;
			}
			if (RightSkidParticle == null) {
				RightSkidParticle = transform.GetChild(0).Find("Particle_Skiding_Right").gameObject;
			}

			if (TurnOn) {
				LeftSkidParticle.SetActive(true);
				RightSkidParticle.SetActive(true);
			}
			else {
				LeftSkidParticle.SetActive(false);
				RightSkidParticle.SetActive(false);
			}
		}
	}

	public void StartControlsCheck() {
		StartCoroutine("CheckForControlsWarning");
	}

	/// <summary>
	/// Waits timeToWaitForControlsMessage seconds once per car. If the player has still not touched
	/// any input, it shows a reminder chosen by controller name: keyboard names give the PC
	/// reminder, and both gamepad name checks give the same gamepad reminder.
	/// </summary>
	IEnumerator CheckForControlsWarning() {
		if (!checkingControls) {
			checkingControls = true;
			yield return new WaitForSeconds(Main.mGlobal.variables.timeToWaitForControlsMessage);
			if (!hasGone) {
				Debug.Log("Failed to go: " + Main.gPlayerInfo[playerIdx].controller.Name);
				string controllerName = Main.gPlayerInfo[playerIdx].controller.Name;

				if (controllerName.Contains("Keyboard")) {
					Main.mGlobal.uiMainMenu.controlsReminder.Trigger(mbControlsReminderUI.ControlType.PC);
				}
				else if (controllerName.Contains("PlayStation") || controllerName.Contains("Playstation") || controllerName.Contains("playstation") || controllerName.Contains("playStation")) {
					Main.mGlobal.uiMainMenu.controlsReminder.Trigger(mbControlsReminderUI.ControlType.Xbox);
				}
				else if (controllerName.Contains("XBox") || controllerName.Contains("Xbox") || controllerName.Contains("xbox") || controllerName.Contains("xBox")) {
					Main.mGlobal.uiMainMenu.controlsReminder.Trigger(mbControlsReminderUI.ControlType.Xbox);
				}
			}
		}
	}

	/// <summary>
	/// Zeroing the timer lets UpdatePickups switch the ghost off on its next frame.
	/// </summary>
	void StopGhost() {
		ghostTimer = 0;
	}

	void ToggleShield()
	{
		SetShield(!shieldReady);
	}

	void TuneFrontWheel(WheelCollider w)
	{
		w.suspensionDistance *= kTune_FrontSusDist;
	}

	void TuneRearWheel(WheelCollider w)
	{
		w.suspensionDistance *= kTune_RearSusDist;
	}

	public void UnfreezeRig()
	{
		mRigidbody.constraints = RigidbodyConstraints.None;
		Main.carsFrozen = false;
	}


	void UnHit() {
		beingHit = false;
	}

	/// <summary>
	/// Sets burning smoke from the off-road timer, the afterburner tint and particle lifetime from
	/// throttle, slipstream and start boost, and a player's boost slider from the engine boost
	/// level.
	/// </summary>
	void UpdateAfterburners()
	{
		// Fraction of the destruction delay used, clamped to 0 to 1, so smoke builds as the car
		// nears death.
		float ctr = mDestructCtr / Main.mGlobal.variables.carDestroyDelay;
		if (ctr > 1.0f) {
			ctr = 1.0f;
		}
		else if (ctr < 0.0f) {
			ctr = 0.0f;
		}

		particles.mBurning.emissionRate = ctr * mSmokeRate;

		float str = mThrottle;
		if (str > 1.0f) {
			str = 1.0f;
		}

		str *= mSlipStream;


		if (mThrottle <= 0) {
			if (particles.mAfterburner.activeSelf) {
				mAfterburnerMat.SetColor(mAfterburnerTintIdx, new Color(0, 0, 0, 0));
			}
		}
		else {
			// Perlin noise over game time adds up to about 0.3 of flicker per car.
			float pulse = Ont.Perlin(Main.gGameTime * 4 * 7.2f, mRndSeed * 0.1f, mRndSeed * 0.01f);
			str += pulse * 0.3f;

			// Red and alpha saturate at a strength of 0.5, green grows slowly, and blue appears
			// only above a strength of 1.
			Color burnerCol = new Color(Mathf.Clamp01(str * 2), Mathf.Clamp01(str * 0.3f), Mathf.Clamp01((str - 1) * 9), Mathf.Clamp01(str * 2));
			mAfterburnerMat.SetColor(mAfterburnerTintIdx, burnerCol);
		}

		if (mSlipStream <= 0) {
			str = 0.0f;
		}

		//Boost handler
		str += (startBoostMult - 1) * 2;

		//Slider for boost
		if (Main.IsHumanPlayer(playerIdx, false)) {
			if (Main.mGlobal.sceneReferences.uiElements.slipstreamSliders[playerIdx] != null) {
				// Shows the boost above 1, curved toward one and eased so the slider does not
				// jump.
				float realpow = Ont.CurveToOne(mEngine.GetBoostLevel() - 1, 0.2f);
				if (realpow < 0) {
					realpow = 0;
				}

				Slider boostSlider = Main.mGlobal.sceneReferences.uiElements.slipstreamSliders[playerIdx];
				realpow = Ont.EaseTo(boostSlider.value, realpow, 10.0f, Time.deltaTime);
				boostSlider.value = realpow;
			}
		}

		foreach (ParticleSystem aftPt in particles.mAfterburnerPtcl) {
			if (str <= 0) {
				aftPt.emissionRate = 0.0f;
			}
			else {
				aftPt.emissionRate = 1000;

				if (Main.MaxParticles == 0) {
					aftPt.emissionRate = 0;
				}

				aftPt.startLifetime = str * 0.1f;
			}
		}
	}

	/// <summary>
	/// Raises the camera when the road ahead climbs. It measures how far the point
	/// kViewCheatLookAheadDist ahead lies above the road plane at the current position and eases
	/// the offset toward that, curved toward a maximum.
	/// </summary>
	private void UpdateCamCheat()
	{
		// Update the cam frame before we're allowed to change orientation. Otherwise
		// we cheat by a frame and everything queasies.

		Vector3 vCheatLast = mViewCheat;
		// If any check below returns early, this decay toward zero is the only change. On success
		// it is replaced by an ease from the previous value.
		mViewCheat = Ont.EaseVec3(mViewCheat, Vector3.zero, 1.0f, Time.deltaTime);


		
		//---- See if we're near the road currently ----
		if (mCurrentSeg == null) {
			return;
		}

		if (mCurrentSeg.mSegIdx != mCurrentSegIdx) {
			// AI was forcibly moved last frame.  Force them to look up
			// their spot in the new place.
			mCurrentSeg = null;
			return;
		}
		
		//----- Now look ahead and see if we can peek around the corner -----
		mbRoadGen rg = mCurrentSeg.mRoad;

		Quaternion lookOrient;
		Vector3 lookPos;
		bool valid = rg.GetTrackOrientAtPos(mTrackPosition, out lookPos, out lookOrient);
		if (!valid) {
			return;
		}

		Quaternion predLookOrient;
		Vector3 predLookPos;
		valid = rg.GetTrackOrientAtPos(
				  mTrackPosition + kViewCheatLookAheadDist / mbRoadGen.kRoadLength,
				  out predLookPos, 
				  out predLookOrient);
		if (!valid) {
			return;
		}

		tPlane camPlane = new tPlane(lookOrient * Vector3.up, lookPos);

		Vector3 cheatPos = Vector3.zero;
		cheatPos.x = 0.0f;

		float peekAction = camPlane.Dist(predLookPos);
		cheatPos.y = Ont.CurveToOne(peekAction * 3.0f, 60.0f);
		cheatPos.z = 0.0f;

		mViewCheat = Ont.EaseVec3(vCheatLast, cheatPos, 3.0f, Time.deltaTime);
	}


	/// <summary>
	/// Updates the skid timer, sets the front wheel steer angles from mSteer scaled by speed and
	/// throttle, poses the wheel meshes, emits tyre smoke, and runs the off-road destruction
	/// countdown.
	/// </summary>
	void UpdateDriving()
	{
		//Skidding
		if (skidOn) {
			SkidOut();
			// The skid lasts lengthOfBombSkid plus its random delay; the normal spin cap returns
			// when it ends.
			if (skidTimer < Main.mGlobal.variables.lengthOfBombSkid + skidDelay)  {
				skidTimer += Time.deltaTime;
			}
			else {
				mRigidbody.maxAngularVelocity = kMaxAngularVelocity;
				skidOn = false;
			}
		}

		//Calculate steering sensitivity
		float steerSens = 0.1f + 160.0f / mSpeed; 


		if (mThrottle > 0.8f) {
			steerSens *= 0.67f;
		}
		else {
			steerSens *= 1.07f;
		}
		// Below speed 1, including reversing and standing still, where the division gives huge or
		// infinite values, sensitivity is fixed at 16.5.
		if (mSpeed < 1 || steerSens > 16.5f) {
			steerSens = 16.5f;
		}

		//Calculate steer speed
		float steer = Mathf.Abs(mSteer) * mSteer * 1.5f;
		steer *= gSteerSensitivity * steerSens;

		//Clamp steering speed
		steer = Mathf.Clamp(steer, -70.0f, 70.0f);

		// Clamp passes NaN through, so it is zeroed here before reaching the wheels.
		if (float.IsNaN(steer)) {
			steer = 0; 
		}
		else if (float.IsInfinity(steer)) {
			steer = 0; 
		}
	
		// Differential
		float leftSteer = steer;
		float rightSteer = steer;

		// The wheel on one side steers at 70% of the angle, depending on the direction of the
		// turn.
		if (steer > 0.0f) {
			leftSteer *= 0.7f;
		}
		else {
			rightSteer *= 0.7f;
		}

		mWheel[0].SetSteerAngle(leftSteer);
		mWheel[1].SetSteerAngle(rightSteer);


		UpdateUndercarriageState();
		

		mTyreSlip = 0;
		for (int i = 0; i < 4; i++)
		{
			Transform geom = references.mWheelGeom[i];
			mWheel[i].PoseGfx(geom, 1.0f-mUndercarriageState,  ((i & 1) != 0));
			float tyreSlip = mWheel[i].GetSkidAmount();
			// mTyreSlip keeps the largest slip of the four wheels.
			mTyreSlip = Mathf.Max(tyreSlip, mTyreSlip);


			//Tyre Smoke
			if (tyreSlip > 0.2f && Ont.RndFloat() < kSmokeChance && references.mWheelGeom[i] != null) {
				Vector3 smokePos = references.mWheelGeom[i].position;
				Vector3 smokeVel = mRigidbody.velocity * 0.9f + references.mWheelGeom[i].up * 3.6f;

				if (Main.MaxParticles > 0) {
					Main.mGlobal.sceneReferences.mSmoke.Emit(smokePos, smokeVel, 1.0f, 2.0f, new Color(0.7f, 0.7f, 0.7f, 0.5f));
				}
			}
		}

		//Death!
		if (mDestructCtr < Main.mGlobal.variables.carDestroyDelay) {
			// The countdown only runs off the road. Warning pips sound every kNagRate seconds
			// while scoring, and when the counter passes carDestroyDelay the car dies. Back on the
			// road it counts down again. Once it has passed the delay this block stops running, so
			// the counter stays put.
			if (!mHasGravity) {
				mDestructCtr += Time.deltaTime;

				mNagCtr -= Time.deltaTime;
				if (!mIsDead && mNagCtr < 0 && Main.IsScoring() && Main.mGlobal.audioRefs.mSpotFX.isActiveAndEnabled) {
					Main.mGlobal.audioRefs.mSpotFX.PlayOneShot(Main.mGlobal.audioRefs.mWarningPip);
					mNagCtr += kNagRate;
				}

				if (mDestructCtr > Main.mGlobal.variables.carDestroyDelay && !mIsDead) {
					Die();

					//Achievement: FALL OFF A TRACK
					if (IsPlayerControlled()) {
						Main.GetSteamAchievement("ACH_FALL_OFF_TRACK");
					}
				}
			}
			else if (mDestructCtr > 0) {
				mDestructCtr -= Time.deltaTime;
			}
		}
	}



	/// <summary>
	/// Flies each detached bullet forward at 100 plus the car's speed for 1.5 s, then returns it to
	/// the pool at a small random offset with its timer reset, ready for reuse.
	/// </summary>
	void UpdateMinigun() {
		for (int i = 0; i < minigunBullets.Count; i++) {
			if (minigunBullets[i].parent == null) {
				if (minigunTimers[i] < 1.5f) {
					minigunTimers[i] += Time.deltaTime;
					minigunBullets[i].position += minigunBullets[i].forward * Time.deltaTime * (100 + mSpeed);
				}
				else {
					minigunBullets[i].SetParent(minigunPool);
					minigunBullets[i].localPosition = Vector3.zero + RandomVector3(-0.25f, 0.25f);
					minigunBullets[i].localEulerAngles = Vector3.zero;
					minigunTimers[i] = 0;
				}
			}
		}
	}


	/// <summary>
	/// Counts down the ghost, then grows, holds, times and shrinks the shield, updating the HUD
	/// fill for human players.
	/// </summary>
	void UpdatePickups()
	{
		if (ghostOn) {
			if (ghostTimer > 0) {
				ghostTimer -= Time.deltaTime;
			}
			else {
				// Setting the property restores the normal materials and layer.
				ghostOn = false;
			}

			if (Main.IsHumanPlayer(playerIdx, false)) {
				SetGhostTimerIcon(ThisGhostIcon());
			}
		}

		if (shieldReady) {
			// The shield grows along z at shieldSpeed per second, with x and y kept at 0.73 and
			// 0.55 of z.
			if (shieldScale.z < (shieldSize + 1.0f)) {
				shieldScale.z += Time.deltaTime * shieldSpeed;
				shieldScale.x = shieldScale.z * 0.73f;
				shieldScale.y = shieldScale.z * 0.55f;
				shield.localScale = shieldScale;
			}
			else {
				if (shieldOn == false) {
					shieldOn = true;
					// Fully grown: the shield becomes active for ramming and missile protection,
					// and the scale snaps to fixed proportions.
					shieldScale = new Vector3(8, 6, shieldSize + 1);
					shield.localScale = shieldScale;
				}
			}

			// -1 means no countdown; when the time runs out the shield starts shrinking.
			if (shieldtimer != -1) {
				if (Main.IsHumanPlayer(playerIdx, false)) {
					SetShieldTimerIcon(ThisShieldIcon());
				}
				if (shieldtimer > 0) {
					shieldtimer -= Time.deltaTime;
				}
				else {
					shieldReady = false;
				}
			}
		}
		else {
			// The shrink can overshoot below zero for one frame before the scale snaps back to
			// zero.
			if (shield.transform.localScale.z > 0) {
				shieldScale.z -= Time.deltaTime * shieldSpeed;
				shieldScale.x = shieldScale.z * 0.73f;
				shieldScale.y = shieldScale.z * 0.55f;
				shield.localScale = shieldScale;
			}
			else {
				if (shieldOn == true) {
					shieldOn = false;
					shieldScale = Vector3.zero;
					shield.localScale = shieldScale;

					// Marks no countdown running and empties the HUD fill.
					shieldtimer = -1;
					ResetShieldTimerIcon(ThisShieldIcon());
				}
			}
		}
	}


	/// <summary>
	/// Eases toward 1 when gravity is found, fast, and toward 0 off the road, slowly.
	/// </summary>
	public void UpdateUndercarriageState()
	{
		if (mHasGravity)
		{
			mUndercarriageState = Ont.EaseTo(mUndercarriageState, 1.0f, 10.0f, Time.deltaTime);
		}
		else
		{
			mUndercarriageState = Ont.EaseTo(mUndercarriageState, 0.0f, 2.5f, Time.deltaTime);
		}
	}


	/// <summary>
	/// Finds the road segment containing the car, from the last known segment or a search within
	/// 1000 units. It then sets mTrackPosition, mRoadSubSegPos and a smoothed mLanePosition, and
	/// blends the up vectors of two segments into mGravDir. A car more than half a road width from
	/// the segment centre loses its segment and its gravity.
	/// </summary>
	public void UpdateRoadPosition() 
	{
		//----- Move the car back onto the track -----
		mHasGravity = false;

		if (mCurrentSeg != null && mCurrentSegIdx != mCurrentSeg.mSegIdx) {
			// AI was forcibly moved last frame.  Force them to look up
			// their spot in the new place.
			mCurrentSeg = null;
		}

		mbRoadSeg prevSeg = mCurrentSeg;

		if (mCurrentSeg == null || mCurrentSeg.mRoad == null) {
			// Without a known segment the road is searched within 1000 units; if none is found the
			// car has no gravity this step.
			mCurrentSeg = Main.mRoad.SearchForNearbyRoadSeg(transform.position, 1000.0f);
			if (mCurrentSeg == null) {
				mGravDir = Vector3.zero;
				return;
			}
		}

		//----- Search for current segment -----
		mbRoadGen rg = mCurrentSeg.mRoad;

		mbRoadSeg segAhead = null;
		mbRoadSeg newSeg = mCurrentSeg;
		newSeg = rg.IterateToContainingSeg(newSeg, transform.position);
		// If iteration fails, the previous segment is kept.
		if (newSeg == null) {
			newSeg = mCurrentSeg;
		}
		// segAhead is the segment after newSeg. The two sub-segment positions are used to
		// interpolate how far through newSeg the car is.
		segAhead = rg.GetSeg(newSeg.mSegIdx + 1);
		float pos = newSeg.SubSegPosition(transform.position);

		float f = 0;

		if (segAhead != null) {
			float posAhead = segAhead.SubSegPosition(transform.position);
			// f is the fraction where the car lies between the two segment planes. For example,
			// pos 2 and posAhead -6 give f = 2/8 = 0.25. If segAhead is null, f stays 0.
			f = pos / (pos - posAhead);
		}


		mRoadSubSegPos = Mathf.Clamp01(f);

		if (rg != null) {
			// Converts segment index and fraction into the track position used for race order,
			// slipstreaming and rubber banding.
			mTrackPosition = rg.TrackPosition(newSeg.mSegIdx, mRoadSubSegPos);
			mCurrentSeg = newSeg;
			mCurrentSegIdx = newSeg.mSegIdx;

			lanePlane = new tPlane(mCurrentSeg.mLeft, mCurrentSeg.mPos);
			float newLane = lanePlane.Dist(transform.position);

			// Moves 5% per step toward the raw lateral distance from the segment centre.
			mLanePosition = mLanePosition * 0.95f + newLane * 0.05f;
		}

		// Past the midpoint the blend pair moves one segment forward and keeps f as the weight,
		// when there is a segment after it. At or before the midpoint f is raised by 0.5. For
		// example, f 0.2 becomes 0.7, giving gravity 30% newSeg's up and 70% the next segment's.
		if (f > 0.5f && segAhead != null) {
			mbRoadSeg nextSeg = rg.GetSeg(segAhead.mSegIdx + 1);
			if (nextSeg != null) {
				newSeg = segAhead;
				segAhead = nextSeg;
			}
			else {
				f = 1.0f;
			}
		}
		else {
			f += 0.5f;
		}


		if (segAhead == null) {
			mGravDir = newSeg.mUp;
		}
		else {
			mGravDir = newSeg.mUp * (1.0f - f) + segAhead.mUp * f;          // Same as lerp
		}
		// Gravity points into the road, opposite to the blended up.
		mGravDir = mGravDir.normalized * -1.0f;
		mHasGravity = true;

		//----- See how far we drifted off the track -----
		Vector3 driftAway = transform.position - mCurrentSeg.mPos;
		float offTrackDist = driftAway.magnitude;
		// Distance is measured from the segment centre, so either side of the road, or high above
		// it, counts as off track.
		if (offTrackDist > rg.mRoadWidth * 0.5f) {
			mCurrentSeg = null;
			mGravDir = Vector3.zero;
			mHasGravity = false;
		}
	}



	/// <summary>
	/// Anti-roll bars: on each axle the more compressed wheel gets the full axle stiffness and the
	/// other gets 2 times its compression share times the stiffness. Each call moves 90% of the way
	/// from the current spring to that target. Compressions of 0.3 and 0.1 give shares 0.75 and
	/// 0.25, so the right wheel targets half stiffness.
	/// </summary>
	void UpdateRollBarsDamped()
	{
		for (int i = 0; i < 4; i++) {
			wheelCompression[i] = mWheel[i].GetSuspensionCompression();
		}

		//------------ Front Axle. Left Wheel=Compression[0], Right Wheel = Compression[1] --------
		float dampening = 0.9f;
		float undampening = 1.0f - dampening;
		//------------ Left Wheel ---------
		float leftnewSpring = mWheel[0].GetSuspensionSpring() * undampening;

		//------------ Right Wheel ---------
		float rightnewSpring = mWheel[1].GetSuspensionSpring() * undampening;

		// Equal compressions, including both zero, where the division would be 0/0, give both
		// wheels full stiffness.
		if (wheelCompression[0] != wheelCompression[1])		//Just so we dont get thing /0
		{
			float FrontLeft = wheelCompression[0] / (wheelCompression[0] + wheelCompression[1]);
			if (FrontLeft > 0.5f) {
				leftnewSpring += dampening * mFrontAxleStiffness;
				rightnewSpring += dampening * (mFrontAxleStiffness * (2 * (1.0f - FrontLeft)));
			}
			else {
				leftnewSpring += dampening * (mFrontAxleStiffness * (2 * FrontLeft));
				rightnewSpring += dampening * mFrontAxleStiffness;
			}
		}
		else {
			leftnewSpring += dampening * mFrontAxleStiffness;
			rightnewSpring += dampening * mFrontAxleStiffness;
		}

		mWheel[0].SetSuspensionSpring(leftnewSpring);
		mWheel[1].SetSuspensionSpring(rightnewSpring);


		//------------ Rear Axle - Left Wheel =Compression[2], Right Wheel = Compression[3] --------
		leftnewSpring = mWheel[2].GetSuspensionSpring() * undampening;
		rightnewSpring = mWheel[3].GetSuspensionSpring() * undampening;

		if (wheelCompression[2] != wheelCompression[3])		//Just so we dont get thing /0
		{
			float RearLeft = wheelCompression[2] / (wheelCompression[2] + wheelCompression[3]);
			if (RearLeft > 0.5f) {
				leftnewSpring += dampening * mRearAxleStiffness;
				rightnewSpring += dampening * (mRearAxleStiffness * (2 * (1.0f - RearLeft)));
			}
			else {
				leftnewSpring += dampening * (mRearAxleStiffness * (2 * RearLeft));
				rightnewSpring += dampening * mRearAxleStiffness;
			}
		}
		else {
			leftnewSpring += dampening * mRearAxleStiffness;
			rightnewSpring += dampening * mRearAxleStiffness;
		}

		mWheel[2].SetSuspensionSpring(leftnewSpring);
		mWheel[3].SetSuspensionSpring(rightnewSpring);
	}


	//--- Static update to apply effects where cars slipstream onto one another

	public static void UpdateSlipStreams()
	{
		// Every racer's slipstream decays toward zero first. Each pair of cars is then tested once
		// through SlipstreamStr, and the car behind, the acceptor, gains slipstream while the car
		// ahead gains a little. The strongest donor per acceptor is remembered for the particle
		// trail drawn in the second loop.
		int numRacers = Main.gPlayerInfo.Length;
		for (int i = 0; i < numRacers; i++) {
			mbRacer racerA = Main.gPlayerInfo[i].raceCar;
			if (racerA == null) {
				continue;
			}

			racerA.mSlipStream = Ont.EaseTo(racerA.mSlipStream, 0.0f, racerA.mSlipstreamDecayRate, Time.deltaTime);
			
			// Starting at i + 1 visits each unordered pair once.
			for (int k = i + 1; k < numRacers; k++ ) {
				mbRacer racerB = Main.gPlayerInfo[k].raceCar;
				if (racerB == null) {
					continue;
				}

				float slipStr = SlipstreamStr(racerA, racerB);

				if (slipStr == 0.0f) {
					continue;
				}
				
				mbRacer donor, acceptor;
				// A positive result means racerB leads and racerA follows in its wake.
				if (slipStr > 0.0f) {
					// racerB has the influence on racerA
					donor = racerB;
					acceptor = racerA;
				} 
				else {
					// racerA has the influence on racerB
					donor = racerA;
					acceptor = racerB;
					slipStr *= -1.0f;
				}

				slipStr *= acceptor.mSlipstreamStrength;
				
				// The leading car also gains a little slipstream, scaled by 0.2. Both
				// cars use the receiver's growth rate as the blend factor of an exponential moving
				// average.
				donor.mSlipStream = donor.mSlipStream * (1 - acceptor.mSlipstreamGrowthRate) + acceptor.mSlipstreamGrowthRate * slipStr * 0.2f;

				// The acceptor's target is 4.5 times the strength. With a growth rate of 0.004 and
				// a scaled strength of 0.5, each pair update moves the acceptor 0.4% of the way
				// toward 2.25.
				slipStr *= 0.9f * 5.0f;
				acceptor.mSlipStream = acceptor.mSlipStream * (1 - acceptor.mSlipstreamGrowthRate) + acceptor.mSlipstreamGrowthRate * slipStr;
				
				// Keeps the strongest donor seen this frame.
				if (slipStr > acceptor.mPrimaryStreameePow) {
					acceptor.mPrimaryStreamee = donor;
					acceptor.mPrimaryStreameePow = slipStr;
				}
			}
		}

		// Create particles for visuals
		for (int i = 0; i < numRacers; i++) {
			mbRacer acceptor = Main.gPlayerInfo[i].raceCar;
			if (acceptor == null) {
				continue;
			}

			//New Particle System
			foreach (ParticleSystem slipPt in acceptor.particles.slipStreamParticles) {
				// Emission is normalised by the car's own strength, so cars with weak slipstream
				// still show a trail when they reach a comparable level.
				slipPt.emissionRate = acceptor.mSlipStream * (100000 / acceptor.mSlipstreamStrength);
			}

			if (acceptor.mPrimaryStreamee != null) {

				float streamee = acceptor.mPrimaryStreameePow;
				
				// The counter drains faster with a stronger pull; each time it runs out one
				// particle is emitted and kSlipstreamPulseRate is added.
				acceptor.mSlipstreamEmitCtr -= Time.deltaTime * streamee;
			
				if (acceptor.mSlipstreamEmitCtr <= 0.0f) {
					acceptor.mSlipstreamEmitCtr += kSlipstreamPulseRate;

					float life = acceptor.mPrimaryStreamee.mTrackPosition - acceptor.mTrackPosition;
					// Particle life grows with the track gap to the donor, curved toward one, from
					// 0.06 s up to under about 2.9 s.
					life = 0.06f + 2.8f * Ont.CurveToOne(life, 0.1f);
					
					Vector3 emitPos = acceptor.mPrimaryStreamee.transform.position + acceptor.mPrimaryStreamee.transform.up * 1.5f;

					ptclColour = new Color(0.1f * streamee, 0.2f * streamee, 0.4f * streamee, streamee);
					if (Main.MaxParticles > 0) {
						Main.mGlobal.sceneReferences.mSlipstream.Emit(emitPos, Vector3.zero, 10.0f, life, ptclColour);
					}
				}
			}

			// Cleared so next frame's pairing starts fresh.
			acceptor.mPrimaryStreamee = null;
			acceptor.mPrimaryStreameePow = 0.0f;
		}
	}


	/// <summary>
	/// Sets the engine pitch from revs times boost and fades the slipstream loop in and out, for
	/// cars whose engine sound is enabled. A dead car's sounds are switched off.
	/// </summary>
	void UpdateSounds()
	{
		if (audio.mEngineSound == null)
		{
			return;
		}
		
		if (!audio.mEngineSound.enabled)
		{
			return;
		}

		
		if (mIsDead)
		{
			audio.mEngineSound.enabled = false;
			audio.mSlipStreamSound.enabled = false;
			return;
		}
		
		float p = mEngine.GetSmoothRevs() * mEngine.GetBoostLevel();
		p *= 0.001f;
		// Engine pitch has a floor, so idle revs still give 0.4 + 2.5 × CurveToOne(0.1, 1).
		if (p < 0.1f) {
			p = 0.1f;
		}

		//New Sound
		audio.mEngineSound.pitch = 0.4f + 2.5f * Ont.CurveToOne(p, 1.0f);

		float v = audio.mSlipStreamSound.volume;
		// The volume decays by 10% per frame and gains 0.03 times mSlipStream above 0.1, so it
		// settles at 0.3 times mSlipStream. Full slipstream therefore settles at
		// kSlipStreamMaxVol.
		v *= 0.9f;
		if (mSlipStream > 0.1f) {
			v += mSlipStream * kSlipStreamMaxVol * 0.1f;
		}


		// The loop starts above 0.01 and stops below it, so it is not left playing silently.
		if (audio.mSlipStreamSound.isPlaying == false) {
			if (v > 0.01f) {
				audio.mSlipStreamSound.Play();
			}
			audio.mSlipStreamSound.volume = v;
		}
		else {
			if (v < 0.01f) {
				audio.mSlipStreamSound.Stop();
			}
			else {
				audio.mSlipStreamSound.volume = v;
			}
		}

		audio.mSlipStreamSound.pitch = 0.5f + mSlipStream * 0.9f;
	}

	/// <summary>
	/// Starts the stored ghost time, cancels any shield request, frees the defensive slot and hides
	/// the ghost icons. Setting ghostOn switches the visuals and the layer.
	/// </summary>
	void UseGhost() {
		//Ghost sound -> Only play for player controlled car
		if (IsPlayerControlled() && playerIdx == 0) {
			Main.mGlobal.audioRefs.PlayGhostSound();
		}

		SetShield(false);
		ghostTimer = ghostTime;
		lastUsedGhostTimer = ghostTime;
		ghostOn = true;
		defensivePickup = DefensivePickups.None;
		if (references.iconRefs.frontIcons.ghostIcon != null) {
			references.iconRefs.frontIcons.ghostIcon.SetActive(false);
		}
		if (references.iconRefs.backIcons.ghostIcon != null) {
			references.iconRefs.backIcons.ghostIcon.SetActive(false);
		}
	}

	/// <summary>
	/// Cancels any ghost, requests the shield, starts its countdown from the stored time, frees the
	/// defensive slot and hides the shield icons. UpdatePickups then grows the shield.
	/// </summary>
	void UseShield() {
		//Shield sound -> Only play for player controlled car
		if (IsPlayerControlled() && playerIdx == 0) {
			Main.mGlobal.audioRefs.PlayShieldSound();
		}

		StopGhost();
		SetShield(true);
		shieldtimer = shieldTime;
		lastUsedShieldtimer = shieldTime;
		defensivePickup = DefensivePickups.None;
		if (references.iconRefs.frontIcons.shieldIcon != null) {
			references.iconRefs.frontIcons.shieldIcon.SetActive(false);
		}
		if (references.iconRefs.backIcons.shieldIcon != null) {
			references.iconRefs.backIcons.shieldIcon.SetActive(false);
		}
	}

	/// <summary>
	/// Picks this player's shield fill image by HUD layout. One human uses the single layout, two
	/// use the split layout, and three or more use the four-player layout. A playerIdx outside 0 to
	/// 3 there logs an error and returns null.
	/// </summary>
	private Image ThisShieldIcon() {
		if (Main.gNumHumans == 1) {
			return Main.mGlobal.sceneReferences.uiElements.p1ShieldSingle;
		}
		//Two
		if (Main.gNumHumans == 2) {
			if (playerIdx == 0) {
				return Main.mGlobal.sceneReferences.uiElements.p1ShieldTwo;
			}
			else {
				return Main.mGlobal.sceneReferences.uiElements.p2ShieldTwo;
			}
		}
		//Four
		else {
			switch (playerIdx) {
				case 0: return Main.mGlobal.sceneReferences.uiElements.p1ShieldFour;
				case 1: return Main.mGlobal.sceneReferences.uiElements.p2ShieldFour;
				case 2: return Main.mGlobal.sceneReferences.uiElements.p3ShieldFour;
				case 3: return Main.mGlobal.sceneReferences.uiElements.p4ShieldFour;
				default: Debug.LogError("Can't Find Shield Icon For P" + (playerIdx + 1)); break;
			}
		}

		return null;
	}

	private Image ThisGhostIcon() {
		if (Main.gNumHumans == 1) {
			return Main.mGlobal.sceneReferences.uiElements.p1GhostSingle;
		}
		//Two
		if (Main.gNumHumans == 2) {
			if (playerIdx == 0) {
				return Main.mGlobal.sceneReferences.uiElements.p1GhostTwo;
			}
			else {
				return Main.mGlobal.sceneReferences.uiElements.p2GhostTwo;
			}
		}
		//Four
		else {
			switch (playerIdx) {
				case 0: return Main.mGlobal.sceneReferences.uiElements.p1GhostFour;
				case 1: return Main.mGlobal.sceneReferences.uiElements.p2GhostFour;
				case 2: return Main.mGlobal.sceneReferences.uiElements.p3GhostFour;
				case 3: return Main.mGlobal.sceneReferences.uiElements.p4GhostFour;
				default: Debug.LogError("Can't Find Ghost Icon For P" + (playerIdx + 1)); break;
			}
		}

		return null;
	}

	/// <summary>
	/// Same layout choice as the shield icon, but each property below also picks the image for the
	/// current weapon type and gives null for no weapon.
	/// </summary>
	private Image ThisMissileIcon() {
		if (Main.gNumHumans == 1) {
			return p1AmmoCounterSingle;
		}
		//Two
		if (Main.gNumHumans == 2) {
			if (playerIdx == 0) {
				return p1AmmoCounterTwo;
			}
			else {
				return p2AmmoCounterTwo;
			}
		}
		//Four
		else {
			switch (playerIdx) {
				case 0: return p1AmmoCounterFour;
				case 1: return p2AmmoCounterFour;
				case 2: return p3AmmoCounterFour;
				case 3: return p4AmmoCounterFour;
				default: Debug.LogError("Can't Find Missile Icon For P" + (playerIdx + 1)); break;
			}
		}

		return null;
	}

	private Image p1AmmoCounterSingle {
		get {
			switch (offensivePickup) {
				case OffensivePickups.Missile: return Main.mGlobal.sceneReferences.uiElements.p1MissileSingle;
				case OffensivePickups.Minigun: return Main.mGlobal.sceneReferences.uiElements.p1MinigunSingle;
				case OffensivePickups.Bomb: return Main.mGlobal.sceneReferences.uiElements.p1BombSingle;
				default: return null;
			}
		}
	}

	private Image p1AmmoCounterTwo {
		get {
			switch (offensivePickup) {
				case OffensivePickups.Missile: return Main.mGlobal.sceneReferences.uiElements.p1MissileTwo;
				case OffensivePickups.Minigun: return Main.mGlobal.sceneReferences.uiElements.p1MinigunTwo;
				case OffensivePickups.Bomb: return Main.mGlobal.sceneReferences.uiElements.p1BombTwo;
				default: return null;
			}
		}
	}

	private Image p1AmmoCounterFour {
		get {
			switch (offensivePickup) {
				case OffensivePickups.Missile: return Main.mGlobal.sceneReferences.uiElements.p1MissileFour;
				case OffensivePickups.Minigun: return Main.mGlobal.sceneReferences.uiElements.p1MinigunFour;
				case OffensivePickups.Bomb: return Main.mGlobal.sceneReferences.uiElements.p1BombFour;
				default: return null;
			}
		}
	}

	private Image p2AmmoCounterTwo {
		get {
			switch (offensivePickup) {
				case OffensivePickups.Missile: return Main.mGlobal.sceneReferences.uiElements.p2MissileTwo;
				case OffensivePickups.Minigun: return Main.mGlobal.sceneReferences.uiElements.p2MinigunTwo;
				case OffensivePickups.Bomb: return Main.mGlobal.sceneReferences.uiElements.p2BombTwo;
				default: return null;
			}
		}
	}

	private Image p2AmmoCounterFour {
		get {
			switch (offensivePickup) {
				case OffensivePickups.Missile: return Main.mGlobal.sceneReferences.uiElements.p2MissileFour;
				case OffensivePickups.Minigun: return Main.mGlobal.sceneReferences.uiElements.p2MinigunFour;
				case OffensivePickups.Bomb: return Main.mGlobal.sceneReferences.uiElements.p2BombFour;
				default: return null;
			}
		}
	}

	private Image p3AmmoCounterFour {
		get {
			switch (offensivePickup) {
				case OffensivePickups.Missile: return Main.mGlobal.sceneReferences.uiElements.p3MissileFour;
				case OffensivePickups.Minigun: return Main.mGlobal.sceneReferences.uiElements.p3MinigunFour;
				case OffensivePickups.Bomb: return Main.mGlobal.sceneReferences.uiElements.p3BombFour;
				default: return null;
			}
		}
	}

	private Image p4AmmoCounterFour {
		get {
			switch (offensivePickup) {
				case OffensivePickups.Missile: return Main.mGlobal.sceneReferences.uiElements.p4MissileFour;
				case OffensivePickups.Minigun: return Main.mGlobal.sceneReferences.uiElements.p4MinigunFour;
				case OffensivePickups.Bomb: return Main.mGlobal.sceneReferences.uiElements.p4BombFour;
				default: return null;
			}
		}
	}

	//----------- Callback Functions ---------

	void OnCollisionStay(Collision col) {
		// Sparks fly from the first contact point: 20 for road contact, which also ends track
		// recovery, and 1 for anything else.
		if (col.contacts.Length < 1) {
			return;
		}

		int layer = col.collider.gameObject.layer;
		int numSparks = 1;

		if (layer == Main.gRoadsLayer) {
			mRecoveryRoadSegIdx = 0;
			numSparks = 20;
		}

		for (int i = 0; i < numSparks; i++) {
			Vector3 point = col.contacts[0].point;

			Vector3 sparkVel;

			// Spark velocity mixes relative and own velocity, adds noise, and is pushed 13 units
			// away from the road, since mGravDir points into it.
			sparkVel = col.relativeVelocity * 0.65f + mRigidbody.velocity * 0.95f;
			Ont.Vec3AddNoise(sparkVel, out sparkVel, 20.0f, Ont.Rnd());
			sparkVel += mGravDir * -13f;

			if (Main.mGlobal != null && Main.MaxParticles > 0) {
				Main.mGlobal.sceneReferences.mSparks.Emit(point, sparkVel, 0.6f, 0.4f, Color.white);
			}
		}

		if (IsPlayerControlled()) {
			float camShakeIntensity = UnityEngine.Random.value;

			// Player cameras shake by a random amount up to 0.5 on every contact step.
			mObservInfo.ShakeCamera(camShakeIntensity * 0.5f);
		}
	}


	void OnCollisionEnter(Collision col)
	{
		int layer = col.gameObject.layer;
		// A car with an active shield blows up any car it hits; BlowUp on a car that also has a
		// shield only shortens that shield.
		if (layer == Main.gCarsGroundedLayer || layer == Main.gCarsAirborneLayer) 
		{
			if (shieldOn)  
			{
				mbRacer shootee = col.gameObject.GetComponent<mbRacer>();
				if (shootee != null)
					shootee.BlowUp();
			}
		}
	}


	void OnTriggerEnter(Collider other)
	{
		if (mIsDead) {
			return;
		}
		
		// Walls only thud here; the push away from them happens in OnTriggerStay.
		if (other.gameObject.layer == Main.gWallsLayer) {
			audio.mThudSound.enabled = true;
			audio.mThudSound.Play();
		}

		if (other.gameObject.layer == Main.gPickupLayer) {
			GetPickup(other.gameObject);
		}

		if (other.gameObject.layer == Main.gMinigunLayer) {
			// Only bullets from other cars slow this car, cutting its velocity by the
			// minigunDamage fraction toward zero, for example 0.1 removes 10%. The bullet object
			// is destroyed.
			if (!minigunBullets.Contains(other.transform)) {
				mRigidbody.velocity = Vector3.Lerp(mRigidbody.velocity, Vector3.zero, Main.mGlobal.variables.minigunDamage);
				Destroy(other.gameObject);
			}
		}
	}


	/// <summary>
	/// Wall forcefield: pushes the car back toward the road centre along the segment's left axis,
	/// with force mass × 100 × the speed into the wall, at least 1.4. Sparks appear on the wall and
	/// slipstream drops by 20%. It is skipped off road, within a second of a BlowUp, and after the
	/// first wall trigger in a step.
	/// </summary>
	void OnTriggerStay(Collider other)
	{
		if (mIsDead) {
			return;
		}

		if (other.gameObject.layer != Main.gWallsLayer) 
            return;
		// Several wall triggers can report in the same step; only the first one pushes.
		if (mLastForcefieldTime == Time.time) {
			return;
		}

		if (mCurrentSeg == null) {
			return;
		}

		if (mLastJumpTime > Main.gGameTime - 1.0f) {
			return;
		}

		Vector3 tgtDir;
		Vector3 tgtUp;
		Vector3 toCar = transform.position - mCurrentSeg.mPos;
		// The push points back across the centre line, whichever side the car is on.
		if (Vector3.Dot(toCar, mCurrentSeg.mLeft) < 0.0f) {
			tgtDir = mCurrentSeg.mLeft;
			tgtUp = mCurrentSeg.mUp * -1.0f;
		}
		else {
			tgtDir = mCurrentSeg.mLeft * -1.0f;
			tgtUp = mCurrentSeg.mUp;
		}

		bool hit = false;
		float projVelDir = -1.0f * Vector3.Dot(mRigidbody.velocity, tgtDir);
		if (projVelDir < 1.4f) {
			projVelDir = 1.4f;
		}
		// Heading into the wall at 5 gives 500 times the mass; a glancing or receding car still
		// gets the 1.4 minimum.
		projVelDir *= kForcefieldStrength * mRigidbody.mass;


		Vector3 pushPt = mWheel[0].mTransform.position + mWheel[1].mTransform.position;
		// With kForcefieldTurnAmount at zero the wheel term vanishes and the push point is the
		// centre of mass, so the push adds no spin.
		pushPt = pushPt * kForcefieldTurnAmount + mRigidbody.worldCenterOfMass * 1.0f;
		mRigidbody.AddForceAtPosition(tgtDir * projVelDir, pushPt);
		hit = true;

		// Visual flair
		tPlane plane = new tPlane(other.transform.right, other.transform.position);
		Vector3 sparkPos = transform.position + transform.forward * 3.0f;
		// Sparks sit halfway between a point 3 ahead of the car and its projection onto the wall
		// plane.
		sparkPos = 0.5f * (sparkPos + plane.Flatten(sparkPos));

		ParticleSystem.EmitParams _emitParams = new ParticleSystem.EmitParams();
		_emitParams.position = sparkPos;

		// Orient the particles against the wall, with a random up direction along its surface.
		Vector3 sparkUp = ((0.5f - Ont.RndFloat()) * other.transform.up)
				+ ((0.5f - Ont.RndFloat()) * other.transform.forward);

		_emitParams.rotation3D = Quaternion.LookRotation(other.transform.right, sparkUp).eulerAngles;

		if (Main.MaxParticles > 0) {
			Main.mGlobal.sceneReferences.mForcefield.Emit(_emitParams, 2);
		}

		if (hit) {
			mSlipStream *= 0.8f;
		}

		mLastForcefieldTime = Time.time;
	}


	/// <summary>
	/// Physics step. Replays and network followers branch off first. Otherwise it updates wheel
	/// slide, the road position, downforce, engine power with wobble, rubber band and boost,
	/// gravity, the wheels and groundedness layer, track recovery or BuzzPanda, roll recovery,
	/// network sync and chassis particles, in that order.
	/// </summary>
	void FixedUpdate()
	{
		if (mbReplayable.IsReplay()) {
			ReplayFixedUpdate();
			return;
		}

		if (mIsDead) {
			mThrottle = 0;
		}

		//Cars we don't drive follow their synced transform
		if (!isServer && (!locallyControlled || !Main.readyToControl)) {
			// Non-server cars not driven here just ease toward the pose the server published.
			transform.position = Vector3.Lerp(transform.position, net.syncPos, Time.deltaTime * lerpRate);
			transform.rotation = Quaternion.Lerp(transform.rotation, net.syncRotation, Time.deltaTime * lerpRate);
			return;
		}

		mSpeed = Vector3.Dot(transform.forward, mRigidbody.velocity);
		mTurnSpeed = Vector3.Dot(transform.up, mRigidbody.angularVelocity);

		mSkidAmount -= Time.deltaTime * 2.0f;
		mSkidAmount = Mathf.Max(mSkidAmount, 0.0f);

		float drift = 0.0f;
		// Front and rear slide both equal mSkidAmount, since drift is zero.
		float frontSlide = Mathf.Clamp01(mSkidAmount + drift * 0.3f);
		float rearSlide = Mathf.Clamp01(mSkidAmount + drift);
		mWheel[0].SetSlide(frontSlide);
		mWheel[1].SetSlide(frontSlide);
		mWheel[2].SetSlide(rearSlide);
		mWheel[3].SetSlide(rearSlide);

		// Must run before downforce and gravity, which use mHasGravity and mGravDir from it.
		UpdateRoadPosition();

		//Downforce
		float fwdSpeed = Mathf.Abs(Vector3.Dot(mRigidbody.velocity, transform.forward));
		if (mHasGravity && !mIsDead) {
			// Downforce grows linearly with forward speed and is only applied on the road.
			mRigidbody.AddRelativeForce(Vector3.up * (-fwdSpeed * mDownforce), ForceMode.Force);
		}

		//Slight per-car variation in power over time
		float powerWobble = 0.8f + 0.1f * Mathf.Sin(Ont.RndFloat(mRndSeed ^ 2387u) * 6.28f + Main.gGameTime * 0.12f * (1.0f + 0.2f * Ont.RndFloat(mRndSeed ^ 23u)));

		//Rubber banding towards the leader
		rubberBand = Main.gLeaderPos;
		// Handicapped cars aim short of the leader by (1 - handicap) times the leader's position
		// beyond 0.6.
		float leaderAhead = Main.gLeaderPos - 0.6f;
		if (leaderAhead > 0.0f && mAiHandicap < 1.0f) {
			rubberBand -= (1.0f - mAiHandicap) * leaderAhead;
		}
		// The track gap is multiplied by 9 and capped at 1. For example, leader 0.5, car 0.4,
		// strength 0.5 and handicap 1 give 0.9 and a power factor of 1.45. Cars level with or
		// ahead of the target get 1.
		rubberBand = (rubberBand - mTrackPosition) * 9.0f;
		if (rubberBand > 0.0f) {
			if (rubberBand > 1.0f) {
				rubberBand = 1.0f;
			}
			rubberBand = 1.0f + rubberBand * mRubberBandStrength * mAiHandicap;
		}
		else {
			rubberBand = 1.0f;
		}

		// Slipstream and start boost multiply, so 0.2 slipstream with a 1.5 start gives 1.8.
		float boostLevel = (1.0f + mSlipStream) * startBoostMult;

		mEngine.SetPowerRating(mCarSpeed * powerWobble * rubberBand);
		mEngine.SetBoostLevel(boostLevel);
		mEngine.FixedUpdate(mThrottle);
		mGearbox.FixedUpdate();

		//Gravity
		if (!mIsDead) {
			// Off the road mGravDir is zero, so no gravity is applied here then.
			mRigidbody.AddForce(mGravDir * mRigidbody.mass * mGravity, ForceMode.Force);
		}

		bool wasGrounded = mIsGrounded;
		float deltaTime = Time.deltaTime;
		mWheelsDown = 0;
		for (int i = 0; i < 4; i++) {
			mWheel[i].FixedUpdate(deltaTime);
			if (mWheel[i].mGrounded) {
				mWheelsDown++;
			}
		}
		mIsGrounded = TestGroundedness();

		// Layers change only on grounded/airborne transitions, and a ghosted car keeps the ghost
		// layer.
		if (gameObject.layer != Main.gGhostLayer) {
			if (!wasGrounded && mIsGrounded) {
				gameObject.layer = Main.gCarsGroundedLayer;
			}
			else if (wasGrounded && !mIsGrounded) {
				gameObject.layer = Main.gCarsAirborneLayer;
			}
		}

		//Recovery
		if (!mIsDead) {
			// Losing the road starts recovery at the current segment, or at oldest + 1, which
			// RegainTheTrack raises to the safe minimum. Recovery runs from the next step.
			if (mRecoveryRoadSegIdx == 0) {
				if (flying) {
					flying = true;
					ResetOverrideUI();
				}

				if (!mHasGravity) {
					mWasInSpace = false;
					if (mCurrentSeg != null) {
						mRecoveryRoadSegIdx = mCurrentSeg.mSegIdx;
					}
					else {
						mRecoveryRoadSegIdx = Main.mRoad.mOldestSegIdx + 1;
					}
				}
			}
			else {
				RegainTheTrack();
			}
		}
		else if (!Main.mPacer.IsAlive()) {
			BuzzPanda();
		}

		//Roll recovery when stuck on our side or roof
		if (!mIsDead && !beingHit && mHasGravity && mWheelsDown < kNumWheelsDownForGrounded && mRigidbody.velocity.sqrMagnitude < 10.0f) {
			mRollRecoveryAmount += Time.deltaTime;
			if (mRollRecoveryAmount > 1.0f) {
				mRollRecoveryAmount = 1.0f;
				mRollRecoveryOn = true;
			}
		}
		else if (!mRollRecoveryOn) {
			mRollRecoveryAmount -= Time.deltaTime * 0.2f;
		}

		// The centre of mass drops 10 units times the amount, and also shifts 3 sideways when the
		// car is more upside down than about 104 degrees, so gravity rolls it back over. Three or
		// more wheels down, death or leaving the road drain the amount at 4 per second, and at
		// zero the tuned centre of mass returns.
		if (mRollRecoveryOn) {
			if (mWheelsDown > 2 || mIsDead || !mHasGravity) {
				mRollRecoveryAmount -= Time.deltaTime * 4.0f;
			}

			if (mRollRecoveryAmount <= 0.0f) {
				mRollRecoveryOn = false;
				mRigidbody.centerOfMass = carTuning.mCenterOfMass;
			}
			else if (mCurrentSeg != null && Vector3.Dot(mCurrentSeg.mUp, transform.up) < -0.25f) {
				mRigidbody.centerOfMass = carTuning.mCenterOfMass + mRollRecoveryAmount * new Vector3(3.0f, -10.0f, 0.0f);
			}
			else {
				mRigidbody.centerOfMass = carTuning.mCenterOfMass + mRollRecoveryAmount * new Vector3(0.0f, -10.0f, 0.0f);
			}
		}
		mRollRecoveryAmount = Mathf.Clamp01(mRollRecoveryAmount);

		//Net sync
		if (isServer && (!remotelyControlled || !Main.readyToControl)) {
			net.syncPos = transform.position;
			net.syncRotation = transform.rotation;
		}

		//Chassis particles follow our speed
		foreach (ParticleSystem ps in particles.chassisParticles) {
			// The target rate is 50 times speed. The rate only changes when the target exceeds 500
			// or the current rate is above it: rising at 1000 per second, falling at the same
			// rate, and cut to zero below 300.
			targetEmission = mSpeed * 50.0f;
			if (targetEmission > 500.0f || ps.emissionRate > targetEmission) {
				if (ps.emissionRate < targetEmission) {
					ps.emissionRate += Time.deltaTime * 1000.0f;
				}
				else if (ps.emissionRate > targetEmission) {
					if (ps.emissionRate < 300.0f) {
						ps.emissionRate = 0;
					}
					else {
						ps.emissionRate -= Time.deltaTime * 1000.0f;
					}
				}
			}
		}
	}
	

	public void SetKeyboardControlled(bool input, Main.InputRefs controllerRef) {
		keyboardControlled = input;
	}


	//----------- Debug Functions ---------

	void OnDrawGizmos() {
		// We'll draw a line along the gravity vector to make sure it works when tilted

		Gizmos.color = Color.green;
		// Green shows the road's up, opposite gravity, and red the car's up, so a tilt between
		// them is visible.
		Gizmos.DrawLine(transform.position, transform.position + mGravDir * -20.0f);

		Gizmos.color = Color.red;
		Gizmos.DrawLine(transform.position, transform.position + transform.up * 20.0f);




		// Draw circles showing the wheel states
		if (mWheel != null) {
			for (int i = 0; i < 4; i++) {
				//----- draw a wheel circle to represent where the wheel is -----
				Gizmos.color = Color.green;
				GizmoDrawCircle(mWheel[i].mTransform.position, mWheel[i].mTransform.right, mWheel[i].GetRadius());

				//----- draw another circle where the wheel is pushed down to -----
				Gizmos.color = Color.red;
				// The red circle shows the wheel pushed down by its suspension travel along the
				// car's down axis.
				Vector3 susPos = mWheel[i].mTransform.position - transform.up * mWheel[i].GetSuspensionTravel();
				GizmoDrawCircle(susPos, mWheel[i].mTransform.right, mWheel[i].GetRadius());

				//------ draw a line showing the scale of suspension compression -----
				Gizmos.DrawLine(mWheel[i].mTransform.position, susPos);
			}
		}
	}


	/// <summary>
	/// Draws a 32-segment circle around normal. The fixed vector gives a perpendicular for any
	/// normal not parallel to it, and the second axis is perpendicular to both. The small X shows
	/// the circle's orientation.
	/// </summary>
	private static void GizmoDrawCircle(Vector3 pos, Vector3 normal, float radius) {
		float tau = (Mathf.PI * 2f);

		float segments = 32;
		float angStep = tau / segments;

		// work out a perpendicular vector to the normalized normal,
		// and scale it to make the circle by driving it with sines and cosines

		Vector3 circleStartVector = Vector3.Cross(normal, new Vector3(3f, 7f, 11f)).normalized;
		circleStartVector = circleStartVector * radius;

		Vector3 circleStopVector = Vector3.Cross(circleStartVector, normal);
		Vector3 a = pos + circleStartVector;

		// The 0.001 margin makes sure the last segment closes the circle despite float rounding.
		for (float angle = angStep; angle < (tau + 0.001f); angle += angStep) {
			Vector3 b = pos + (circleStartVector * Mathf.Cos(angle)) + (circleStopVector * Mathf.Sin(angle));
			Gizmos.DrawLine(a, b);
			a = b;
		}

		// to show the resulting orientation of the circle also draw a couple of perpendicular lines that make an X
		Gizmos.DrawLine(pos + (circleStartVector * 0.2f), pos - (circleStartVector * 0.2f));
		Gizmos.DrawLine(pos + (circleStopVector * 0.2f), pos - (circleStopVector * 0.2f));
	}


	public int NumGearsForCar()
	{
		return Main.mGlobal.variables.cc.NumGears(Main.mGlobal.variables.currentCC);
	}


	/// <summary>
	/// Nudges the tuned centre of mass along z until the front share, the centre of mass's distance
	/// to the front axle divided by the wheelbase, lies between 0.5 and 0.6, with at most 11 steps.
	/// It then gives each wheel its sprung mass. The front wheels take the rear_weight share
	/// because, by the lever rule, load on an axle grows as the centre of mass nears it.
	/// </summary>
	private void SetSuspensionWeightDistribution() {
		float front = mWheel[0].GetForcePoint().z;
		float wheelBase = front - mWheel[2].GetForcePoint().z;

		front -= carTuning.mCenterOfMass.z;

		// Axles at z 1.5 and -1.5 with the centre of mass at -0.5 give 2/3 = 0.667; one forward
		// step to -0.2 gives 0.567 and stops.
		float frontShare = front / wheelBase;
		float firstShare = frontShare;
		int steps = 0;
		while (frontShare < 0.5f || frontShare > 0.6f)
		{
			if (frontShare > 0.6f) {
				// This writes into the serialized tuning, so roll recovery later offsets from the
				// adjusted centre.
				carTuning.mCenterOfMass.z += 0.3f;
			}
			else {
				carTuning.mCenterOfMass.z -= 0.4f;
			}

			front = mWheel[0].GetForcePoint().z - carTuning.mCenterOfMass.z;
			frontShare = front / wheelBase;
			steps++;

			if (steps > 10) {
				break;
			}
		}
		if (firstShare != frontShare) {
			mRigidbody.centerOfMass = carTuning.mCenterOfMass;
		}

		frontShare = Mathf.Clamp01(frontShare);

		float front_weight = frontShare;
		float rear_weight = 1.0f - front_weight;

		// Each wheel carries half its axle's share of the scaled mass; a 0.5 share gives each
		// wheel a quarter.
		mWheel[0].SetSprungMass(mStandardMass * 0.5f * rear_weight);
		mWheel[1].SetSprungMass(mStandardMass * 0.5f * rear_weight);
		mWheel[2].SetSprungMass(mStandardMass * 0.5f * front_weight);
		mWheel[3].SetSprungMass(mStandardMass * 0.5f * front_weight);
	}

	/// <summary>
	/// Signed slipstream strength between two cars: positive when racerB leads racerA, negative
	/// when racerA leads. It is zero when they are further apart than gSlipstreamDistance along the
	/// track or the trailing car sits outside gSlipstreamWidth. Strength falls off with lateral
	/// offset, gap, low leading speed and heading mismatch.
	/// </summary>
	static float SlipstreamStr(mbRacer racerA, mbRacer racerB) {
		// This Could be done better with higher order polys but w/e
		float delta = racerB.mTrackPosition - racerA.mTrackPosition;
	 
		float donatorism = 1.0f;
		mbRacer donor, sucker;

		if (delta > 0.0f) {
			donor = racerA;
			sucker = racerB;
		}
		else {
		   // donator is the other person
		   donor = racerB;
		   sucker = racerA;
		   delta *= -1.0f;
		   donatorism = -1.0f;
		}

		// Track gap converted to road units; half of it ahead of the trailing car is the point
		// checked against the leading car's line.
		delta *= mbRoadGen.kRoadLength;
		float behindMe = delta * 0.5f;

		delta /= gSlipstreamDistance;
		if (delta > 1.0f) {
			return 0.0f;
		}

		Vector3 tgtPosition = donor.transform.position + donor.transform.forward * behindMe;
		streameeAlign = new tPlane(sucker.transform.right, sucker.transform.position);
		// Sideways distance of that point from the leading car's centre line.
		float hdelta = streameeAlign.Dist(tgtPosition);
		hdelta = Mathf.Abs(hdelta);
		if (hdelta > gSlipstreamWidth * 0.5f) {
			return 0.0f;
		}

		// Cosine falloff: 1 on the centre line and 0 at half the width, since 1.5707964 is half of
		// pi.
		hdelta = Mathf.Cos(hdelta * 1.5707964f / (gSlipstreamWidth * 0.5f));
		float strength = hdelta;

		float streameSpd = sucker.mSpeed;
		// A leading car below speed 100 gives proportionally less, so 50 halves it.
		if (streameSpd < 100) {
			strength *= streameSpd * 0.01f;
		}

		// The cross product magnitude is 1 when both cars face the same way and 0 when the
		// trailing car is side-on. The gap term 1 - d², where d is the gap as a fraction of the
		// maximum distance, gives 0.75 at half range; the smaller of the two scales the strength.
		Vector3 leftIsErrorAmt = Vector3.Cross(sucker.transform.right, donor.transform.forward);
		float leftErrorMag = leftIsErrorAmt.magnitude;
		float alignedState = 1.0f - delta * delta;
		strength *= Mathf.Min(alignedState, leftErrorMag);

		return donatorism * strength;
	}


	/// <summary>
	/// Judges the accelerator press by game time during the countdown: before 2 s it gives the
	/// failed-start multiplier, between 2 and 3 s the boost, and later a neutral 1.
	/// </summary>
	private float ApplyStartBoost() {
		float boost = 1f;

		if (Main.gGameTime < 2) {
			boost = Main.mGlobal.variables.startFailMultiplier;
		}
		else if (Main.gGameTime < 3) {
			boost = Main.mGlobal.variables.startBoostMultiplier;
		}

		checkedForBoost = true;

		return boost;
	}

	public float GetSpeed()
	{
		return mSpeed;
	}

	//So that mbProjectile can get the current seg it was fired from
	public mbRoadSeg GetRoadSeg()
	{
      // Off the road there is no usable segment, so callers get null.
      if(!mHasGravity)
        return null;
      return mCurrentSeg;
    }

	/// <summary>
	/// 1 on the road, since mGravDir is normalised there, and 0 off it.
	/// </summary>
	public float GetGravInfluence()
	{
		return mGravDir.magnitude;
	}

	public bool IsAlive()
	{
		// Deactivated cars count as not alive even when not dead.
		if (!gameObject.activeInHierarchy) {
			return false;
		}
		return !mIsDead;
	}

	/// <summary>
	/// Having an input device is what marks a car as player controlled throughout this class.
	/// </summary>
	public bool IsPlayerControlled()
	{
		return inputDevice != null;
	}

	public bool IsDead()
	{
		return mIsDead;
	}

	public bool GetSkidState()
	{
		return skidOn;
	}

	public bool CheckHit() {
		return beingHit;
	}

	private bool TestGroundedness()
	{
		// See if we're grounded enough: If we're only on a couple of wheels, consider us airborne for
		// a lot of drag, gravity and control purposes. But we're going to do the standard modelling
		// anyway for calculational simplicity later. This means we have a couple of frames before
		// we go into controlled skid or are destructed for being off track.
		if (mWheelsDown >= kNumWheelsDownForGrounded) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same layout choice as ResetOverrideUI, reporting whether this player's override prompt is
	/// showing.
	/// </summary>
	private bool OverrideActive() {
		if (Main.gNumHumans == 1) {
			return Main.mGlobal.sceneReferences.uiElements.manualOverrideSingle.activeSelf;
		}
		//Two
		if (Main.gNumHumans == 2) {
			return Main.mGlobal.sceneReferences.uiElements.manualOverrideTwo.transform.GetChild(playerIdx).gameObject.activeSelf;
		}
		//Four
		else {
			return Main.mGlobal.sceneReferences.uiElements.manualOverrideFour.transform.GetChild(playerIdx).gameObject.activeSelf;
		}
	}

	/// <summary>
	/// Expresses a world point in the frame of origin and orient. A point 5 units along the
	/// orient's right axis from origin comes back as (5, 0, 0).
	/// </summary>
	private static Vector3 RelPos(Vector3 pos, Vector3 origin, Quaternion orient) {
		pos -= origin;
		pos = Quaternion.Inverse(orient) * pos;
		return pos;
	}

	/// <summary>
	/// Random y and z offsets within the range and zero x, used to scatter pooled bullets.
	/// </summary>
	private Vector3 RandomVector3(float minRange, float maxRange) {
		float randZ = UnityEngine.Random.Range(minRange, maxRange);
		float randY = UnityEngine.Random.Range(minRange, maxRange);
		float randX = 0;

		return new Vector3(randX, randY, randZ);
	}


	//----------- Public Data Accessors -----------

	public Vector3 GetGravDir()          { return mGravDir; }
	public Vector3 GetViewCheat()        { return mViewCheat; }
	public string GetCarName() { return gameObject.name; }




	//---- Need to get rid of this!

	//This class holds the part upgrade meshes and need to be enabled before the start of the game
	[System.Serializable]
	public class UpgradeRefs {
		/// <summary>
		/// Upgrade meshes per part slot; Reset walks the engine and wheel arrays without changing
		/// anything.
		/// </summary>
		public EngineUpgrade[] engines;
		public GameObject[] wheels;
		public ChassisRef chassis;

		public void Reset() {
			foreach (EngineUpgrade go in engines) {
			}
			foreach (GameObject go in wheels) {
			}
		}
	}

	[System.Serializable]
	public class EngineUpgrade {
		public GameObject go;
		public MeshRenderer[] mr;
		public int[] matsToColour;

	}

	[System.Serializable]
	public class ChassisRef {
		public MeshRenderer[] mr;
		public int[] matsToColour;
	}



	//----------- Inspector Classes ---------

	[System.Serializable]
	class CarTuning {
		/// <summary>
		/// Inspector tuning multipliers, 1 meaning unchanged. ApplyRaceClass reads speed,
		/// acceleration, braking, downforce, slipstream and suspension stiffness. mCenterOfMass is
		/// the base for the rigidbody's centre of mass and may be moved by
		/// SetSuspensionWeightDistribution.
		/// </summary>
		[Header("Centre of Mass")]
		public Vector3 mCenterOfMass;

		[Header("Grip")]
		public float mTuneDownforce = 1.0f;

		[Header("Speed")]
		public float mTuneCarSpeed = 1.0f;

		[Header("Acceleration")]
		public float mTuneCarAccel = 1.0f;

		[Header("Breaking")]
		public float mTuneBreaking = 1.0f;

		[Header("Ramming Power")]
		public float mTuneBody = 1.0f;

		[Header("Slipstream Strength")]
		public float mTuneSlipstreamStrength = 1.0f;

		[Header("Suspension Stiffness")]
		public float mTuneSuspensionStiffness = 1.0f;
	}

	[System.Serializable]
	class References {
		public Font nameTextFont;

		/// <summary>
		/// Wheel meshes and colliders in the same order: 0 and 1 front, 2 and 3 rear. Init nulls
		/// the collider entries after converting them.
		/// </summary>
		public Transform[] mWheelGeom;
		public WheelCollider[] mWheelCol;

		public IconRefs iconRefs;
	}



	[System.Serializable]
	class Particles {
		/// <summary>
		/// Chassis particles follow speed in FixedUpdate, and slipstream particles follow
		/// mSlipStream in UpdateSlipStreams.
		/// </summary>
		public ParticleSystem[] chassisParticles;
		public ParticleSystem[] slipStreamParticles;

		public GameObject mAfterburner;
		public GameObject startBoostParticles;

		public ParticleSystem mBurning;

		public ParticleSystem[] mAfterburnerPtcl;
	}

	[System.Serializable]
	public class Audio {
		public AudioSource mEngineSound;
		public AudioSource mSlipStreamSound;
		public AudioSource mThudSound;
		public AudioSource mCrashSound;
		public AudioSource mJumpSound;
		public AudioSource mBoostSound;
		public AudioSource mSlowStartSound;
		public AudioSource mCarExplosion;
	}

	[System.Serializable]
	class Net {
		/// <summary>
		/// Written by the server in FixedUpdate and followed by non-server copies.
		/// </summary>
		public Vector3 syncPos;
		public Quaternion syncRotation;
	}

	[System.Serializable]
	public class Cam {
		public float FP_CameraHeight;
		public float FP_CameraForward;
	}


	[System.Serializable]
	public class IconRefs {
		/// <summary>
		/// The front icon set shows in first-person view and the back set otherwise, as switched by
		/// DriveInput.
		/// </summary>
		public GameObject frontIconsParent;
		public ChildIcons frontIcons;

		public GameObject backIconsParent;
		public ChildIcons backIcons;
	}

	[System.Serializable]
	public class ChildIcons {
		public GameObject shieldIcon;
		public GameObject ghostIcon;
		public GameObject missileIcon;
		public GameObject minigunIcon;
		public GameObject bombIcon;
	}
}
