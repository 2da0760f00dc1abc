using UnityEngine;
using Xunit;

// Main keeps static state, so its rules are checked in one class (run one after another).
public class MainTests
{
	static mbGlobal InactiveGlobal()
	{
		// An inactive object gets no Awake, so mbGlobal's start-up (the whole scene's) does not run.
		var go = new GameObject("Global");
		go.SetActive(false);
		return go.AddComponent<mbGlobal>();
	}

	[Fact]
	public void CarClassGoesFromGWithNoUpgradesToAWithEveryTier()
	{
		Assert.Equal("G", Main.GetCarClass(0, 0, 0));
		Assert.Equal("F", Main.GetCarClass(0, 1, 0));
		Assert.Equal("D", Main.GetCarClass(1, 1, 1));
		Assert.Equal("B", Main.GetCarClass(2, 2, 1));
		Assert.Equal("A", Main.GetCarClass(2, 2, 2));
		// A jetcar counts its wheels as tier 3: past the top still gives A.
		Assert.Equal("A", Main.GetCarClass(2, 3, 2));
	}

	[Fact]
	public void HumanPlayersAreTheLocalOnesAndRemoteOnesOnlyWhenAsked()
	{
		Main.gPlayerInfo = new[] { new PlayerInfo(), new PlayerInfo(), new PlayerInfo() };
		Main.gPlayerInfo[0].locallyControlled = true;
		Main.gPlayerInfo[1].remotelyControlled = true;

		Assert.True(Main.IsHumanPlayer(0));
		Assert.True(Main.IsHumanPlayer(0, false));
		Assert.False(Main.IsHumanPlayer(1));
		Assert.True(Main.IsHumanPlayer(1, true));
		Assert.False(Main.IsHumanPlayer(2, true));
		Assert.False(Main.IsHumanPlayer(-1));
		Assert.False(Main.IsHumanPlayer(3, true));
	}

	[Fact]
	public void SetCCKeepsTheGlobalCcTypeInStep()
	{
		mbGlobal global = InactiveGlobal();
		Main.mGlobal = global;

		Main.SetCC(100);
		Assert.Equal(100, Main.ccLevel);
		Assert.Equal(mbGlobal.CcInfo.CcType.cc100, global.variables.currentCC);
		Main.SetCC(150);
		Assert.Equal(mbGlobal.CcInfo.CcType.cc150, global.variables.currentCC);
		Main.SetCC(50);
		Assert.Equal(mbGlobal.CcInfo.CcType.cc50, global.variables.currentCC);
	}

	[Fact]
	public void AIUpgradesComeFromTheAskedClass()
	{
		mbGlobal global = InactiveGlobal();
		JsonUtility.FromJsonOverwrite("{\"AClassUpgrades\":[333],\"BClassUpgrades\":[332,323]}", global.variables.classUpgrades);
		Main.mGlobal = global;

		int[] upgrades = Main.GetAIUpgrades("B", 9);
		Assert.Equal(9, upgrades.Length);
		Assert.All(upgrades, u => Assert.Contains(u, new[] { 332, 323 }));
		Assert.All(Main.GetAIUpgrades("A", 2), u => Assert.Equal(333, u));
	}
}
