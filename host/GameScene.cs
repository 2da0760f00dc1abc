// "GameScene": the game's one scene, built as the editor had it. The input manager comes first (its
// Update feeds this frame's input to the scripts after it), then mbGlobal (its Awake starts the game and
// the other scripts read Main.mGlobal), the world (race classes, road, pacer, cameras, start line...), and
// the "UI" canvas (GameUI).
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.ImageEffects;

public static class GameScene
{
	public static void Build()
	{
		Input();
		mbGlobal global = B.Go("Global").AddComponent<mbGlobal>();
		Variables(global.variables);
		RaceClasses();
		B.Go("NetPlayer").AddComponent<NetPlayer>();
		B.Go("NetSync").AddComponent<NetSync>();
		B.Go("SteamManager").AddComponent(typeof(Main).Assembly.GetType("SteamManager"));

		Cameras(global);
		Road();
		Pacer();
		StartLine(global);
		GameObject map = B.Go("MiniMap");
		map.AddComponent<LineRenderer>();
		map.AddComponent<MiniMap>();
		global.sceneReferences.mLocationManager = B.Go("LocationManager").AddComponent<LocationManager>();
		Audio(global);
		Effects(global);
		Pickups.Wire(global);
		GameUI.Build(global);
		Tools.Place(global);

		foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
			B.Placeholders(root);
	}

	// The InControl manager with the keyboard profile, and the EventSystem its input module drives.
	static void Input()
	{
		InControl.InControlManager manager = B.Go("InControl").AddComponent<InControl.InControlManager>();
		manager.customProfiles.Add("KeyboardAndMouseRib.RibKeyboardAndMouseProfile");
		GameObject events = B.Go("EventSystem");
		events.AddComponent<EventSystem>();
		events.AddComponent<InControl.InControlInputModule>();
	}

	static void Variables(mbGlobal.Variables v)
	{
		v.attractUpgrades.engine = v.attractUpgrades.wheels = v.attractUpgrades.chassis = 2;
		v.currentCC = mbGlobal.CcInfo.CcType.cc50;
		v.cc.cc150NumGears = 6;
		v.cc.cc100NumGears = 5;
		v.cc.cc50NumGears = 4;
		v.defaultGraphicsQuality = 3;
		v.startBoostMultiplier = 1.5f;
		v.startBoostLength = 2f;
		v.startFailMultiplier = 0.5f;
		v.startFailLength = 2f;
		v.missileAmmo = 3;
		v.minigunAmmo = 50;
		v.minigunDamage = 0.05f;
		v.shieldTimer = 8f;
		v.ghostTimer = 8f;
		v.bombAmmo = 3;
		v.lengthOfBombSkid = 1.5f;
		v.spinOutForce = 1f;
		v.carsAlwaysUnlocked = new[] { "Morris1" };
		v.carSpinBackDelay = 1f;
		v.carDestroyDelay = 3f;
		v.timeToDestroyPickups = 60f;
		v.timerToDestroyStartObjects = 10f;
		v.renderScale = 1f;
		v.timeToWaitForControlsMessage = 5f;
		v.timerForDriftAchievement = 3f;
		v.pacerSphereTestRadius = 20f;
		// Class letter -> AI upgrade codes (engine, wheels, chassis tier + 1), A = all tiers, G = none.
		string[] letters = { "A", "B", "C", "D", "E", "F", "G" };
		int[][] codes = {
			new[] { 333 }, new[] { 332, 323, 233 }, new[] { 322, 232, 223, 331 }, new[] { 222, 321, 312 },
			new[] { 221, 212, 122, 311 }, new[] { 211, 121, 112 }, new[] { 111 } };
		for (int i = 0; i < letters.Length; i++) B.Set(v.classUpgrades, letters[i] + "ClassUpgrades", codes[i]);
	}

	// "RaceClasses/<name>" objects that mbRaceClass.GetClassFromName finds.
	static void RaceClasses()
	{
		Transform classes = B.Go("RaceClasses").transform;
		mbRaceClass standard = B.Add<mbRaceClass>("Standard", classes);
		standard.mTitle = "Standard";
		mbRaceClass low = B.Add<mbRaceClass>("LowGravity", classes);
		low.mTitle = "Low Gravity";
		low.mGravity = 0.5f;
	}

