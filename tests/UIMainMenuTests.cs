using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[Collection("Engine")]
public class UIMainMenuTests
{
	static readonly List<Main.eScreens> seenOnEnable = new List<Main.eScreens>();

	class ScreenProbe : MonoBehaviour
	{
		public UIMainMenu menu;
		void OnEnable() { seenOnEnable.Add(menu.GetCurrentScreen()); }
	}

	public UIMainMenuTests() { EngineHost.Reset(); seenOnEnable.Clear(); }

	static UIMainMenu MakeMenu(out Dictionary<Main.eScreens, GameObject> panels)
	{
		UIMainMenu menu = new GameObject("MainMenu").AddComponent<UIMainMenu>();
		menu.events = new GameObject("EventSystem").AddComponent<EventSystem>();
		menu.readyWarning = new GameObject("ReadyWarning");
		panels = new Dictionary<Main.eScreens, GameObject>();
		List<UIMainMenu.tScreen> screens = new List<UIMainMenu.tScreen>();
		foreach (Main.eScreens s in new[] { Main.eScreens.AttractScreen, Main.eScreens.MainMenuScreen, Main.eScreens.CarSelectScreen, Main.eScreens.OptionsScreen })
		{
			GameObject panel = new GameObject(s.ToString());
			panel.SetActive(false);
			panels[s] = panel;
			screens.Add(new UIMainMenu.tScreen { screen = s, panel = panel });
		}
		menu.screens = screens.ToArray();
		Main.currentHumanPlayerCount = 0;
		return menu;
	}

	[Fact]
	public void ScreensShowOneAtATimeAndBackWalksTheHistory()
	{
		UIMainMenu menu = MakeMenu(out Dictionary<Main.eScreens, GameObject> panels);
		panels[Main.eScreens.CarSelectScreen].AddComponent<ScreenProbe>().menu = menu;

		menu.SetCurrentScreen("AttractScreen");
		menu.SetCurrentScreen("MainMenuScreen");
		menu.SetCurrentScreen("CarSelectScreen");
		// The panel's OnEnable already reads the new screen.
		Assert.Equal(new[] { Main.eScreens.CarSelectScreen }, seenOnEnable);
		Assert.Equal(new[] { Main.eScreens.CarSelectScreen }, panels.Where(p => p.Value.activeSelf).Select(p => p.Key));

		menu.SetCurrentScreen("OptionsScreen");
		menu.GoBackAScreen();
		Assert.Equal(Main.eScreens.CarSelectScreen, menu.GetCurrentScreen());
		menu.GoBackAScreen();
		Assert.Equal(Main.eScreens.MainMenuScreen, menu.GetCurrentScreen());
		Assert.False(panels[Main.eScreens.CarSelectScreen].activeSelf);
		menu.GoBackAScreen();
		menu.GoBackAScreen();
		Assert.Equal(Main.eScreens.AttractScreen, menu.GetCurrentScreen());
		Assert.True(panels[Main.eScreens.AttractScreen].activeSelf);
	}

	[Fact]
	public void GoingToAScreenInTheHistoryGoesBackToIt()
	{
		UIMainMenu menu = MakeMenu(out _);
		menu.SetCurrentScreen("AttractScreen");
		menu.SetCurrentScreen("MainMenuScreen");
		menu.SetCurrentScreen("CarSelectScreen");
		menu.SetCurrentScreen("OptionsScreen");
		menu.SetCurrentScreen("MainMenuScreen");

		menu.GoBackAScreen();
		Assert.Equal(Main.eScreens.AttractScreen, menu.GetCurrentScreen());
	}

	// J3 and J4 through the host: attract, main menu, the career story, a keyboard player joins and must
	// be ready to start, the pre-race garage, events (Back returns to the garage), the race, pause and
	// resume, and quit to attract.
	[Fact]
	public void TheMenuPathRunsFromAttractToARaceWithBackPauseAndQuit()
	{
		string output = HostRun.Run(string.Join("\n",
			"frames 135", "press Return", "press Return", "frames 3", "press Return", "frames 2", "press Return", "frames 3",
			"press Return", "press Return", "screen", "press Space", "press Return", "frames 20", "press Return", "frames 5", "screen",
			"press C", "frames 20", "screen", "press Return", "frames 10", "press Return", "frames 10", "screen",
			"press Escape", "screen", "press Escape", "screen", "press Escape", "click Quit", "screen", ""));

		string[] screens = output.Split('\n').Where(l => l.StartsWith("screens:")).ToArray();
		Assert.Equal(new[] { "CarSelectScreen", "EventsScreen", "GarageScreen", "RaceScreen", "EscapeScreen", "RaceScreen", "AttractScreen" },
			screens.Select(l => l.Substring("screens:".Length).Trim()));
		string carSelect = output.Split("> screen")[1];
		Assert.Contains("P1Car: Morris", carSelect);
		Assert.Contains("WarningText:", carSelect);
	}

	[Fact]
	public void CarListLoadsEveryCarInOrderWithItsTemplateAndBaseUpgradesFromTheUpgradeList()
	{
		GameObject globalGo = new GameObject("Global");
		globalGo.SetActive(false);
		Main.mGlobal = globalGo.AddComponent<mbGlobal>();
		UIMainMenu menu = new GameObject("MainMenu").AddComponent<UIMainMenu>();

		menu.LoadCarPrefabs();

		string[] ids = { "Morris1", "aSpaceMorris", "Jaguar", "Jaguar_Space", "Racer", "Racer_Space", "Triumph", "SpaceTriumph" };
		Assert.Equal(ids, Main.gCarList.Select(c => c.mCarID));
		Assert.Equal(ids.Length, Main.mGlobal.mRacerTemplate.Count);
		Assert.Same(Main.gCarList[5], Main.gCarPrefabs["Racer_Space"]);
		Assert.Equal("jetcar", Main.gCarPrefabs["Racer_Space"].mCategory);
		Assert.Equal("car", Main.gCarPrefabs["Morris1"].mCategory);

		mbGarageNew.UpgradeList upgrades = JsonUtility.FromJson<mbGarageNew.UpgradeList>(Resources.Load<TextAsset>("Upgrades/UpgradeList").text);
		foreach (Main.tCarPrefab car in Main.gCarList)
		{
			Assert.NotEmpty(car.baseUpgrades);
			foreach (string id in car.baseUpgrades)
				Assert.Contains(upgrades.upgrades, u => u.id == id && u.cars.Contains(car.mCarID));
		}
	}
}
