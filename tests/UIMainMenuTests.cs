/*
 * Runs UIMainMenu.LoadCarPrefabs and checks what it fills: eight car ids in order, one racer
 * template each, the lookup by id sharing the list's entries, the categories, and base upgrades
 * each found in the upgrade list for that car.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class UIMainMenuTests
{
	public UIMainMenuTests() { EngineHost.Reset(); }

	[Fact]
	public void CarListLoadsEveryCarInOrderWithItsTemplateAndBaseUpgradesFromTheUpgradeList()
	{
		GameObject globalGo = new GameObject("Global");
		// The object is inactive, so adding mbGlobal runs no Awake before LoadCarPrefabs uses it.
		globalGo.SetActive(false);
		Main.mGlobal = globalGo.AddComponent<mbGlobal>();
		UIMainMenu menu = new GameObject("MainMenu").AddComponent<UIMainMenu>();

		menu.LoadCarPrefabs();

		string[] ids = { "Morris1", "aSpaceMorris", "Jaguar", "Jaguar_Space", "Racer", "Racer_Space", "Triumph", "SpaceTriumph" };
		Assert.Equal(ids, Main.gCarList.Select(c => c.mCarID));
		Assert.Equal(ids.Length, Main.mGlobal.mRacerTemplate.Count);
		// Index 5 is Racer_Space, and Same shows that the lookup and the list hold one object.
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
