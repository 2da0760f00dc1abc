using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DataTests
{
	[Fact]
	public void RaceEventLoadsEveryTableAndResolvesEachEventsRaceClassPacerAndRules()
	{
		GameObject classes = new GameObject("RaceClasses");
		foreach (string name in new[] { "Standard", "LowGravity" })
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(classes.transform);
			child.AddComponent<mbRaceClass>();
		}
		// RaceEvent loads once per process; clear its flag so this load is the one checked.
		typeof(RaceEvent).GetField("gModuleInitialised", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		TextWriter output = Console.Out, errors = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		Console.SetError(log);
		try { RaceEvent.InitialiseModule(); }
		finally { Console.SetOut(output); Console.SetError(errors); }

		Assert.DoesNotContain("Error", log.ToString());
		string[] ids = { "Banger", "Sports", "Weapons", "WeaponsWar", "ClosedClass", "OpenClass", "Cosmic",
			"DragRace", "JetcarRace", "Demo", "Weapons_Demo", "CrazyStock", "Halloween" };
		Assert.Equal(ids.Length, RaceEvent.NumEvents());
		for (int i = 0; i < ids.Length; i++)
		{
			RaceEvent.tEventDef def = RaceEvent.GetDefById(i);
			Assert.Equal(ids[i], def.id);
			Assert.NotNull(def.GetRules());
			Assert.NotNull(def.GetRaceClass());
			Assert.NotNull(def.GetPacerType());
		}
		RaceEvent.gUseAttractEvent = true;
		Assert.Equal("Banger", RaceEvent.GetCurrentEventDef().id); // event 0 is the attract event
	}

	[Fact]
	public void AddingACarFitsTheLastOwnedPartOfEachTypeInTheUpgradeList()
	{
		SaveManager.CCSave save = new SaveManager.CCSave();
		foreach (string id in new[] { "MorrisChassis_0", "MorrisEngine_0", "MorrisEngine_1", "MorrisWheels_0", "JaguarEngine_2" })
		{
			save.AddUpgrade(id);
		}
		save.AddCar(0, "Morris1");

		string[] parts = save.GetSelectedUpgrades(0, "Morris1");
		Assert.Equal("MorrisChassis_0", parts[0]);
		Assert.Equal("MorrisEngine_1", parts[1]);
		Assert.Equal("MorrisWheels_0", parts[2]);
		Assert.Null(parts[3]);
	}
}
