using UnityEngine;
using System;
using System.Collections.Generic;
using InControl;
using Steamworks;

/// <summary>
/// The game core. mbGlobal.Awake hands it the scene (Init), NetPlayer and NetSync drive its loop, and
/// it runs every race: the attract race behind the menus and the races the players pick. Players are
/// kept in gPlayerInfo, humans first; gNumPlayers of them race, the rest are idle.
/// </summary>
public static class Main
{
	public enum eGameState
	{
		MENU,		// attract race behind the menus
		Overview,	// every human is done; the AI drives all cars until the race is wrapped up
		Play,		// a race the players drive
		Results,	// results and replay
	}

	public enum eScreens
	{
		AttractScreen,
		MainMenuScreen,
		CarSelectScreen,
		GarageScreen,
		RaceGarageScreen,
		EventsScreen,
		OptionsScreen,
		DialogueScreen,
		ResultsScreen,
		EscapeScreen,
		RaceScreen,
	}

	[Serializable]
	public class tCarPrefab
	{
		public string mCarID;
		public string mPrettyName;
		public string mCarPreviewName;
		public string mCategory;
		public string[] baseUpgrades;
	}

	/// <summary>
	/// What a human car is driven by: the player's device, and whether it is the keyboard.
	/// </summary>
	public class InputRefs
	{
		public InputDevice device;
		public bool keyboard;

		public InputRefs(InputDevice inDevice)
		{
			device = inDevice;
			keyboard = IsKeyboard(inDevice);
		}
	}

	/// <summary>
	/// The driving actions. A keyboard player's actions come from the keys, every other player's from
	/// the controls of their own device (gPlayerInfo[playerIdx].controller). Saved in PlayerPrefs.
	/// </summary>
	[Serializable]
	public class KeyInputs
	{
		const string kPrefsKey = "ControllerConfig";

		public KeyCode accelerateKey = KeyCode.UpArrow;
		public KeyCode reverseKey = KeyCode.DownArrow;
		public KeyCode fireWeaponKey = KeyCode.Space;
		public KeyCode useDefenseKey = KeyCode.Z;
		public KeyCode changeViewKey = KeyCode.V;

		public InputControlType accelerate = InputControlType.RightTrigger;
		public InputControlType reverse = InputControlType.LeftTrigger;
		public InputControlType fireWeapon = InputControlType.LeftBumper;
		public InputControlType useDefense = InputControlType.RightBumper;
		public InputControlType changeView = InputControlType.RightStickButton;

		InputControl Control(InputControlType type, int playerIdx)
		{
			InputDevice device = gPlayerInfo[playerIdx].controller;
			return device == null ? null : device.GetControl(type);
		}

		float Value(bool keyboardControlled, KeyCode key, InputControlType type, int playerIdx)
		{
			if (keyboardControlled)
				return Input.GetKey(key) ? 1.0f : 0.0f;
			InputControl control = Control(type, playerIdx);
			return control == null ? 0.0f : control.Value;
		}

		public float AccelerateVal(bool keyboardControlled, int playerIdx)
		{
			return Value(keyboardControlled, accelerateKey, accelerate, playerIdx);
		}

		public float ReverseVal(bool keyboardControlled, int playerIdx)
		{
			return Value(keyboardControlled, reverseKey, reverse, playerIdx);
		}

		public float FireWeaponVal(bool keyboardControlled, int playerIdx)
		{
			return Value(keyboardControlled, fireWeaponKey, fireWeapon, playerIdx);
		}

		public bool FireWeaponUp(bool keyboardControlled, int playerIdx)
		{
			if (keyboardControlled)
				return Input.GetKeyUp(fireWeaponKey);
			InputControl control = Control(fireWeapon, playerIdx);
			return control != null && control.WasReleased;
		}

		public bool UseDefenseDown(bool keyboardControlled, int playerIdx)
		{
			if (keyboardControlled)
				return Input.GetKeyDown(useDefenseKey);
			InputControl control = Control(useDefense, playerIdx);
			return control != null && control.WasPressed;
		}

		public bool ChangeViewUp(bool keyboardControlled, int playerIdx)
		{
			if (keyboardControlled)
				return Input.GetKeyUp(changeViewKey);
			InputControl control = Control(changeView, playerIdx);
			return control != null && control.WasReleased;
		}

		public void LoadControllerConfig()
		{
			if (PlayerPrefs.HasKey(kPrefsKey))
				JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString(kPrefsKey), this);
		}

