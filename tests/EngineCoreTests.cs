using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class EngineCoreTests
{
	static readonly List<string> log = new List<string>();

	class Probe : MonoBehaviour
	{
		public Probe other;
		void Awake() { log.Add(name + ".Awake" + (other != null ? "+wired" : "")); }
		void OnEnable() { log.Add(name + ".OnEnable"); }
		void Start() { log.Add(name + ".Start"); }
		void Update() { log.Add(name + ".Update"); }
		void OnDisable() { log.Add(name + ".OnDisable"); }
		void OnDestroy() { log.Add(name + ".OnDestroy"); }
	}

	[Serializable] public class Part { public Transform at; }

	class Holder : MonoBehaviour
	{
		public Transform child, outside;
		public Part part;
		public List<Part> parts;
		public string label;
	}

	public EngineCoreTests() { EngineHost.Reset(); log.Clear(); }

	[Fact]
	public void SceneBuildDefersAwakeThenRunsStartBeforeUpdateAndDestroyAtFrameEnd()
	{
		Probe a = null;
		EngineHost.RegisterScene("Lifecycle", () =>
		{
			a = new GameObject("A").AddComponent<Probe>();
			var b = new GameObject("B").AddComponent<Probe>();
			b.other = a;   // wired by the builder before any Awake
			Assert.Empty(log);
		});
		EngineHost.LoadFirstScene("Lifecycle");
		Assert.Equal(new[] { "A.Awake", "B.Awake+wired", "A.OnEnable", "B.OnEnable" }, log);

		log.Clear();
		EngineHost.Frame();
		Assert.Equal(new[] { "A.Start", "B.Start", "A.Update", "B.Update" }, log);

		log.Clear();
		UnityEngine.Object.Destroy(a.gameObject);
		Assert.True(a != null);
		EngineHost.Frame();
		Assert.Equal(new[] { "A.Update", "B.Update", "A.OnDisable", "A.OnDestroy" }, log);
		Assert.True(a == null);
	}

	[Fact]
	public void InstantiatePointsReferencesInsideTheCopyAtTheClones()
	{
		var outside = new GameObject("Outside").transform;
		var root = new GameObject("Car");
		var wheel = new GameObject("Wheel").transform;
		wheel.SetParent(root.transform);
		var h = root.AddComponent<Holder>();
		Assert.Equal("", h.label);
		Assert.NotNull(h.part);
		h.child = wheel; h.outside = outside; h.part.at = wheel; h.parts.Add(new Part { at = wheel });

		var copy = UnityEngine.Object.Instantiate(h, new Vector3(5, 0, 0), Quaternion.identity);

		Assert.Equal("Car(Clone)", copy.name);
		Assert.Same(copy.transform.Find("Wheel"), copy.child);
		Assert.Same(copy.child, copy.part.at);
		Assert.NotSame(h.part, copy.part);
		Assert.Same(copy.child, copy.parts[0].at);
		Assert.Same(outside, copy.outside);
		Assert.Same(wheel, h.part.at);
	}

	[Fact]
	public void ChildWorldPositionFollowsRotatedScaledParent()
	{
		var parent = new GameObject("P").transform;
		parent.position = new Vector3(10, 0, 0);
		parent.rotation = Quaternion.Euler(0, 90, 0);
		parent.localScale = new Vector3(2, 2, 2);
		var child = new GameObject("C").transform;
		child.SetParent(parent, false);
		child.localPosition = new Vector3(0, 0, 1);

		Assert.True(Vector3.Distance(new Vector3(12, 0, 0), child.position) < 1e-4f);
		Assert.True(Vector3.Distance(Vector3.right, child.forward) < 1e-4f);
		var p = new Vector3(3, -4, 7);
		Assert.True(Vector3.Distance(p, child.TransformPoint(child.InverseTransformPoint(p))) < 1e-4f);

		child.SetParent(null, true);
		Assert.True(Vector3.Distance(new Vector3(12, 0, 0), child.position) < 1e-4f);
		Assert.Equal(new Vector3(2, 2, 2), child.localScale);
	}

	[Fact]
	public void PlayerPrefsSurviveARestart()
	{
		string file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
		string old = EngineHost.PlayerPrefsFile;
		EngineHost.PlayerPrefsFile = file;
		try
		{
			PlayerPrefs.SetInt("laps", 3);
			PlayerPrefs.SetFloat("volume", 0.5f);
			PlayerPrefs.SetString("name", "Ann");
			EngineHost.Reset();
			Assert.Equal(3, PlayerPrefs.GetInt("laps"));
			Assert.Equal(0.5f, PlayerPrefs.GetFloat("volume"));
			Assert.Equal("Ann", PlayerPrefs.GetString("name"));
			Assert.Equal(0, PlayerPrefs.GetInt("volume"));
			Assert.False(PlayerPrefs.HasKey("missing"));
		}
		finally { EngineHost.PlayerPrefsFile = old; File.Delete(file); }
	}

	[Fact]
	public void JsonUtilityReadsRaceTablesWithTheEngineFieldRules()
	{
		var races = JsonUtility.FromJson<RaceEvent.raceContainer>(
			"{\"c\":[{\"id\":2,\"raceClass\":\"Standard\",\"pacerSpeed\":0.9,\"allowedPickups\":[\"Mine\"],"
			+ "\"roadEmissiveStart\":{\"r\":0,\"g\":0.6,\"b\":1,\"a\":1},\"_pacer\":{\"id\":7}}]}");
		var r = races.c[0];
		Assert.Equal(2, r.id);
		Assert.Equal(0.9f, r.pacerSpeed);
		Assert.Equal(1f, r.rubberBand);          // absent: keeps its initialiser
		Assert.Equal(new[] { "Mine" }, r.allowedPickups);
		Assert.Equal(0.6f, r.roadEmissiveStart.g);
		Assert.Null(r.GetPacer());               // private field: never read

		Assert.Equal("{}", JsonUtility.ToJson(new RaceEvent.tRacePlacings()));
		var state = new RaceEvent.statesContainer { c = new[] { new RaceEvent.tEventState { id = "e1", numPlays = 2 } } };
		var back = JsonUtility.FromJson<RaceEvent.statesContainer>(JsonUtility.ToJson(state));
		Assert.Equal("e1", back.c[0].id);
		Assert.Equal(2, back.c[0].numPlays);
		Assert.Empty(back.c[0].placings);
	}
}
