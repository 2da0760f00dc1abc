using System.Reflection;
using Steamworks;
using UnityEngine;
using Xunit;

// The platform calls: workshop publish, cloud copy, the demo check.
[Collection("Engine")]
public class LibsTests
{
	public LibsTests() { EngineHost.Reset(); }

	static ulong PublishedId(WorkshopTest workshop) => ((PublishedFileId_t)typeof(WorkshopTest)
		.GetField("m_PublishedFileId", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(workshop)).m_PublishedFileId;

	[Fact]
	public void WorkshopPublishFailsForAFileTheCloudLacksAndSucceedsForAHeldOne()
	{
		SteamCloudManager.Delete("message.dat");
		var missing = new GameObject("Workshop").AddComponent<WorkshopTest>();
		EngineHost.Frame();   // Start publishes
		SteamAPI.RunCallbacks();
		Assert.Equal(0UL, PublishedId(missing));

		SteamCloudManager.Save("message.dat", "hello");
		var held = new GameObject("Workshop").AddComponent<WorkshopTest>();
		EngineHost.Frame();
		Assert.Equal(0UL, PublishedId(held));   // not before the callbacks run
		SteamAPI.RunCallbacks();
		Assert.NotEqual(0UL, PublishedId(held));
		SteamCloudManager.Delete("message.dat");
	}

	[Fact]
	public void CloudCopyIsWrittenReadBackAndDeleted()
	{
		Assert.Null(SteamCloudManager.Load("LibsProfile"));
		SteamCloudManager.Save("LibsProfile", "{\"cars\":[\"é\"]}");
		Assert.Equal("{\"cars\":[\"é\"]}", SteamCloudManager.Load("LibsProfile"));
		SteamCloudManager.Delete("LibsProfile");
		Assert.Null(SteamCloudManager.Load("LibsProfile"));
	}

	[Fact]
	public void GameIsADemoUnlessATestSaysItIsBought()
	{
		Main.CheckForDemo();
		Assert.True(Main.isDemo);
		try
		{
			SteamApps.boughtForTests = true;
			Main.CheckForDemo();
			Assert.False(Main.isDemo);
		}
		finally { SteamApps.boughtForTests = false; }
	}
}