	// Four chase cameras (Camera, mbChaseCam, mbReplayCam, FOV_Controller, image effects, a "NormalCam"
	// child and a starfield); the first is on, Main turns the others on for split screen.
	static void Cameras(mbGlobal global)
	{
		mbChaseCam[] cams = new mbChaseCam[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject go = B.Go("Player" + (i + 1) + "Cam", null, i == 0);
			go.transform.position = new Vector3(0f, 20f, -900f);
			Camera cam = go.AddComponent<Camera>();
			cam.fieldOfView = 60f;
			if (i == 0) go.AddComponent<AudioListener>();
			go.AddComponent<BloomOptimized>();
			SunShafts shafts = go.AddComponent<SunShafts>();
			ShaftsColourCycle cycle = go.AddComponent<ShaftsColourCycle>();
			cycle.sunShafts = shafts;
			cycle.colors = new[] { Color.white, Color.cyan, Color.magenta };
			go.AddComponent<ReflectionProbe>();
			B.Add<Camera>("NormalCam", go.transform).fieldOfView = 60f;
			Transform starfield = B.Go("Starfield", go.transform).transform;
			starfield.gameObject.AddComponent<ParticleSystem>();
			mbChaseCam chase = go.AddComponent<mbChaseCam>();
			chase.mStarfield = starfield;
			chase.mDist = 12f;
			chase.ExtraHeightOutView = 4f;
			chase.ExtraHeightFarOut = 10f;
			chase.FirstPersonCameraHeightAmount = 1.4f;
			chase.FirstPersonCameraForwardAmount = 0.2f;
			go.AddComponent<mbReplayCam>().enabled = false;
			go.AddComponent<FOV_Controller>().enabled = false;
			cams[i] = chase;
		}
		global.cameras.player1Cam = cams[0];
		global.cameras.player2Cam = cams[1];
		global.cameras.player3Cam = cams[2];
		global.cameras.player4Cam = cams[3];
		Camera edge = B.Add<Camera>("EdgeCancellationCam", null);
		edge.enabled = false;
		edge.gameObject.AddComponent<EdgeDetection>();
		EdgeColourCycle edgeCycle = edge.gameObject.AddComponent<EdgeColourCycle>();
		edgeCycle.edgeDtect = edge.GetComponent<EdgeDetection>();
		edgeCycle.colors = new[] { Color.cyan, Color.magenta };
		global.cameras.edgeCancellationCams = new[] { edge };
	}

	// The road generator (its pool comes from the RoadSeg/GatedRoadSeg prefabs) with the overhead wires.
	static mbRoadGen Road()
	{
		GameObject go = B.Go("Road");
		mbRoadGen road = go.AddComponent<mbRoadGen>();
		road.RoadSegMaterial = Resources.Load<Material>("Materials/Road");
		road.VR_RoadSegMaterial = Resources.Load<Material>("Materials/RoadVR");
		GameObject wires = B.Go("OverheadWires", go.transform);
		wires.AddComponent<LineRenderer>();
		B.Set(road, "mOverheads", wires.AddComponent<mbOverheadWires>());
		return road;
	}

	// The pacer: a kinematic body with a trigger (cars, cookies) and a solid collider (road hits), its
	// three looks, explosions and the road spout it lays the road from.
	static void Pacer()
	{
		GameObject go = B.Go("Pacer");
		go.transform.position = new Vector3(0f, 0f, -850f);
		Rigidbody rb = go.AddComponent<Rigidbody>();
		rb.mass = 50f;
		rb.drag = 1f;
		SphereCollider trigger = go.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = 6f;
		go.AddComponent<SphereCollider>().radius = 3f;
		mbObservable obs = go.AddComponent<mbObservable>();
		obs.mNearLookDist = 15f;
		obs.mFarLookDist = 60f;
		mbPacer pacer = go.AddComponent<mbPacer>();
		foreach (string look in new[] { "Panda", "Tiger", "Halloween" })
		{
			GameObject part = B.Go(look, go.transform);
			Prefabs.Mesh(part);
			(look == "Panda" ? pacer.pandaParts : look == "Tiger" ? pacer.tigerParts : pacer.halloweenParts).Add(part);
		}
		pacer.mDeathExplosion = B.Add<ParticleSystem>("DeathExplosion", go.transform);
		pacer.mLoveExplosion = B.Add<ParticleSystem>("LoveExplosion", go.transform);
		pacer.mLoveExplosion.maxParticles = 600;
		pacer.mDeathExplosion.maxParticles = 600;
		pacer.mRoadSpout = B.Go("RoadSpout");
		pacer.boostAudio = B.Add<AudioSource>("BoostAudio", go.transform);
		go.AddComponent<mbReplayable>();
	}

