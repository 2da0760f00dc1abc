using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// Races through the host, from the start, on typed input. The keyboard player drives as one watching the
/// road would: every tenth of a second it reads its car's lane from the race print and steers back towards
/// the middle of the road (longer key taps the further out and the faster it drifts). And the rules of the cameras
/// and of the race tables' loading that a run through the host does not reach.
public class RaceJobTests
{
	// Start, main menu, the career story, car select (the keyboard joins and is ready), the garage: events.
	static readonly string ToEvents = HostRun.Menu("EventsScreen");
	// The seventh event on: the drag race (30 s, 4 racers).
	static readonly string DragRace = string.Concat(Enumerable.Repeat("press RightArrow\n", 7)) + "frames 5\npress Return\nframes 10\n";

	// Racers spawned, the throttle pressed between orange and green (start boost), the pacer
	// caught and the line crossed; the standings with their times, the record and plays; the replay under the
	// director camera, whose results panel Action3 (C) hides and Escape brings back.
	[Fact]
	public void ADragRaceIsDrivenToTheFinishResultsAndReplay()
	{
		using (Player p = new Player())
		{
			p.Send(ToEvents + DragRace + "seconds 2\nhold UpArrow\nseconds 1\n");
			string start = p.Send("race");
			p.Drive(120f, "P1");
			string results = p.Send("screen\nrace");
			string hidden = p.Send("press C\nscreen");
			string shown = p.Send("press Escape\nscreen");
			string back = p.Send("press Return\nframes 2\npress Return\nframes 3\nscreen");
			string log = p.Log.ToString();

			Assert.Contains("Race start: DragRace race 7, 4 racers, 1 humans", log);
			Assert.Matches(@"P1 Morris1\(Clone\) .* boost", start);
			Assert.Contains("Pacer caught by", log);
			Assert.Matches(@"Race finished: DragRace, player 1 placed \d in \d+\.\d\d s", log);
			Assert.DoesNotContain("Exception", log);

			string[] standings = results.Split('\n').Where(l => Regex.IsMatch(l, @"^  Standing\d:")).ToArray();
			Assert.Equal(4, standings.Length);
			float[] times = standings.Select(l => Regex.Match(l, @"(\d+):(\d\d\.\d\d)")).Where(m => m.Success)
				.Select(m => int.Parse(m.Groups[1].Value) * 60 + float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture)).ToArray();
			Assert.True(times.Length >= 2, results);
			Assert.Equal(times.OrderBy(t => t), times);
			string p1 = standings.Single(l => l.Contains(" P1 "));
			Assert.Matches(@"RecordText: Record \d:\d\d\.\d\d  Best \d:\d\d\.\d\d  Plays 1", results);
			if (Regex.IsMatch(p1, @"\d:\d\d\.\d\d"))
				Assert.Contains("Record " + Regex.Match(p1, @"\d:\d\d\.\d\d").Value, results);

			Assert.Contains("(director: films ", results);
			Assert.DoesNotContain("Standing0", hidden);
			Assert.Contains("Standing0", shown);
			// Back by keys: Return on the standings, then on Next race; the drag race has one bout, so the next race is
			// the attract race behind the attract screen.
			Assert.Contains("screens: AttractScreen", back);
			Assert.Contains("Race start: Banger race 0, 8 racers, 0 humans (attract)", back);
		}
	}

	// A cup runs its races in turn. The cosmic cup's first race ends as the player flies off its road
	// (no barriers); Next race (by keys, after a visit to the garage) starts its second, whose cup standings add
	// to the first's; then Next race leads back to attract.
	[Fact]
	public void ACupRunsItsRacesInTurnAndItsStandingsAddUp()
	{
		const string Race = "seconds 2\nhold UpArrow\nhold LeftArrow\nseconds 13\nrelease UpArrow\nrelease LeftArrow\npress Return\nframes 2\nscreen\n"
			+ "click ResultsGarageButton\nclick BackButton\nframes 2\npress Return\nframes 3\n";
		string output = HostRun.Run(ToEvents + string.Concat(Enumerable.Repeat("press RightArrow\n", 6)) + "frames 5\npress Return\nframes 10\n" + Race + Race + "screen\n");
		string[] screens = output.Split("> screen");
		(int score, int gained)[] first = Cup(screens[1]), second = Cup(screens[2]);

		Assert.Contains("Race start: Cosmic race 6, 8 racers, 1 humans", output);
		Assert.Contains("Race start: Cosmic race 8, 8 racers, 1 humans", output);
		Assert.Equal(8, first.Length);
		Assert.All(first, c => Assert.Equal(c.score, c.gained));
		Assert.Equal(first.Sum(c => c.score) + second.Sum(c => c.gained), second.Sum(c => c.score));
		Assert.Contains(second, c => c.score > c.gained);
		Assert.Contains("screens: AttractScreen", screens[3]);
		Assert.DoesNotContain("Exception", output);
	}

	static (int, int)[] Cup(string screen) => Regex.Matches(screen, @"CupStanding\d: \d+  .*  (\d+)  \(\+(\d+)\)")
		.Select(m => (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value))).ToArray();

	// The weapons cup lays pickups of its own kinds only (Missile, Shield, Ghost, Bomb, Minigun) on the road;
	// steered by the print to the lane of the nearest ghost or shield ahead, the player's car drives through it and
	// picks it up (its icon shows over the car), and the defence key (Z) sets it off: the car goes ghosted (or shielded).
	[Fact]
	public void APickupDrivenThroughIsHeldAndUsed()
	{
		using (Player p = new Player())
		{
			p.Send(ToEvents + "press RightArrow\npress RightArrow\nframes 5\npress Return\nframes 10\nseconds 2\nhold UpArrow\n");
			string held = p.Drive(40f, "P1", Player.AimAt("Ghost|Shield"), view => Regex.IsMatch(view, @"P1 .* holds [^ ]*(ghost|shield)"));
			string used = p.Send("press Z\nframes 2\nrace");
			string[] kinds = Regex.Matches(p.Log.ToString(), @"on the road: ([^;]*);").SelectMany(m => m.Groups[1].Value.Split(", ", StringSplitOptions.RemoveEmptyEntries))
				.Select(k => k.Split(' ')[0]).Distinct().ToArray();

			Assert.Contains("Race start: Weapons race 2, 8 racers, 1 humans", p.Log.ToString());
			Assert.NotEmpty(kinds);
			Assert.Empty(kinds.Except(new[] { "Missile", "Shield", "Ghost", "Bomb", "Minigun" }));
			Assert.Matches(@"P1 .* holds [^ ]*(ghost|shield)", held);
			Assert.Matches(@"P1 .* (ghosted|shielded)", used);
			Assert.DoesNotMatch(@"P1 .* holds [^ ]*(ghost|shield)", used);
			Assert.DoesNotContain("Exception", p.Log.ToString());
		}
	}

	// Two players (the keyboard and a pad) race in split screen; Escape pauses the race and resumes it.
	[Fact]
	public void TwoPlayersRaceInSplitScreenAndEscapePauses()
	{
		using (Player p = new Player())
		{
			string race = p.Send(ToEvents.Replace("press Space\npress Return\n", "press Space\npad 1 Action1\npad 1 Action4\npress Return\n")
				+ "press Return\nframes 5\n" + DragRace + "seconds 2\nhold UpArrow\npad 1 hold RightTrigger\nseconds 3\nrace");
			string paused = p.Send("press Escape\nscreen\nrace\nseconds 1\nrace");
			string resumed = p.Send("press Escape\nscreen\nseconds 1\nrace");

			Assert.Contains("Race start: DragRace race 7, 4 racers, 2 humans", p.Log.ToString());
			Assert.Matches(@"P2 Morris1\(Clone\) at .* speed [1-9]", race);
			Assert.Contains("screens: EscapeScreen", paused);
			string[] clocks = Regex.Matches(paused, @"clock (\d+\.\d)").Select(m => m.Groups[1].Value).ToArray();
			Assert.Equal(clocks[0], clocks[1]);
			Assert.Contains("screens: RaceScreen", resumed);
			Assert.DoesNotContain("Exception", p.Log.ToString());
		}
	}

	// Through the drag race the minimap and overhead wires lay more of the road, the radar shows the three
	// other cars, name tags show over the cars near the start, the start boost fills the slipstream bar and it
	// drains, the FPS label counts, and the controls reminder stays hidden as the player went.
	[Fact]
	public void TheHudUpdatesThroughARace()
	{
		using (Player p = new Player())
		{
			p.Send(ToEvents + DragRace + "seconds 2\nhold UpArrow\nseconds 1\n");
			Match[] hud = Regex.Matches(p.Send("race\nseconds 3\nrace"), @"hud P1: map (\d+) points 4 markers, radar 3 pips, names (\d), slip (\d\.\d+), reminder hidden, wires (\d+) points, FPS:[1-9]")
				.ToArray();

			Assert.Equal(2, hud.Length);
			Assert.True(int.Parse(hud[1].Groups[1].Value) > int.Parse(hud[0].Groups[1].Value));
			Assert.True(int.Parse(hud[1].Groups[4].Value) > int.Parse(hud[0].Groups[4].Value));
			Assert.NotEqual("0", hud[0].Groups[2].Value);
			Assert.NotEqual(hud[0].Groups[3].Value, hud[1].Groups[3].Value);
			Assert.DoesNotContain("Exception", p.Log.ToString());
		}
	}

	// The cameras' rules that a run through the host does not reach: a racer here is a car prefab's (its scripts
	// don't run, so it stands still).
	static mbRacer StandingCar()
	{
		EngineHost.Reset();
		Prefabs.Register();
		return Resources.Load<GameObject>("NewCars/Morris1").GetComponent<mbRacer>();
	}

	// The chase camera seen in first person on a target that is no racer (an observable alone) follows it, also
	// in VR; in VR a dying racer's frozen camera coasts on the racer's motion (here none), not down by its raised head.
	[Fact]
	public void TheChaseCameraFollowsATargetInFirstPersonAndCoastsOnItsMotion()
	{
		mbRacer car = StandingCar();
		GameObject go = new GameObject("Cam");
		go.AddComponent<Camera>();
		mbChaseCam chase = go.AddComponent<mbChaseCam>();
		chase.mStarfield = new GameObject("Starfield").transform;
		chase.ExtraHeightOutView = 4f;
		GameObject target = new GameObject("Target");
		target.AddComponent<mbObservable>().mIsFirstPerson = true;
		Main.mState = Main.eGameState.Play;
		chase.SetTarget(target);
		foreach (bool vr in new[] { false, true })
		{
			Main.isVR = vr;
			Frames(5);
			target.transform.position += new Vector3(0f, 0f, 10f);
			Frames(30);
			Assert.True(Vector3.Distance(target.transform.position, go.transform.position) < 1f, go.transform.position.ToString());
		}

		chase.SetTarget(car.gameObject);
		chase.SpectatorMode();
		Frames(30);
		float y = go.transform.position.y;
		B.Set(car, "mIsDead", true);
		Frames(30);
		B.Set(car, "mIsDead", false);
		Main.isVR = false;
		Main.mState = Main.eGameState.MENU;
		Assert.InRange(go.transform.position.y, y - 1f, y + 1f);
	}

	// The director camera first switched on while a race runs cuts to a shot at once (its field of view),
	// and gives the camera back its own field of view when switched off.
	[Fact]
	public void TheDirectorFirstSwitchedOnInARaceCutsToAShot()
	{
		Main.gPlayerInfo = new[] { new PlayerInfo { raceCar = StandingCar() } };
		Main.gNumPlayers = 1;
		Main.gGameTime = 1f;
		GameObject go = new GameObject("Cam");
		Camera cam = go.AddComponent<Camera>();
		cam.fieldOfView = 60f;
		mbReplayCam director = go.AddComponent<mbReplayCam>();
		float shot = cam.fieldOfView;
		director.enabled = false;
		Main.gNumPlayers = 0;
		Main.gGameTime = 0f;

		Assert.Equal(70f, shot);
		Assert.Equal(60f, cam.fieldOfView);
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++) EngineHost.Frame();
	}

	// An event's unlocks go onto its own races, found by their ids, so the race it runs gives them.
	[Fact]
	public void AnEventsUnlocksGoOntoTheRacesItLists()
	{
		string dir = Path.Combine(Path.GetTempPath(), "races-" + Guid.NewGuid().ToString("N")), old = EngineHost.ResourcesDir;
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "RaceRules.json"), "{\"c\":[{\"id\":0}]}");
		File.WriteAllText(Path.Combine(dir, "PacerTypes.json"), "{\"c\":[{\"id\":0,\"pacerType\":0}]}");
		File.WriteAllText(Path.Combine(dir, "Races.json"), "{\"c\":[{\"id\":5},{\"id\":7}]}");
		File.WriteAllText(Path.Combine(dir, "RaceEvents.json"),
			"{\"c\":[{\"id\":\"A\",\"raceIDs\":[7],\"unlockedCar\":\"Jaguar\"},{\"id\":\"B\",\"raceIDs\":[5],\"unlockedCar\":\"Triumph\"}]}");
		var initialised = typeof(RaceEvent).GetField("gModuleInitialised", BindingFlags.NonPublic | BindingFlags.Static);
		EngineHost.ResourcesDir = dir;
		EngineHost.Reset();
		initialised.SetValue(null, false);
		try
		{
			RaceEvent.InitialiseModule();
			Assert.Equal("Jaguar", RaceEvent.GetDefById(0).GetCurrentRace().unlockedCar);
			Assert.Equal("Triumph", RaceEvent.GetDefById(1).GetCurrentRace().unlockedCar);
		}
		finally
		{
			EngineHost.ResourcesDir = old;
			EngineHost.Reset();
			initialised.SetValue(null, false);
			Directory.Delete(dir, true);
		}
	}

	// The road, the pacer's ribbon and cookies, and the gearbox, called directly where no race reaches them.

	// A looping ribbon turns about its own up, whatever its pitch or roll, so its up stays where it was.
	[Fact]
	public void TheLooperTurnsAboutItsOwnUp()
	{
		Quaternion tilted = Quaternion.Euler(30f, 0f, 20f);
		new Looper().IncrementPos(10f, Vector3.zero, tilted, out Vector3 pos, out Quaternion turned);
		Assert.True((turned * Vector3.up - tilted * Vector3.up).magnitude < 0.001f);
	}

	// A cookie respawns 300 from the road's centre at 0.9 along it, far from the world's origin too.
	[Fact]
	public void ACookieRespawnsBesideTheRoad()
	{
		EngineHost.Reset();
		mbRoadGen road = B.Go("Road", null, false).AddComponent<mbRoadGen>();
		mbRoadSeg[] segs = new mbRoadSeg[700];
		segs[0] = B.Add<mbRoadSeg>("Seg");
		segs[0].mPos = new Vector3(1000f, 0f, 5000f);
		segs[0].mOrient = Quaternion.identity;
		B.Set(road, "mSegs", segs);
		Main.mRoad = road;
		mbCookie cookie = B.Add<mbCookie>("Cookie");
		cookie.Respawn();
		Main.mRoad = null;

		Assert.Equal(300f, Vector3.Distance(cookie.transform.position, segs[0].mPos), 2);
	}

	// Reversing, the throttle drives the car back and engine braking (revs above the throttle's) holds it, as in a
	// forward gear.
	[Fact]
	public void EngineBrakingInReverseHoldsTheCarBack()
	{
		cSimpleEngine engine = new cSimpleEngine();
		engine.Init(1f, 1f);
		engine.SetBoostLevel(1f);
		cSimpleWheel wheel = new cSimpleWheel();
		B.Set(wheel, "mAxleRotSpd", -100f);
		cSimpleTransmission gearbox = new cSimpleTransmission();
		gearbox.Init(engine, 7);
		gearbox.AddDriveWheel(wheel);
		gearbox.SetClutch(1f);
		gearbox.SetReverse(true);
		float[] torque = new[] { 1f, 0f }.Select(throttle =>
		{
			engine.FixedUpdate(throttle);
			gearbox.FixedUpdate();
			return wheel.GetTorque();
		}).ToArray();

		Assert.True(torque[0] < 0f && torque[1] > 0f, string.Join(", ", torque));
	}

	// The road's replay record takes each frame at its segment index: one past its size is dropped (with a log
	// line), and a restart (index 0) rewinds it.
	[Fact]
	public void TheRoadRecordDropsAFramePastItsSizeAndRestarts()
	{
		EngineHost.Reset();
		mbReplayable.InitModule(1, 1f);
		mbReplayable.GatherReplayables();
		B.Add<mbReplayable>("Car").Register();
		mbReplayable.BeginRecording();
		mbRoadGen road = B.Go("Road", null, false).AddComponent<mbRoadGen>();
		MethodInfo add = typeof(mbRoadGen).GetMethod("ReplayAddFrame", BindingFlags.NonPublic | BindingFlags.Instance);
		object frame = Activator.CreateInstance(add.GetParameters()[0].ParameterType);
		foreach (int index in new[] { 9000, 0 })
		{
			frame.GetType().GetField("mSegIdx").SetValue(frame, index);
			add.Invoke(road, new[] { frame });
		}
		mbReplayable.EndRecording();

		Assert.Equal(1, B.Get<int>(road, "gNumFrames"));
	}
}
