/*
 * Checks that CheckForDemo marks the game as a demo by default, and not once
 * SteamApps.boughtForTests is set.
 */
using Steamworks;
using UnityEngine;
using Xunit;

// The platform's demo check: bought or not.
[Collection("Engine")]
public class LibsTests
{
	public LibsTests() { EngineHost.Reset(); }

	[Fact]
	public void GameIsADemoUnlessATestSaysItIsBought()
	{
		Main.CheckForDemo();
		Assert.True(Main.isDemo);
		// The finally clears the flag even if an assert fails, so later tests see a demo again.
		try
		{
			SteamApps.boughtForTests = true;
			Main.CheckForDemo();
			Assert.False(Main.isDemo);
		}
		finally { SteamApps.boughtForTests = false; }
	}
}