		public void SaveControllerInput()
		{
			PlayerPrefs.SetString(kPrefsKey, JsonUtility.ToJson(this));
		}
	}

	public const float kPi = Mathf.PI;

	// gPlayerInfo holds one player per car the radar can show (mbCarRadar keeps 9 markers).
	const int kMaxPlayers = 9;
	const int kMaxHumans = 4;

	// Countdown, in race-clock seconds: red, orange, then green ends starter's orders. A throttle
	// press between orange and green earns the start boost (mbRacer.ApplyStartBoost).
	const float kRedLightTime = 1.0f;
	const float kOrangeLightTime = 2.0f;
	const float kGreenLightTime = 3.0f;
	const float kBoostKickTime = 1.0f;

	// Once every human is done the race plays on for this long, or until every car is done.
	const float kOverviewTime = 4.0f;
	// A race is wound up this long after the pacer died, or this long after its duration at the
	// latest.
	const float kWindDown = 30.0f;
	const float kOvertime = 120.0f;

	// Pacing: the pacer keeps kPacerLeadSecs ahead of the leader at the start, a lead that shrinks to
	// nothing at the race's duration; each second off that lead changes its pace by kPacingRate.
	const float kPacerLeadSecs = 4.0f;
	const float kPacingRate = 0.25f;
	const float kMinPacing = 0.5f;
	const float kMaxPacing = 1.5f;

	// Starting grid behind the pacer's start (mbPacer.Reset puts it at z = -850, heading +z).
	const float kGridFrontZ = -790.0f;
	const float kGridRowGap = 12.0f;
	const float kGridHalfWidth = 6.0f;
	const float kGridHeight = 1.5f;

	// PlayerInfo.SetResult codes below 5 carry no placing (see PlayerInfo.result).
	const int kResultDead = 0;
	const int kResultFinished = 1;

	const string kClassLetters = "ABCDEFG";

	// Layers (the scene's layer table must name them the same way).
	public static int gRoadsLayer = 8;
	public static int gWallsLayer = 9;
	public static int gCarsGroundedLayer = 10;
	public static int gCarsAirborneLayer = 11;
	public static int gGhostLayer = 12;
	public static int gPickupLayer = 13;
	public static int gMinigunLayer = 14;
	public static int gPacerPickupsLayer = 15;
	public static int gAllCarsLayerMask;
	public static int gWheelLayerMask;

	public static bool initialised;
	public static NetPlayer mLocalPlayer;
	public static mbGlobal mGlobal;
	public static mbRoadGen mRoad;
	public static mbPacer mPacer;
	public static mbChaseCam[] mCam;
	public static List<mbProjectile> projectiles = new List<mbProjectile>();
	public static Material roadMat;

	public static eGameState mState = eGameState.MENU;
	public static float gGameTime;
	public static float gLeaderPos;
	public static bool underStartersOrders;
	public static bool readyToControl;
	public static bool carsFrozen;
	public static bool raceResults;
	public static bool customRace;
	public static bool isDemo;
	public static bool isVR;
	public static int careerProgress;

	public static PlayerInfo[] gPlayerInfo;
	public static int gNumPlayers;
	public static int gNumHumans;
	public static int currentHumanPlayerCount;
	public static int playerEditingCar;
	public static int gNumActiveCameras = 1;

	public static List<tCarPrefab> gCarList = new List<tCarPrefab>();
	public static Dictionary<string, tCarPrefab> gCarPrefabs = new Dictionary<string, tCarPrefab>();
	public static int ccLevel = 50;
	public static string thisClass;

	public static int MaxParticles;
	public static int MaxStartLineParticles;
	public static bool showDirtyReflection;
	public static bool showMinimap = true;

	static int[] gAIUpgrades;
	static RaceEvent.tRaces gRace;
	static bool gResetting;
	static bool gAttractPending;
	static bool gReplayModuleStarted;
	static int gStartFrame;
	static int gLightsShown;
	static int gNumFinished;
	static bool gLastStretch;
	static float gOverviewStart;
	static float gPacerDeathTime;
	static StartParticlesTrigger gStartLights;

	#region Start
	/// <summary>
	/// Called once, from the first NetPlayer: this game is the server, and it opens with the attract
	/// race as soon as the scene has started.
	/// </summary>
	public static void ServerInit()
	{
		RaceEvent.gUseAttractEvent = true;
		gAttractPending = true;
		gStartFrame = Time.frameCount;
	}

	/// <summary>
	/// Called by mbGlobal.Awake once the car list is loaded.
	/// </summary>
	public static void Init(mbGlobal inGlobal)
	{
		mGlobal = inGlobal;

		gPlayerInfo = new PlayerInfo[kMaxPlayers];
		for (int i = 0; i < kMaxPlayers; i++)
		{
			gPlayerInfo[i] = new PlayerInfo();
			gPlayerInfo[i].ClearResult();
			gPlayerInfo[i].name = "P" + (i + 1);
			if (gCarList.Count > 0)
				gPlayerInfo[i].selectedCar = gCarList[0].mCarID;
		}

		gAllCarsLayerMask = (1 << gCarsGroundedLayer) | (1 << gCarsAirborneLayer) | (1 << gGhostLayer);
		gWheelLayerMask = 1 << gRoadsLayer;

		mbGlobal.Cameras cams = mGlobal.cameras;
		mCam = new mbChaseCam[] { cams.player1Cam, cams.player2Cam, cams.player3Cam, cams.player4Cam };
		// The pacer's Start resets the road, so both are known before either starts.
		mRoad = UnityEngine.Object.FindObjectOfType<mbRoadGen>();
		mPacer = UnityEngine.Object.FindObjectOfType<mbPacer>();

		SetCC(CcFromType(mGlobal.variables.currentCC));

		RaceEvent.InitialiseModule();
		cPlayerProfile.InitModule();
		if (!gReplayModuleStarted)
		{
			// One channel per car plus the pacer.
			mbReplayable.InitModule(kMaxPlayers + 1, mbReplayable.kStdMaxReplayLen);
			gReplayModuleStarted = true;
		}
	}
	#endregion

	#region Loop
	/// <summary>
	/// Keeps each human car driven by its player's device: a player who has none yet takes the
	/// active device, and a car follows its player's device when it changes.
	/// </summary>
	public static void UpdateInput()
	{
		for (int i = 0; i < gNumHumans; i++)
		{
			PlayerInfo info = gPlayerInfo[i];
			if (info.raceCar == null)
				continue;

			if (info.controller == null)
				info.controller = InputManager.ActiveDevice;

			if (info.raceCar.inputDevice != info.controller)
			{
				info.raceCar.inputDevice = info.controller;
				info.raceCar.SetKeyboardControlled(IsKeyboard(info.controller), new InputRefs(info.controller));
			}
		}
	}

	public static void Update()
	{
		if (gAttractPending)
		{
			// Everything in the scene has had its Start by the second frame.
			if (mGlobal != null && mPacer != null && Time.frameCount > gStartFrame + 1 && mPacer.mFinishLine != null)
			{
				gAttractPending = false;
				RaceEvent.gUseAttractEvent = true;
				StartRace();
			}
			return;
		}

		if (gRace == null || mState == eGameState.Results)
			return;

		mbRacer.UpdateSlipStreams();
		UpdatePacing();
		if (gNumHumans > 0 && gPlayerInfo[0].raceCar != null)
			mbDevPanel.SetCarTelemetry("Speed " + gPlayerInfo[0].raceCar.GetComponent<Rigidbody>().velocity.magnitude.ToString("F1") + "\nTrack " + gPlayerInfo[0].raceCar.mTrackPosition.ToString("F3"));

		float duration = gRace.GetDuration();
		if (roadMat != null && duration > 0)
			roadMat.SetColor("_EmissionColor", Color.Lerp(gRace.roadEmissiveStart, gRace.roadEmissiveEnd, Mathf.Clamp01(RaceTime() / duration)));

		UpdateRaceProgress();
	}

	/// <summary>
	/// The race clock and the countdown, at the physics rate.
	/// </summary>
	public static void FixedUpdate()
	{
		if (gRace == null || mState == eGameState.Results)
			return;

		gGameTime += Time.deltaTime;
		if (gLightsShown < 4)
			UpdateCountdown();

		mbRacer leader = Leader();
		if (leader != null)
			gLeaderPos = leader.mTrackPosition;
	}

	static float RaceTime()
	{
		return Mathf.Max(gGameTime - kGreenLightTime, 0.0f);
	}

	static void UpdateCountdown()
	{
		if (gLightsShown == 0 && gGameTime >= kRedLightTime)
		{
			if (gStartLights != null)
				gStartLights.TriggerRed();
			gLightsShown = 1;
		}
		if (gLightsShown == 1 && gGameTime >= kOrangeLightTime)
		{
			if (gStartLights != null)
				gStartLights.TriggerOrange();
			gLightsShown = 2;
		}
		if (gLightsShown == 2 && gGameTime >= kGreenLightTime)
		{
			if (gStartLights != null)
				gStartLights.TriggerGreen();
			gLightsShown = 3;
			Go();
		}
		if (gLightsShown == 3 && gGameTime >= kGreenLightTime + kBoostKickTime)
		{
			for (int i = 0; i < gNumHumans; i++)
			{
				if (gPlayerInfo[i].raceCar != null)
					gPlayerInfo[i].raceCar.BoostCameraEffect(false);
			}
			gLightsShown = 4;
		}
	}

	/// <summary>
	/// Green light: starter's orders end (the pacer then unfreezes the cars), the start boosts are
	/// heard and the AI gets its own.
	/// </summary>
	static void Go()
	{
		underStartersOrders = false;
		readyToControl = true;

		for (int i = 0; i < gNumPlayers; i++)
		{
			mbRacer car = gPlayerInfo[i].raceCar;
			if (car == null)
				continue;

			// The parts are spawned by now and those replaced during set-up are gone.
			car.SetGhostObjects(car.GetComponent<mbCarUpgrade>().GetGhostObjects().FindAll(r => r != null));

			if (IsHumanPlayer(i))
			{
				car.PlayStartBoostAudio();
				car.BoostCameraEffect(true);
				car.StartControlsCheck();
			}
			else
			{
				car.SetAIBoost();
			}
		}
	}

	/// <summary>
	/// The pacer keeps ahead of the leader by a lead that shrinks over the race's duration; after
	/// that (the last stretch) it slows to be caught.
	/// </summary>
	static void UpdatePacing()
	{
		if (mPacer == null || !mPacer.IsAlive())
			return;

		mbRacer leader = Leader();
		if (underStartersOrders || leader == null)
		{
			mPacer.AdjustSpeed(1.0f, 0.0f);
			return;
		}

		float duration = gRace.GetDuration();
		float lead = kPacerLeadSecs * (duration > 0 ? 1.0f - RaceTime() / duration : 1.0f);
		float speed = leader.GetSpeed();
		float gap = Vector3.Distance(leader.transform.position, mPacer.transform.position) / Mathf.Max(speed, 1.0f);
		mPacer.AdjustSpeed(Mathf.Clamp(1.0f + (lead - gap) * kPacingRate, kMinPacing, kMaxPacing), speed);

		if (!gLastStretch && duration > 0 && RaceTime() > duration)
		{
			gLastStretch = true;
			if (mGlobal.audioRefs.lastStretchAudio != null)
				mGlobal.audioRefs.lastStretchAudio.Play();
		}
	}

	/// <summary>
	/// Play turns to Overview when every human is done (or the race winds down), and Overview to the
	/// results; an attract race that is over starts the next one.
	/// </summary>
	static void UpdateRaceProgress()
	{
		bool allDone = true;
		for (int i = 0; i < gNumPlayers; i++)
		{
			if (gPlayerInfo[i].GetResult() == -1)
				allDone = false;
		}

		bool windUp = (!mPacer.IsAlive() && gGameTime - gPacerDeathTime > kWindDown)
			|| RaceTime() > gRace.GetDuration() + kOvertime;
		if (mState == eGameState.MENU)
		{
			if (allDone || windUp)
				StartRace();
		}
		else if (mState == eGameState.Play)
		{
			bool humansDone = true;
			for (int i = 0; i < gNumHumans; i++)
			{
				if (gPlayerInfo[i].GetResult() == -1)
					humansDone = false;
			}
			if (humansDone || windUp)
			{
				mState = eGameState.Overview;
				gOverviewStart = gGameTime;
			}
		}
		else if (mState == eGameState.Overview)
		{
			if (allDone || gGameTime - gOverviewStart > kOverviewTime)
				FinishRace();
		}
	}
	#endregion

	#region Race
	/// <summary>
	/// Starts the current event's race: the attract race with no humans while
	/// RaceEvent.gUseAttractEvent is set, otherwise the chosen event for currentHumanPlayerCount
	/// players.
	/// </summary>
	public static void StartRace()
	{
		gResetting = true;
		bool attract = RaceEvent.gUseAttractEvent;
		bool wasAttract = mState == eGameState.MENU && gRace != null;

		mbReplayable.EndPlayback();
		mbReplayable.EndRecording();

		if (attract)
		{
			// The attract event is event 0, and the cars read their race through gCurrentEvent.
			RaceEvent.gCurrentEvent = 0;
		}
		RaceEvent.tEventDef def = RaceEvent.GetCurrentEventDef();
		gRace = def.GetCurrentRace();
		mbRaceClass raceClass = gRace.GetRaceClass();

		ClearRace();

		gNumHumans = attract ? 0 : Mathf.Clamp(currentHumanPlayerCount, 1, kMaxHumans);
		gNumPlayers = Mathf.Clamp(gRace.numRacers, Mathf.Max(gNumHumans, 1), kMaxPlayers);
		gNumActiveCameras = gNumHumans == 3 ? 4 : Mathf.Max(gNumHumans, 1);

		mState = attract ? eGameState.MENU : eGameState.Play;
		gGameTime = 0.0f;
		gLeaderPos = 0.0f;
		underStartersOrders = true;
		readyToControl = false;
		carsFrozen = false;
		raceResults = false;
		gLightsShown = 0;
		gNumFinished = 0;
		gLastStretch = false;

		if (!attract)
		{
			PlayerInfo lead = gPlayerInfo[0];
			if (thisClass == null)
				thisClass = GetCarClass(lead.selectedEngine, lead.selectedWheels, lead.selectedChassis);
			if (gAIUpgrades == null)
				GetAIUpgrades(thisClass, kMaxPlayers);
		}

		// The pacer lays the road; its reset clears the road and shows the start line.
		RaceEvent.tPacerTypes pacer = RaceEvent.GetCurrentPacer();
		mPacer.SetPacerType(pacer != null ? pacer.pacerType : mbPacer.kNullPacerType);
		mPacer.ApplyRaceClass(raceClass, gRace);
		mPacer.Reset(null, false);
		gStartLights = UnityEngine.Object.FindObjectOfType<StartParticlesTrigger>();

		if (mRoad.RoadSegMaterial != null)
			roadMat = new Material(mRoad.RoadSegMaterial);

		for (int i = 0; i < kMaxPlayers; i++)
		{
			PlayerInfo info = gPlayerInfo[i];
			info.ClearResult();
			info.locallyControlled = i < gNumHumans;
			info.remotelyControlled = false;
			if (i >= Mathf.Max(gNumHumans, currentHumanPlayerCount))
				info.controller = null;
			if (i < gNumPlayers)
				SpawnRacer(i, raceClass, attract);
		}

		SetupCameras();

		MiniMap miniMap = UnityEngine.Object.FindObjectOfType<MiniMap>();
		if (miniMap != null)
			miniMap.Setup();

		if (!string.IsNullOrEmpty(gRace.location) && mGlobal.sceneReferences.mLocationManager != null)
			mGlobal.sceneReferences.mLocationManager.SetLocation(gRace.location);

		mbMusicPlayer music = UnityEngine.Object.FindObjectOfType<mbMusicPlayer>();
		if (music != null)
		{
			if (!attract)
			{
				music.StopMusic();
				music.DelayMusicStart();
			}
			else if (!wasAttract)
			{
				music.CancelInvoke();
				music.AttractMusic();
			}
		}

		mGlobal.DisablePickupIcons();
		mGlobal.ResetOverrideUI();
		mGlobal.ResetShieldIcons();
		mGlobal.ResetGhostIcons();

		if (!attract)
		{
			mbReplayable.GatherReplayables();
			foreach (mbReplayable r in UnityEngine.Object.FindObjectsOfType<mbReplayable>())
				r.Register();
			mbReplayable.BeginRecording();
		}

		Debug.Log("Race start: " + def.id + " race " + gRace.id + ", " + gNumPlayers + " racers, " + gNumHumans + " humans" + (attract ? " (attract)" : ""));
		gResetting = false;
	}

	/// <summary>
	/// Takes the last race's cars, pickups and projectiles away.
	/// </summary>
	static void ClearRace()
	{
		foreach (PlayerInfo info in gPlayerInfo)
		{
			if (info.raceCar != null)
			{
				info.raceCar.gameObject.SetActive(false);
				UnityEngine.Object.Destroy(info.raceCar.gameObject);
			}
			info.raceCar = null;
		}

		foreach (GameObject go in mGlobal.pickupsInPlay)
		{
			if (go != null)
				UnityEngine.Object.Destroy(go);
		}
		mGlobal.pickupsInPlay.Clear();
		mGlobal.missilesInPlay.Clear();

		foreach (mbProjectile p in projectiles.ToArray())
		{
			if (p != null)
				UnityEngine.Object.Destroy(p.gameObject);
		}
		projectiles.Clear();
	}

	/// <summary>
	/// Spawns player i's car on the grid: a human's chosen car with their device, colour and tiers,
	/// or an AI car with the upgrades of the players' class (the attract upgrades in attract mode).
	/// </summary>
	static void SpawnRacer(int i, mbRaceClass raceClass, bool attract)
	{
		PlayerInfo info = gPlayerInfo[i];
		bool human = i < gNumHumans;
		Color[] colours = mGlobal.uiMainMenu.mGarage.availableColours;
		int engine, wheels, chassis;
		float handicap;

		if (human)
		{
			int car = gCarList.FindIndex(c => c.mCarID == info.selectedCar);
			if (car >= 0)
				info.raceCarTemplate = car;
			info.selectedCar = gCarList[info.raceCarTemplate].mCarID;

			string[] names = cPlayerProfile.gCurrent.mPlayerName;
			info.name = names != null && i < names.Length ? names[i] : "P" + (i + 1);
			info.SetColour(tHSV.FromColor(colours[HumanColour(i, info.raceCarTemplate) % colours.Length]));

			engine = info.selectedEngine;
			wheels = info.selectedWheels;
			chassis = info.selectedChassis;
			handicap = 0.0f;
		}
		else
		{
			info.raceCarTemplate = UnityEngine.Random.Range(0, gCarList.Count);
			info.selectedCar = gCarList[info.raceCarTemplate].mCarID;
			info.name = gCarList[info.raceCarTemplate].mPrettyName;
			info.SetColour(tHSV.FromColor(colours[UnityEngine.Random.Range(0, colours.Length)]));

			if (attract)
			{
				mbGlobal.AttractUpgrades au = mGlobal.variables.attractUpgrades;
				engine = au.engine - 1;
				wheels = au.wheels - 1;
				chassis = au.chassis - 1;
			}
			else
			{
				// Each code holds three digits from 1: engine, wheels, chassis.
				int code = gAIUpgrades[i % gAIUpgrades.Length];
				engine = code / 100 - 1;
				wheels = code / 10 % 10 - 1;
				chassis = code % 10 - 1;
			}
			handicap = mGlobal.variables.cc.AiHandicap(mGlobal.variables.currentCC);
		}
		// Upgrade tiers run 0..2 each, so a fully upgraded car has the whole handicap.
		handicap += Mathf.Clamp01((engine + wheels + chassis) / 6.0f);

		Vector3 pos = GridPosition(i);
		GameObject go = UnityEngine.Object.Instantiate(mGlobal.mRacerTemplate[info.raceCarTemplate], pos, Quaternion.identity);
		mbRacer racer = go.GetComponent<mbRacer>();
		racer.playerIdx = i;
		info.raceCar = racer;

		if (human)
		{
			if (info.controller == null)
				info.controller = InputManager.ActiveDevice;
			racer.inputDevice = info.controller;
			racer.SetKeyboardControlled(IsKeyboard(info.controller), new InputRefs(info.controller));
			racer.SetLocallyControlled(true);
		}

		racer.Init();
		if (!human)
			go.GetComponent<mbCarUpgrade>().TestSetup();
		racer.ApplyRaceClass(raceClass, handicap, gRace.pacerSpeed);
		racer.Reset(pos);
	}

	/// <summary>
	/// Player 1's colour is the one saved with the car in the profile; the others keep theirs in
	/// "P&lt;n&gt;_CarSettings" (mbGarage).
	/// </summary>
	static int HumanColour(int playerIdx, int carTemplate)
	{
		if (playerIdx == 0)
			return cPlayerProfile.gCurrent.carUpgrades[carTemplate].selectedColour;

		string key = "P" + playerIdx + "_CarSettings";
		if (PlayerPrefs.HasKey(key))
			return JsonUtility.FromJson<mbGarage.MultiplayerSettings>(PlayerPrefs.GetString(key)).selectedColour;
		return playerIdx;
	}

	static Vector3 GridPosition(int slot)
	{
		float x = (slot % 2 == 0) ? -kGridHalfWidth : kGridHalfWidth;
		return new Vector3(x, kGridHeight, kGridFrontZ - (slot / 2) * kGridRowGap);
	}

	/// <summary>
	/// A car crossed the finish line after the pacer died: the next placing.
	/// </summary>
	public static void FinishLineHit(mbRacer car)
	{
		if (car == null || gResetting || mState == eGameState.Results)
			return;

		int idx = RacerToPlayerIdx(car);
		if (idx < 0 || gPlayerInfo[idx].GetResult() != -1)
			return;

		PlayerInfo info = gPlayerInfo[idx];
		int placing = ++gNumFinished;
		info.SetResult(kResultFinished, RaceTime());
		info.SetPlacing(placing);
		if (placing == 1)
			info.numWins++;

		if (IsHumanPlayer(idx) && mGlobal.audioRefs.mSpotFX != null)
			mGlobal.audioRefs.mSpotFX.PlayOneShot(placing == 1 ? mGlobal.audioRefs.mFinishYay : mGlobal.audioRefs.mFinishOh);
	}

	/// <summary>
	/// A car died: it is out of the race, with no placing and no time.
	/// </summary>
	public static void RacerDeath(mbRacer car)
	{
		int idx = RacerToPlayerIdx(car);
		if (idx < 0 || mState == eGameState.Results)
			return;

		if (gPlayerInfo[idx].GetResult() == -1)
			gPlayerInfo[idx].SetResult(kResultDead, 0.0f);
	}

	/// <summary>
	/// The pacer died, caught by a car or crashed into the road (null); the finish line is down.
	/// </summary>
	public static void PacerDeath(mbRacer killer)
	{
		gPacerDeathTime = gGameTime;
		if (mGlobal.audioRefs.mSpotFX != null)
			mGlobal.audioRefs.mSpotFX.PlayOneShot(mGlobal.audioRefs.mKaboom);
		int idx = RacerToPlayerIdx(killer);
		if (idx >= 0)
			Debug.Log("Pacer caught by " + gPlayerInfo[idx].name);
	}

	/// <summary>
	/// Ends a race the players drove: places the cars still running, records the event, unlocks its
	/// rewards, and shows the results over the replay.
	/// </summary>
	public static void FinishRace()
	{
		if (gRace == null || mState == eGameState.Results || mState == eGameState.MENU)
			return;

		// Cars still racing are placed behind the finishers, by how far along the track they are.
		List<PlayerInfo> running = new List<PlayerInfo>();
		for (int i = 0; i < gNumPlayers; i++)
		{
			if (gPlayerInfo[i].GetResult() == -1 && gPlayerInfo[i].raceCar != null)
				running.Add(gPlayerInfo[i]);
		}
		running.Sort((a, b) => b.raceCar.mTrackPosition.CompareTo(a.raceCar.mTrackPosition));
		foreach (PlayerInfo info in running)
			info.SetPlacing(++gNumFinished);

		// The cup standings: each placed car scores one point per car it placed ahead of, plus one.
		for (int i = 0; i < gNumPlayers; i++)
		{
			PlayerInfo info = gPlayerInfo[i];
			info.prevScore = info.score;
			if (info.Placing() > 0)
				info.score += gNumPlayers + 1 - info.Placing();
		}

		mState = eGameState.Results;
		raceResults = true;

		PlayerInfo lead = gPlayerInfo[0];
		RaceEvent.CurrentEventCompleted(lead.Placing(), lead.finishTime);

		// The event is won at its last race by a human at the top of its standings.
		RaceEvent.tEventDef def = RaceEvent.GetCurrentEventDef();
		bool lastRace = Array.IndexOf(def.raceIDs, def.GetCurrentRaceID()) + 1 >= def.numBouts;
		int top = 0;
		for (int i = 0; i < gNumPlayers; i++)
			top = Math.Max(top, gPlayerInfo[i].score);
		bool finished = false;
		bool won = false;
		for (int i = 0; i < gNumHumans; i++)
		{
			finished |= gPlayerInfo[i].finishTime > 0.0f;
			won |= lastRace && top > 0 && gPlayerInfo[i].score == top;
		}
		if (finished)
		{
			string car = mGlobal.CheckForCarUnlocks();
			if (!string.IsNullOrEmpty(car) && !SaveManager.gameSave.HasCar(ccLevel, car))
			{
				SaveManager.gameSave.AddCar(0, ccLevel, car);
				if (!cPlayerProfile.gCurrent.mCarsUnlocked.Contains(car))
					cPlayerProfile.gCurrent.mCarsUnlocked.Add(car);
				mGlobal.uiMainMenu.raceUnlockPanel.SetActive(true);
			}
			if (gRace.unlockedUpgrades != null)
			{
				foreach (string upgrade in gRace.unlockedUpgrades)
					SaveManager.gameSave.AddUpgrade(ccLevel, upgrade);
			}
		}
		if (won)
			SaveManager.gameSave.AddCup(ccLevel, def.id);
		cPlayerProfile.SaveProfile();

		for (int i = 0; i < gNumPlayers; i++)
		{
			if (gPlayerInfo[i].raceCar != null)
				gPlayerInfo[i].raceCar.DisableEngineAudio();
		}
		mbMusicPlayer music = UnityEngine.Object.FindObjectOfType<mbMusicPlayer>();
		if (music != null)
			music.StopMusic();

		mbReplayable.EndRecording();
		mbReplayable.BeginPlayback();

		SetSingleCam();
		mCam[0].SpectatorMode();
		if (lead.raceCar != null)
			mCam[0].SetTarget(lead.raceCar.gameObject);

		Debug.Log("Race finished: " + RaceEvent.GetCurrentEventDef().id + ", player 1 placed " + lead.Placing() + " in " + lead.finishTime.ToString("F2") + " s");
		mGlobal.uiMainMenu.SetCurrentScreen("ResultsScreen");
	}

	public static bool IsGameResetting()
	{
		// The pacer rolls out through the grid before the start; those touches do not count.
		return gResetting || (underStartersOrders && gGameTime < mbPacer.kPreStartRoadRolloutDuration);
	}

	public static bool IsScoring()
	{
		return mState == eGameState.Play && !underStartersOrders;
	}
	#endregion

	#region Cameras
	/// <summary>
	/// One chase camera per human, split side by side for two and in quarters for three or four (the
	/// spare quarter spectates); the attract race has one spectator camera.
	/// </summary>
	static void SetupCameras()
	{
		for (int i = 0; i < mCam.Length; i++)
		{
			bool on = i < gNumActiveCameras;
			mCam[i].gameObject.SetActive(on);
			if (!on)
				continue;

			mCam[i].GetComponent<Camera>().rect = CameraRect(i, gNumActiveCameras);
			mCam[i].Reset();
			if (i < gNumHumans)
			{
				mCam[i].SetTarget(gPlayerInfo[i].raceCar.gameObject);
				mCam[i].PlayerMode(i);
			}
			else
			{
				mCam[i].SpectatorMode();
				mCam[i].SetTarget(GetRandomSpectatorTarget());
			}
		}
	}

	static Rect CameraRect(int i, int numCams)
	{
		if (numCams == 1)
			return new Rect(0.0f, 0.0f, 1.0f, 1.0f);
		if (numCams == 2)
			return new Rect(0.0f, i == 0 ? 0.5f : 0.0f, 1.0f, 0.5f);
		return new Rect((i % 2) * 0.5f, i < 2 ? 0.5f : 0.0f, 0.5f, 0.5f);
	}

	/// <summary>
	/// Back to the first camera alone, full screen.
	/// </summary>
	public static void SetSingleCam()
	{
		gNumActiveCameras = 1;
		for (int i = 0; i < mCam.Length; i++)
			mCam[i].gameObject.SetActive(i == 0);
		mCam[0].GetComponent<Camera>().rect = CameraRect(0, 1);
	}

	/// <summary>
	/// The camera object of a human player (it carries the FOV_Controller), or null for the AI.
	/// </summary>
	public static GameObject GetPlayerCamera(int playerIdx)
	{
		if (!IsHumanPlayer(playerIdx) || playerIdx >= mCam.Length)
			return null;
		return mCam[playerIdx].gameObject;
	}

	/// <summary>
	/// A random live car to watch, or the pacer when no car is alive.
	/// </summary>
	public static GameObject GetRandomSpectatorTarget()
	{
		List<GameObject> alive = new List<GameObject>();
		for (int i = 0; i < gNumPlayers; i++)
		{
			if (gPlayerInfo[i].raceCar != null && gPlayerInfo[i].raceCar.IsAlive())
				alive.Add(gPlayerInfo[i].raceCar.gameObject);
		}
		if (alive.Count == 0)
			return mPacer.gameObject;
		return alive[UnityEngine.Random.Range(0, alive.Count)];
	}

	public static void SaveCameraPrefs(bool firstPerson, bool zoomedOut)
	{
		PlayerPrefs.SetInt("CameraFirstPerson", firstPerson ? 1 : 0);
		PlayerPrefs.SetInt("CameraZoomedOut", zoomedOut ? 1 : 0);
	}

	public static void LoadCameraPrefs(out bool firstPerson, out bool zoomedOut)
	{
		firstPerson = PlayerPrefs.GetInt("CameraFirstPerson", 0) == 1;
		zoomedOut = PlayerPrefs.GetInt("CameraZoomedOut", 0) == 1;
	}
	#endregion

	#region Players
	/// <summary>
	/// True for a player driven on this machine; with includeRemote also for one driven from
	/// elsewhere.
	/// </summary>
	public static bool IsHumanPlayer(int playerIdx, bool includeRemote = false)
	{
		if (gPlayerInfo == null || playerIdx < 0 || playerIdx >= gPlayerInfo.Length)
			return false;
		PlayerInfo info = gPlayerInfo[playerIdx];
		return info.locallyControlled || (includeRemote && info.remotelyControlled);
	}

	public static IEnumerable<PlayerInfo> AllPlayers()
	{
		return gPlayerInfo;
	}

	/// <summary>
	/// The players racing in the current race.
	/// </summary>
	public static IEnumerable<PlayerInfo> AllRacerPlayers()
	{
		for (int i = 0; i < gNumPlayers; i++)
			yield return gPlayerInfo[i];
	}

	public static int RacerToPlayerIdx(mbRacer car)
	{
		for (int i = 0; i < gPlayerInfo.Length; i++)
		{
			if (car != null && gPlayerInfo[i].raceCar == car)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// The live car furthest along the track.
	/// </summary>
	static mbRacer Leader()
	{
		mbRacer leader = null;
		for (int i = 0; i < gNumPlayers; i++)
		{
			mbRacer car = gPlayerInfo[i].raceCar;
			if (car != null && car.IsAlive() && (leader == null || car.mTrackPosition > leader.mTrackPosition))
				leader = car;
		}
		return leader;
	}

	static bool IsKeyboard(InputDevice device)
	{
		return device != null && device.Name.Contains("Keyboard");
	}
	#endregion

	#region Cars
	/// <summary>
	/// Sets the engine class (50, 100 or 150) and mbGlobal's matching cc type.
	/// </summary>
	public static void SetCC(int cc)
	{
		ccLevel = cc;
		if (mGlobal != null)
		{
			mGlobal.variables.currentCC = cc == 150 ? mbGlobal.CcInfo.CcType.cc150
				: cc == 100 ? mbGlobal.CcInfo.CcType.cc100 : mbGlobal.CcInfo.CcType.cc50;
		}
	}

	static int CcFromType(mbGlobal.CcInfo.CcType type)
	{
		if (type == mbGlobal.CcInfo.CcType.cc150)
			return 150;
		if (type == mbGlobal.CcInfo.CcType.cc100)
			return 100;
		return 50;
	}

	/// <summary>
	/// The class letter of a car from its upgrade tiers (0..2 each): all six tiers make "A", none
	/// makes "G".
	/// </summary>
	public static string GetCarClass(int engine, int wheels, int chassis)
	{
		int tiers = Mathf.Clamp(engine + wheels + chassis, 0, kClassLetters.Length - 1);
		return kClassLetters[kClassLetters.Length - 1 - tiers].ToString();
	}

	/// <summary>
	/// Picks upgrades of the given class for count AI cars, used from the next race on.
	/// </summary>
	public static int[] GetAIUpgrades(string carClass, int count)
	{
		gAIUpgrades = new int[count];
		for (int i = 0; i < count; i++)
			gAIUpgrades[i] = mGlobal.variables.classUpgrades.RandomClass(carClass);
		return gAIUpgrades;
	}
	#endregion

	#region Settings and platform
	/// <summary>
	/// Applies the graphics settings OptionsManager saved (or the defaults) and shows them on the
	/// options screen.
	/// </summary>
	public static void LoadGraphicsSettings()
	{
		OptionsManager options = mGlobal.sceneReferences.mobileOptionsManager;
		string defaultRes = Screen.currentResolution.width + " x " + Screen.currentResolution.height;

		int quality = PlayerPrefs.GetInt("SavedQuality", mGlobal.variables.defaultGraphicsQuality);
		int minimap = PlayerPrefs.GetInt("SavedMinimap", 1);
		Vector2 resolution = options.ResolutionFromString(PlayerPrefs.GetString("SavedResolution", defaultRes));
		bool fullScreen = PlayerPrefs.GetInt("SavedFullScreen", 1) == 1;
		bool showRacerNames = PlayerPrefs.GetInt("SavedShowRacerNames", 1) == 1;

		ApplyGraphicsSettings(quality, resolution, fullScreen, minimap);
		options.SetGraphicsVisuals(quality, resolution, fullScreen, showRacerNames, minimap);
	}

	public static void ApplyGraphicsSettings(int quality, Vector2 resolution, bool fullScreen, int minimap)
	{
		QualitySettings.SetQualityLevel(quality);
		Screen.SetResolution((int)resolution.x, (int)resolution.y, fullScreen);
		showMinimap = minimap != 0;

		foreach (PerformanceSetup perf in UnityEngine.Object.FindObjectsOfType<PerformanceSetup>())
			perf.UpdatePerformanceSettings();
	}

	/// <summary>
	/// Without the game bought on the platform this is the demo.
	/// </summary>
	public static void CheckForDemo()
	{
		isDemo = !SteamApps.BIsSubscribed();
	}

	public static void GetSteamAchievement(string achievementId)
	{
		if (SteamUserStats.SetAchievement(achievementId))
			SteamUserStats.StoreStats();
	}
	#endregion
}
