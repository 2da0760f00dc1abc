/*
 * Links a cheat menu of UI toggles to the shared save. The toggles show which cars, upgrades and
 * cups are unlocked at the current cc level, and flipping one writes the change back.
 * ApplyInfoFromSave pushes the save into the three nested toggle groups. Each group clears its
 * toggles, picks the CCSave for Main.ccLevel and ticks the entries listed there. AddCar,
 * AddUpgrade and AddCup go the other way, adding or removing the entry named after the toggle's
 * GameObject. The updateWithToggles flag keeps the two directions apart.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveManagerUIHook : MonoBehaviour {
	/// <summary>
	/// Starts false, so AddCar, AddUpgrade and AddCup ignore every call until ApplyInfoFromSave has
	/// finished at least once. It is held false while toggles are being set from the save, so that
	/// refresh is not written back as player edits.
	/// </summary>
	bool updateWithToggles;

	/// <summary>
	/// Groups the three toggle sets so they can be assigned in the inspector under one field.
	/// ApplyInfoFromSave dereferences all three, so each must be filled in.
	/// </summary>
	[System.Serializable]

	class CheatMenu {
		public CarUnlocks carUnlocks;
		public UpgradeUnlocks upgradeUnlocks;
		public RaceUnlocks raceUnlocks;
	}

	[SerializeField] CheatMenu cheatMenu;

	/// <summary>
	/// Holds one toggle per cup and mirrors the cup list stored for the current cc level.
	/// </summary>
	[System.Serializable]
	class RaceUnlocks {
		[SerializeField] Toggle bangerToggle;
		[SerializeField] Toggle sportsToggle;
		[SerializeField] Toggle weaponsToggle;
		[SerializeField] Toggle weaponsWarToggle;
		[SerializeField] Toggle closedClassToggle;
		[SerializeField] Toggle openClassToggle;
		[SerializeField] Toggle cosmicToggle;
		[SerializeField] Toggle dragRaceToggle;
		[SerializeField] Toggle jetcarRaceToggle;
		[SerializeField] Toggle demoRaceToggle;
		[SerializeField] Toggle demoWeaponsRaceToggle;
		[SerializeField] Toggle crazyStockToggle;
		[SerializeField] Toggle halloweenToggle;





		public void ApplyFromSave (SaveManager.GameSave gameSave) {
			// Clearing first means a cup missing from this level's save shows unticked, rather
			// than keeping the tick from a previously shown level.
			TurnOffAllToggles ();

			SaveManager.CCSave ccSave = null;
			// Only 50, 100 and 150 select a save. Any other ccLevel leaves ccSave null, so every
			// cup toggle stays off.
			switch (Main.ccLevel) {

			case 50:
				ccSave = gameSave.cc50;
				break;

			case 100:
				ccSave = gameSave.cc100;
				break;

			case 150:
				ccSave = gameSave.cc150;
				break;
			}

			if (ccSave != null) {
				// A null cup string is skipped, and a name matching no case is ignored. For
				// example, at cc 100 with cups "Banger" and "Demo" stored, only bangerToggle and
				// demoRaceToggle end up on.
				for (int i = 0; i < ccSave.NumCups; ++i) {
					string cup = ccSave.GetCup (i);
					if (cup != null) {
						// The match is exact and case-sensitive. These strings must equal the
						// names AddCup stores, which are the cup toggles' GameObject names, or a
						// saved cup will not show after a refresh.
						switch (cup) {
						case "Banger":
							bangerToggle.isOn = true;
							break;
						case "Sports":
							sportsToggle.isOn = true;
							break;
						case "Weapons":
							weaponsToggle.isOn = true;
							break;
						case "WeaponsWar":
							weaponsWarToggle.isOn = true;
							break;
						case "ClosedClass":
							closedClassToggle.isOn = true;
							break;
						case "OpenClass":
							openClassToggle.isOn = true;
							break;
						case "Cosmic":
							cosmicToggle.isOn = true;
							break;
						case "DragRace":
							dragRaceToggle.isOn = true;
							break;
						case "JetcarRace":
							jetcarRaceToggle.isOn = true;
							break;
						case "Demo":
							demoRaceToggle.isOn = true;
							break;
						case "Weapons_Demo":
							demoWeaponsRaceToggle.isOn = true;
							break;
						case "CrazyStock":
							crazyStockToggle.isOn = true;
							break;
						case "Halloween":
							halloweenToggle.isOn = true;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Every toggle field must be assigned in the inspector; an empty one throws here and stops
		/// the whole refresh.
		/// </summary>
		void TurnOffAllToggles () {

			bangerToggle.isOn = false;
			sportsToggle.isOn = false;
			weaponsToggle.isOn = false;
			weaponsWarToggle.isOn = false;
			closedClassToggle.isOn = false;
			openClassToggle.isOn = false;
			cosmicToggle.isOn = false;
			dragRaceToggle.isOn = false;
			jetcarRaceToggle.isOn = false;
			demoRaceToggle.isOn = false;
			demoWeaponsRaceToggle.isOn = false;
			crazyStockToggle.isOn = false;
			halloweenToggle.isOn = false;
		}

	}

	/// <summary>
	/// Holds one toggle per car. Unlike upgrades, cars are ticked through these fields by a fixed
	/// id-to-toggle mapping.
	/// </summary>
	[System.Serializable]
	class CarUnlocks {
		[SerializeField] Toggle racerToggle;
		[SerializeField] Toggle jaguarToggle;
		[SerializeField] Toggle triumphToggle;

		[SerializeField] Toggle spaceRacerToggle;
		[SerializeField] Toggle spaceMorrisToggle;
		[SerializeField] Toggle spaceJaguarToggle;
		[SerializeField] Toggle spaceTriumphToggle;

		private SaveManagerUIHook main;

		public void ApplyFromSave (SaveManager.GameSave gameSave) {
			// Clears all car toggles so that cars absent from the selected save, or every car when
			// ccLevel is not 50, 100 or 150, appear locked.
			TurnOffAllToggles ();

			SaveManager.CCSave ccSave = null;
			switch (Main.ccLevel) {

			case 50:
				ccSave = gameSave.cc50;
				break;

			case 100:
				ccSave = gameSave.cc100;
				break;

			case 150:
				ccSave = gameSave.cc150;
				break;
			}

			if (ccSave != null) {
				// The result of GetCar(i) is dereferenced directly; only a null id is skipped. Ids
				// with no matching case are ignored.
				for (int i = 0; i < ccSave.NumCars; ++i) {
					string id = ccSave.GetCar (i).id;
					if (id != null) {
						// The ids follow more than one pattern, such as "Racer_Space" beside
						// "SpaceTriumph", so each case must copy the stored id exactly. AddCar
						// stores the toggle's GameObject name, so that name must equal one of
						// these ids to survive a refresh.
						switch (id) {
						case "Racer_Space":
							spaceRacerToggle.isOn = true;
							break;
						case "aSpaceMorris":
							spaceMorrisToggle.isOn = true;
							break;
						case "Jaguar":
							jaguarToggle.isOn = true;
							break;
						case "Jaguar_Space":
							spaceJaguarToggle.isOn = true;
							break;
						case "Racer":
							racerToggle.isOn = true;
							break;
						case "SpaceTriumph":
							spaceTriumphToggle.isOn = true;
							break;
						case "Triumph":
							triumphToggle.isOn = true;
							break;
						}
					}
				}
			}
		}

		void TurnOffAllToggles () {
			spaceRacerToggle.isOn = false;
			spaceMorrisToggle.isOn = false;
			jaguarToggle.isOn = false;
			spaceJaguarToggle.isOn = false;
			racerToggle.isOn = false;
			spaceTriumphToggle.isOn = false;
			triumphToggle.isOn = false;
		}

		public void SetMain (SaveManagerUIHook input) {
			main = input;
		}

	}

	/// <summary>
	/// These fields are used only to clear the upgrade toggles. Ticking is done by searching the
	/// scene by name, so each field's toggle must also carry the matching GameObject name to be
	/// ticked.
	/// </summary>
	[System.Serializable]
	class UpgradeUnlocks {
		

		[SerializeField] Toggle MorrisChassis_0;
		[SerializeField] Toggle MorrisEngine_0;
		[SerializeField] Toggle MorrisEngine_1;
		[SerializeField] Toggle MorrisEngine_2;
		[SerializeField] Toggle MorrisWheels_0;
		[SerializeField] Toggle MorrisWheels_1;
		[SerializeField] Toggle MorrisWheels_2;

		[SerializeField] Toggle RacerChassis_0;
		[SerializeField] Toggle RacerEngine_0;
		[SerializeField] Toggle RacerEngine_1;
		[SerializeField] Toggle RacerEngine_2;
		[SerializeField] Toggle RacerWheels_0;
		[SerializeField] Toggle RacerWheels_1;
		[SerializeField] Toggle RacerWheels_2;

		[SerializeField] Toggle JaguarChassis_0;
		[SerializeField] Toggle JaguarEngine_0;
		[SerializeField] Toggle JaguarEngine_1;
		[SerializeField] Toggle JaguarEngine_2;
		[SerializeField] Toggle JaguarWheels_0;
		[SerializeField] Toggle JaguarWheels_1;
		[SerializeField] Toggle JaguarWheels_2;

		[SerializeField] Toggle TriumphChassis_0;
		[SerializeField] Toggle TriumphEngine_0;
		[SerializeField] Toggle TriumphEngine_1;
		[SerializeField] Toggle TriumphEngine_2;
		[SerializeField] Toggle TriumphWheels_0;
		[SerializeField] Toggle TriumphWheels_1;
		[SerializeField] Toggle TriumphWheels_2;

		[SerializeField] Toggle SpaceRacerChassis_0;
		[SerializeField] Toggle SpaceRacerChassis_1;
		[SerializeField] Toggle SpaceRacerEngine_0;
		[SerializeField] Toggle SpaceRacerEngine_1;
		[SerializeField] Toggle SpaceRacerEngine_2;
		[SerializeField] Toggle SpaceRacerWheels_0;
		[SerializeField] Toggle SpaceRacerWheels_1;
		[SerializeField] Toggle SpaceRacerWheels_2;

		[SerializeField] Toggle SpaceMorrisChassis_0;
		[SerializeField] Toggle SpaceMorrisEngine_0;
		[SerializeField] Toggle SpaceMorrisEngine_1;
		[SerializeField] Toggle SpaceMorrisEngine_2;
		[SerializeField] Toggle SpaceMorrisWheels_0;
		[SerializeField] Toggle SpaceMorrisWheels_1;
		[SerializeField] Toggle SpaceMorrisWheels_2;

		[SerializeField] Toggle SpaceJaguarChassis_0;
		[SerializeField] Toggle SpaceJaguarEngine_0;
		[SerializeField] Toggle SpaceJaguarEngine_1;
		[SerializeField] Toggle SpaceJaguarEngine_2;
		[SerializeField] Toggle SpaceJaguarWheels_0;
		[SerializeField] Toggle SpaceJaguarWheels_1;
		[SerializeField] Toggle SpaceJaguarWheels_2;

		[SerializeField] Toggle SpaceTriumphChassis_0;
		[SerializeField] Toggle SpaceTriumphEngine_0;
		[SerializeField] Toggle SpaceTriumphEngine_1;
		[SerializeField] Toggle SpaceTriumphEngine_2;
		[SerializeField] Toggle SpaceTriumphWheels_0;
		[SerializeField] Toggle SpaceTriumphWheels_1;
		[SerializeField] Toggle SpaceTriumphWheels_2;






		public void ApplyFromSave (SaveManager.GameSave gameSave) {
			// Resets every listed upgrade toggle before ticking, so upgrades not saved for the
			// selected level read as off.
			TurnOffAllToggles ();

			SaveManager.CCSave ccSave = null;

			switch (Main.ccLevel) {

			case 50:
				ccSave = gameSave.cc50;
				break;

			case 100:
				ccSave = gameSave.cc100;
				break;

			case 150:
				ccSave = gameSave.cc150;
				break;
			}

			if (ccSave != null) {
				// If ccLevel selects no save, the loop is skipped and every upgrade toggle stays
				// cleared.
				for (int i = 0; i < ccSave.NumUpgrades; ++i) {
					string upgrade = ccSave.GetUpgrade (i);

					// For each saved upgrade, every active Toggle in the scene is scanned and
					// ticked when its GameObject name equals the upgrade string. The cost is the
					// number of upgrades times the number of toggles. An upgrade string matching
					// no toggle name changes nothing.
					foreach (Toggle toggle in FindObjectsOfType<Toggle>()) {
						if (toggle.name == upgrade)
							toggle.isOn = true;
					}
				}
			}
		}

		void TurnOffAllToggles () {
			
			MorrisChassis_0.isOn = false;
			MorrisEngine_0.isOn = false;
			MorrisEngine_1.isOn = false;
			MorrisEngine_2.isOn = false;
			MorrisWheels_0.isOn = false;
			MorrisWheels_1.isOn = false;
			MorrisWheels_2.isOn = false;

			RacerChassis_0.isOn = false;
			RacerEngine_0.isOn = false;
			RacerEngine_1.isOn = false;
			RacerEngine_2.isOn = false;
			RacerWheels_0.isOn = false;
			RacerWheels_1.isOn = false;
			RacerWheels_2.isOn = false;

			JaguarChassis_0.isOn = false;
			JaguarEngine_0.isOn = false;
			JaguarEngine_1.isOn = false;
			JaguarEngine_2.isOn = false;
			JaguarWheels_0.isOn = false;
			JaguarWheels_1.isOn = false;
			JaguarWheels_2.isOn = false;

			TriumphChassis_0.isOn = false;
			TriumphEngine_0.isOn = false;
			TriumphEngine_1.isOn = false;
			TriumphEngine_2.isOn = false;
			TriumphWheels_0.isOn = false;
			TriumphWheels_1.isOn = false;
			TriumphWheels_2.isOn = false;

			SpaceRacerChassis_0.isOn = false;
			SpaceRacerChassis_1.isOn = false;
			SpaceRacerEngine_0.isOn = false;
			SpaceRacerEngine_1.isOn = false;
			SpaceRacerEngine_2.isOn = false;
			SpaceRacerWheels_0.isOn = false;
			SpaceRacerWheels_1.isOn = false;
			SpaceRacerWheels_2.isOn = false;

			SpaceMorrisChassis_0.isOn = false;
			SpaceMorrisEngine_0.isOn = false;
			SpaceMorrisEngine_1.isOn = false;
			SpaceMorrisEngine_2.isOn = false;
			SpaceMorrisWheels_0.isOn = false;
			SpaceMorrisWheels_1.isOn = false;
			SpaceMorrisWheels_2.isOn = false;

			SpaceJaguarChassis_0.isOn = false;
			SpaceJaguarEngine_0.isOn = false;
			SpaceJaguarEngine_1.isOn = false;
			SpaceJaguarEngine_2.isOn = false;
			SpaceJaguarWheels_0.isOn = false;
			SpaceJaguarWheels_1.isOn = false;
			SpaceJaguarWheels_2.isOn = false;

			SpaceTriumphChassis_0.isOn = false;
			SpaceTriumphEngine_0.isOn = false;
			SpaceTriumphEngine_1.isOn = false;
			SpaceTriumphEngine_2.isOn = false;
			SpaceTriumphWheels_0.isOn = false;
			SpaceTriumphWheels_1.isOn = false;
			SpaceTriumphWheels_2.isOn = false;
		}

	}

	void Awake () {
	}

	/// <summary>
	/// The Text content must parse as a plain integer such as "150"; anything else makes int.Parse
	/// throw before the cc level changes. After the change, all toggles are redrawn from that
	/// level's save.
	/// </summary>
	public void SetCC (Text cc) {
		Main.SetCC (int.Parse (cc.text));
		ApplyInfoFromSave ();
	}

	public void GoWithCloudSave () {
		SaveManager.gameSave.LoadFromCloud ();
	}

	public void GoWithLocalSave () {
		SaveManager.gameSave.LoadFromLocal ();
	}

	/// <summary>
	/// The toggle's GameObject name is the car id that gets saved. A new car is added with
	/// Main.playerEditingCar under the current cc level, and unticking removes it from that level
	/// only.
	/// </summary>
	public void AddCar (Toggle carToggle) {
		if (updateWithToggles) {
			if (carToggle.isOn)
				SaveManager.gameSave.AddCar (Main.playerEditingCar, Main.ccLevel, carToggle.name);
			else
				SaveManager.gameSave.RemoveCar (Main.ccLevel, carToggle.name);
		}
	}

	/// <summary>
	/// The toggle's GameObject name becomes the upgrade string, which is the same name
	/// UpgradeUnlocks searches for when refreshing.
	/// </summary>
	public void AddUpgrade (Toggle upgradeToggle) {
		if (updateWithToggles) {
			if (upgradeToggle.isOn)
				SaveManager.gameSave.AddUpgrade (Main.ccLevel, upgradeToggle.name);
			else
				SaveManager.gameSave.RemoveUpgrade (Main.ccLevel, upgradeToggle.name);
		}
	}

	/// <summary>
	/// The toggle's GameObject name becomes the cup string, which must match a case in RaceUnlocks
	/// to be shown ticked again after a refresh.
	/// </summary>
	public void AddCup (Toggle cupToggle) {
		if (updateWithToggles) {
			if (cupToggle.isOn)
				SaveManager.gameSave.AddCup (Main.ccLevel, cupToggle.name);
			else
				SaveManager.gameSave.RemoveCup (Main.ccLevel, cupToggle.name);
		}
	}

	/// <summary>
	/// If any ApplyFromSave throws, for example on an unassigned toggle, the flag is left false and
	/// later toggle changes are no longer saved.
	/// </summary>
	public void ApplyInfoFromSave () {
		updateWithToggles = false;
		cheatMenu.carUnlocks.ApplyFromSave (SaveManager.gameSave);
		cheatMenu.upgradeUnlocks.ApplyFromSave (SaveManager.gameSave);
		cheatMenu.raceUnlocks.ApplyFromSave (SaveManager.gameSave);
		updateWithToggles = true;
	}

}