	// The start line (shown by mbGlobal.SetStartItemCounter): the start lights' particles and the banners
	// whose child 0 is the panda banner and child 1 the tiger one.
	static void StartLine(mbGlobal global)
	{
		GameObject start = B.Go("StartObjects");
		start.transform.position = new Vector3(0f, 0f, -780f);
		StartParticlesTrigger lights = start.AddComponent<StartParticlesTrigger>();
		lights.redParticles = B.Go("RedParticles", start.transform);
		lights.orangeParticles = B.Go("OrangeParticles", start.transform);
		lights.greenParticles = B.Go("GreenParticles", start.transform);
		lights.redParts = new[] { lights.redParticles.AddComponent<ParticleSystem>() };
		lights.yellowParts = new[] { lights.orangeParticles.AddComponent<ParticleSystem>() };
		lights.greenParts = new[] { lights.greenParticles.AddComponent<ParticleSystem>() };
		Transform[] banners = new Transform[2];
		for (int i = 0; i < 2; i++)
		{
			banners[i] = B.Go(i == 0 ? "BannerLeft" : "BannerRight", start.transform).transform;
			banners[i].localPosition = new Vector3(i == 0 ? -20f : 20f, 10f, 0f);
			Prefabs.Mesh(B.Go("PandaBanner", banners[i]));
			Prefabs.Mesh(B.Go("TigerBanner", banners[i]));
		}
		GameObject sign = B.Go("StartSign", start.transform);
		sign.transform.localPosition = new Vector3(0f, 14f, 0f);
		sign.AddComponent<LocalizedTextMesh>().keyValue = "START";
		global.sceneReferences.startObjects = start;
		global.sceneReferences.startLineBanners = banners;
		global.sceneReferences.normalStartLine = B.Go("NormalStartLine", start.transform);
		global.sceneReferences.invertedStartLine = B.Go("InvertedStartLine", start.transform, false);
	}

	// The music player and the sound sources of mbGlobal.audioRefs.
	static void Audio(mbGlobal global)
	{
		GameObject music = B.Go("Music");
		music.AddComponent<AudioSource>().loop = true;
		mbMusicPlayer player = music.AddComponent<mbMusicPlayer>();
		player.attractMusic = Clip("AttractMusic");
		player.gameMusic = new[] { Clip("GameMusic1"), Clip("GameMusic2"), Clip("GameMusic3") };
		player.mainMixer = Resources.Load<UnityEngine.Audio.AudioMixer>("MainMixer");

		Transform sounds = B.Go("Sounds").transform;
		mbGlobal.Audio a = global.audioRefs;
		a.mSpotFX = B.Add<AudioSource>("SpotFX", sounds);
		a.lastStretchAudio = B.Add<AudioSource>("LastStretch", sounds);
		a.weaponSource = B.Add<AudioSource>("WeaponSource", sounds);
		a.defenseSource = B.Add<AudioSource>("DefenseSource", sounds);
		a.pickupSoundSource = B.Add<AudioSource>("PickupSound", sounds);
		a.pickupSoundSource.clip = Clip("Pickup");
		a.startBoostOrFailSource = B.Add<AudioSource>("StartBoostOrFail", sounds);
		a.crashSource = B.Add<AudioSource>("CrashSource", sounds);
		a.mFinishYay = Clip("FinishYay");
		a.mFinishOh = Clip("FinishOh");
		a.mKaboom = Clip("Kaboom");
		a.mWarningPip = Clip("WarningPip");
		a.missileShot = Clip("MissileShot");
		a.minigunShot = Clip("MinigunShot");
		a.ghostShot = Clip("GhostShot");
		a.shieldShot = Clip("ShieldShot");
		a.startBoost = Clip("StartBoost");
		a.startFail = Clip("StartFail");
		a.bombHit = Clip("BombHit");
	}

	// A component of each of the four chase cameras.
	public static T[] CameraParts<T>(mbGlobal global) where T : Component
	{
		mbGlobal.Cameras c = global.cameras;
		return new[] { c.player1Cam.GetComponent<T>(), c.player2Cam.GetComponent<T>(), c.player3Cam.GetComponent<T>(), c.player4Cam.GetComponent<T>() };
	}

	public static AudioClip Clip(string name) => Resources.Load<AudioClip>("Audio/" + name);

	// Shared particle systems the racers emit into, and the graphics settings object.
	static void Effects(mbGlobal global)
	{
		Transform fx = B.Go("Effects").transform;
		mbGlobal.SceneReferences s = global.sceneReferences;
		s.mSmoke = B.Add<ParticleSystem>("Smoke", fx);
		s.mSparks = B.Add<ParticleSystem>("Sparks", fx);
		s.mSlipstream = B.Add<ParticleSystem>("Slipstream", fx);
		s.mForcefield = B.Add<ParticleSystem>("Forcefield", fx);
		PerformanceSetup perf = B.Go("PerformanceSetup").AddComponent<PerformanceSetup>();
		B.Set(perf, "sunShaftComps", CameraParts<SunShafts>(global));
		B.Set(perf, "shaftsColCycleComps", CameraParts<ShaftsColourCycle>(global));
		B.Set(perf, "bloomComps", CameraParts<BloomOptimized>(global));
	}
}
