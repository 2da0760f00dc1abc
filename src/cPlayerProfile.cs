/*
 * Keeps one player profile in the static gCurrent and loads it from the PlayerPrefs key
 * "SaveSlot1" as JSON. If that key is missing or empty, it builds a default profile instead.
 * InitModule must run before anything reads gCurrent: it loads the profile, then pads carUpgrades
 * so that every racer template has an entry. SetCurrent passes the stored event states to
 * RaceEvent. SaveProfile pulls those states back from RaceEvent before it serialises the profile
 * with JsonUtility and writes it both locally and through SteamCloudManager.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class cPlayerProfile
{
	/// <summary>
	/// Upgrades for one car, indexed in carUpgrades by car template index; Serializable so
	/// JsonUtility writes it and its racesWonById list inside the profile JSON.
	/// </summary>
	[System.Serializable]
	public class Upgrades
	{
		public int chassis;
		public int wheels;
		public int engine;
		public int selectedWheels;
		public int selectedEngine;
		public int selectedChassis;
		public int selectedColour;
		public List<int> racesWonById = new List<int>();
	}
	
	/// <summary>
	/// Stays null until InitModule runs, and the static getters and Engine, Wheels and Chassis
	/// dereference it without a check.
	/// </summary>
	static public cPlayerProfile gCurrent = null;
	/// <summary>
	/// Passed to JsonUtility.ToJson; false produces compact single-line JSON.
	/// </summary>
	const bool PRETTY_PRINT_JSON = false;
	public string[] mPlayerName; 
	public int mLevel;
	public int mLifetimeEarnings;
	public int mMoney;
	public int mWins;
	public string mLastEventName;
	public List<string> mCarsUnlocked = new List<string>();
	public List<string> mRacesUnlocked = new List<string>();
	public List<Upgrades> carUpgrades = new List<Upgrades>();
	/// <summary>
	/// Only refreshed from RaceEvent inside SaveProfile, so during play it can lag behind the live
	/// event states.
	/// </summary>
	public RaceEvent.statesContainer mEventStates;

	static public void InitModule()
	{
		LoadStandardProfile ();

		// A loaded profile can hold fewer entries than there are racer templates, so new ones are
		// appended; existing entries beyond the template count are left as they are.
		for(int i = 0; i < Main.mGlobal.mRacerTemplate.Count; i++)
		{
			if(i >= gCurrent.carUpgrades.Count)
				gCurrent.carUpgrades.Add(new cPlayerProfile.Upgrades());
		}

	}

	static public cPlayerProfile GetCurrent()
	{
		return gCurrent;
	}

	static public cPlayerProfile NewProfile()
	{
		cPlayerProfile	prof = new cPlayerProfile();


		prof.mLevel = 1;
		prof.mLifetimeEarnings = 0;
		prof.mMoney = 0;

		// Empty states: SetCurrent then starts the events from their defaults.
		prof.mEventStates = new RaceEvent.statesContainer { c = new RaceEvent.tEventState[0] };
		prof.mPlayerName = new string[4];
		prof.mPlayerName [0] = "P1";
		prof.mPlayerName [1] = "P2";
		prof.mPlayerName [2] = "P3";
		prof.mPlayerName [3] = "P4";

		prof.mCarsUnlocked.Add("Morris1");

		prof.carUpgrades = new List<Upgrades>();
		// Adds one entry per car in gCarList, in list order; the colour pick reads the garage's
		// colour array, so the main menu garage must exist before a new profile is made.
		foreach (Main.tCarPrefab item in Main.gCarList) 
		{
			prof.carUpgrades.Add(new cPlayerProfile.Upgrades());
			// Random.Range with int bounds excludes the upper bound, so any available colour can be
			// picked for a new profile.
			prof.carUpgrades[prof.carUpgrades.Count - 1].selectedColour = Random.Range (0, Main.mGlobal.uiMainMenu.mGarage.availableColours.Length);
		}

		return prof;
	}


	static void SetCurrent(cPlayerProfile inProf)
	{
		gCurrent = inProf;

		// RaceEvent receives the profile's saved states first, then checks for new events.
		RaceEvent.LoadProfileData(inProf.mEventStates);
		RaceEvent.CheckForNewEvents();
	}

	static void LoadStandardProfile()
	{
		//Load profile from PlayerPrefs
		string json = string.Empty;
		
		if(PlayerPrefs.HasKey("SaveSlot1"))
		{
			json = PlayerPrefs.GetString("SaveSlot1", string.Empty);
		}
		
		// A missing key and a stored empty string both lead to a fresh default profile.
		if(string.IsNullOrEmpty(json))
		{
			//No Prefs available - make a new profile.
			Debug.Log ("No player profile found - making a new one.");
			SetCurrent(NewProfile());
			FlagProfileChanged();
		}
		else
		{
			cPlayerProfile playerData = JsonUtility.FromJson<cPlayerProfile>(json);
			SetCurrent (playerData);
		}
	}

	static public void FlagProfileChanged()
	{
		
	}

	static public void SaveProfile()
	{
		//need to get updated event states (in case an event has finished)
		gCurrent.mEventStates = RaceEvent.GetProfileData();

		string json = JsonUtility.ToJson(gCurrent, PRETTY_PRINT_JSON);

		// The local copy and the cloud copy use different keys: "SaveSlot1" and "PlayerProfile".
		MakeLocalSave("SaveSlot1", json);
		SteamCloudManager.Save ("PlayerProfile", json);
	}

	static public void DeleteProfile()
	{
		DeleteLocalSave ("SaveSlot1");
		SteamCloudManager.Delete ("PlayerProfile");
		// The replacement profile becomes current but is not written anywhere until SaveProfile is
		// called.
		SetCurrent (NewProfile ());
		Debug.Log (gCurrent);
	}

	static public int Engine( int id, int playerID = 0)
	{
		// Indexes by the player's race car template, so carUpgrades needs an entry at that index,
		// which InitModule's padding provides for every template.
		return gCurrent.carUpgrades[Main.gPlayerInfo[playerID].raceCarTemplate].engine;
	}

	static public int Wheels( int id, int playerID = 0)
	{
		return gCurrent.carUpgrades [Main.gPlayerInfo [playerID].raceCarTemplate].wheels;
	}

	static public int Chassis( int id, int playerID = 0)
	{
		return gCurrent.carUpgrades [Main.gPlayerInfo [playerID].raceCarTemplate].chassis;
	}

	static string LoadLocalSave(string input)
	{
		return PlayerPrefs.GetString (input, string.Empty);
	}
	
	static void MakeLocalSave(string fileName, string input)
	{
		PlayerPrefs.SetString (fileName, input);
	}

	/// <summary>
	/// Logs instead of throwing when the key is absent.
	/// </summary>
	static void DeleteLocalSave(string fileName)
	{
		if(PlayerPrefs.HasKey(fileName))
		{
			PlayerPrefs.DeleteKey(fileName);
		}
		else
		{
			Debug.Log ("\"" + fileName + "\" not found when trying to delete local save!");
		}
	}
}
