using UnityEngine;
using Xunit;

// The rules of Main that the garage and the race rest on and no run through the host shows.
public class MainTests
{
	// A jetcar counts its wheels as tier 3 (mbGarage): past the top tier it is still class A.
	[Fact]
	public void AJetcarWithEveryTierIsClassA()
	{
		Assert.Equal("A", Main.GetCarClass(2, 3, 2));
	}

	[Fact]
	public void AIUpgradesComeFromTheAskedClass()
	{
		// An inactive object gets no Awake, so mbGlobal's start-up (the whole scene's) does not run.
		var go = new GameObject("Global");
		go.SetActive(false);
		mbGlobal global = go.AddComponent<mbGlobal>();
		JsonUtility.FromJsonOverwrite("{\"AClassUpgrades\":[333],\"BClassUpgrades\":[332,323]}", global.variables.classUpgrades);
		Main.mGlobal = global;

		int[] upgrades = Main.GetAIUpgrades("B", 9);
		Assert.Equal(9, upgrades.Length);
		Assert.All(upgrades, u => Assert.Contains(u, new[] { 332, 323 }));
		Assert.All(Main.GetAIUpgrades("A", 2), u => Assert.Equal(333, u));
	}
}
