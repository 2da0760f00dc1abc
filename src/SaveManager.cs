/*
 * Keeps the player's progress as one GameSave object with three CCSave slots, selected by the
 * values 50, 100 and 150. Each slot holds unlocked cars with their chosen parts, unlocked upgrade
 * IDs and unlocked cups. SetupSave must run first: it creates the static gameSave and loads it
 * from the local PlayerPrefs copy or the SteamCloudManager copy, hands both to a menu dialogue
 * when CloudLocalConflict reports a conflict, or builds a fresh save, converting a stored
 * cPlayerProfile if one exists. Each GameSave add or remove method writes the whole save again as
 * Base64 of BinaryFormatter bytes. Part choices for players other than 0 are JSON in PlayerPrefs,
 * which GetSelectedUpgrades lays over the saved ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public static class SaveManager
{    
    /// <summary>
    /// Per-car record; id is matched with string equality against car IDs throughout CCSave, and
    /// the eleven selected fields map in order onto indexes 0 to 10 of the array
    /// GetSelectedUpgrades returns.
    /// </summary>
    [Serializable]
    public class UnlockedCar
    {
        public string id;       

        //Upgrades
        //parts must match the ID of the upgrade
        public string selectedChassis;
        public string selectedEngine;
        public string selectedWheels;
        public string selectedGearbox;
        public string selectedOffensiveWeapon;
        public string selectedDefensiveWeapon;
        public string selectedDecal;
        public string selectedAntenna;
        public string selectedHat;
        public string selectedColour;
        public string selectedSlipstream;
    }

    [Serializable]
    public class CCSave
    {
        /// <summary>
        /// The three lists start empty, so a new CCSave has no cars, upgrades or cups; AddUpgrade
        /// and AddCup keep the string lists free of duplicates, and AddCar does the same for car
        /// IDs.
        /// </summary>
        [SerializeField]
        private List<UnlockedCar> unlockedCars = new List<UnlockedCar>();
        [SerializeField]
        private List<string> unlockedUpgrades = new List<string>();        
        [SerializeField]
        private List<string> unlockedCups = new List<string>();

        /// <summary>
        /// Returns the live list, not a copy, so callers that add or remove entries change the
        /// saved data directly.
        /// </summary>
        public List<UnlockedCar> GetUnlockedCars()
        {
            return unlockedCars;
        }

        /// <summary>
        /// Builds the eleven part IDs for one car and player: first from the saved UnlockedCar,
        /// then any non-empty field of that player's stored setup replaces the matching slot. For
        /// example, saved chassis "A" and engine "E", with a setup for the same car holding chassis
        /// "B" and an empty engine, gives "B" at index 0 and "E" at index 1. playerID is used only
        /// for the PlayerPrefs key, so player 0 also gets an overlay whenever a MultiplayerSetup_0
        /// key exists.
        /// </summary>
        public string[] GetSelectedUpgrades(int playerID, string carID)
        {
            // Slots stay null when no unlocked car has carID and no setup field fills them, so an
            // unknown car yields eleven nulls.
            string[] upgrades = new string[11];

            // The loop does not stop at a match; since AddCar refuses duplicate IDs, at most one
            // car matches.
            foreach (UnlockedCar car in unlockedCars)
            {
                if (car.id == carID)
                {
                    upgrades[0] = car.selectedChassis;
                    upgrades[1] = car.selectedEngine;
                    upgrades[2] = car.selectedWheels;
                    upgrades[3] = car.selectedGearbox;
                    upgrades[4] = car.selectedOffensiveWeapon;
                    upgrades[5] = car.selectedDefensiveWeapon;
                    upgrades[6] = car.selectedDecal;
                    upgrades[7] = car.selectedAntenna;
                    upgrades[8] = car.selectedHat;
                    upgrades[9] = car.selectedColour;
                    upgrades[10] = car.selectedSlipstream;
                }
            }

            //Then overwrite with multiplayer configs
            if (PlayerPrefs.HasKey("MultiplayerSetup_" + playerID))
            {
                // A setup saved for a different car is swapped for an empty one, whose null fields
                // then pass none of the checks below and leave the saved parts in place.
                string savedString = PlayerPrefs.GetString("MultiplayerSetup_" + playerID);
                MultiplayerUpgradeSetup setup = JsonUtility.FromJson<MultiplayerUpgradeSetup>(savedString);
                if (setup.selectedCar != carID)
                {
                    setup = new MultiplayerUpgradeSetup();
                }
                // Each check skips null and empty strings, so a setup only overrides the parts
                // that player actually chose.
                if (String.IsNullOrEmpty(setup.selectedChassis) == false)
                {
                    upgrades[0] = setup.selectedChassis;
                }

                if (String.IsNullOrEmpty(setup.selectedEngine) == false)
                {
                    upgrades[1] = setup.selectedEngine;
                }

                if (String.IsNullOrEmpty(setup.selectedWheel) == false)
                {
                    upgrades[2] = setup.selectedWheel;
                }

                if (String.IsNullOrEmpty(setup.selectedGearbox) == false)
                {
                    upgrades[3] = setup.selectedGearbox;
                }

                if (String.IsNullOrEmpty(setup.selectedOffensiveWeapon) == false)
                {
                    upgrades[4] = setup.selectedOffensiveWeapon;
                }

                if (String.IsNullOrEmpty(setup.selectedDefensiveWeapon) == false)
                {
                    upgrades[5] = setup.selectedDefensiveWeapon;
                }

                if (String.IsNullOrEmpty(setup.selectedDecal) == false)
                {
                    upgrades[6] = setup.selectedDecal;
                }

                if (String.IsNullOrEmpty(setup.selectedAntenna) == false)
                {
                    upgrades[7] = setup.selectedAntenna;
                }

                if (String.IsNullOrEmpty(setup.selectedHat) == false)
                {
                    upgrades[8] = setup.selectedHat;
                }

                if (String.IsNullOrEmpty(setup.selectedColour) == false)
                {
                    upgrades[9] = setup.selectedColour;
                }

                if (String.IsNullOrEmpty(setup.selectedSlipstream) == false)
                {
                    upgrades[10] = setup.selectedSlipstream;
                }
            }
            
            return upgrades;
            
        }

        /// <summary>
        /// Player 0 writes straight into the saved car. Any other player writes to a PlayerPrefs
        /// JSON setup instead, which keeps that player's earlier parts for the same car.
        /// upgradeType must equal the upgrade type name exactly; an unmatched string changes nothing.
        /// </summary>
        public void SetCarUpgrade(int currentPlayer, string carID, string upgradeID, string upgradeType)
        {
            //Set for local opponent
            MultiplayerUpgradeSetup setup = JsonUtility.FromJson<MultiplayerUpgradeSetup>(PlayerPrefs.GetString("MultiplayerSetup_" + currentPlayer, "{}"));
            // The default "{}" yields a setup with all fields null; its selectedCar then differs
            // from carID and the setup is reset, as it is when the stored setup belongs to another
            // car, so switching cars discards that player's earlier choices.
            if (setup.selectedCar != carID)
            {
                setup = new MultiplayerUpgradeSetup();
            }
            // When carID is not unlocked in this slot, the loop changes neither a car nor the
            // setup.
            foreach (var car in unlockedCars)
            {
                if (car.id == carID)
                {
                    // The case labels must match the text passed in exactly, for example the
                    // upgradeType.ToString() value from AddCar; the Wheels case writes to
                    // selectedWheel in the setup but to selectedWheels on the car.
                    switch (upgradeType)
                    {
                        case "Chassis":
                            if (currentPlayer == 0)
                            {
                                car.selectedChassis = upgradeID;
                            }
                            else
                            {
                                setup.selectedChassis = upgradeID;
                            }
                            break;
                        case "Engines":
                            if (currentPlayer == 0)
                            {
                                car.selectedEngine = upgradeID;
                            }
                            else
                            {
                                setup.selectedEngine = upgradeID;
                            }
                            break;
                        case "Wheels":
                            if (currentPlayer == 0)
                            {
                                car.selectedWheels = upgradeID;
                            }
                            else
                            {
                                setup.selectedWheel = upgradeID;
                            }
                            break;
                        case "Gearbox":
                            if (currentPlayer == 0)
                            {
                                car.selectedGearbox = upgradeID;
                            }
                            else
                            {
                                setup.selectedGearbox = upgradeID;
                            }
                            break;
                        case "OffensiveWeapons":
                            if (currentPlayer == 0)
                            {
                                car.selectedOffensiveWeapon = upgradeID;
                            }
                            else
                            {
                                setup.selectedOffensiveWeapon = upgradeID;
                            }
                            break;
                        case "DefensiveWeapons":
                            if (currentPlayer == 0)
                            {
                                car.selectedDefensiveWeapon = upgradeID;
                            }
                            else
                            {
                                setup.selectedDefensiveWeapon = upgradeID;
                            }
                            break;
                        case "Decals":
                            if (currentPlayer == 0)
                            {
                                car.selectedDecal = upgradeID;
                            }
                            else
                            {
                                setup.selectedDecal = upgradeID;
                            }
                            break;
                        case "Antenna":
                            if (currentPlayer == 0)
                            {
                                car.selectedAntenna = upgradeID;
                            }
                            else
                            {
                                setup.selectedAntenna = upgradeID;
                            }
                            break;
                        case "Hats":
                            if (currentPlayer == 0)
                            {
                                car.selectedHat = upgradeID;
                            }
                            else
                            {
                                setup.selectedHat = upgradeID;
                            }
                            break;
                        case "Colour":
                            if (currentPlayer == 0)
                            {
                                car.selectedColour = upgradeID;
                            }
                            else
                            {
                                setup.selectedColour = upgradeID;
                            }
                            break;
                        case "Slipstream":
                            if (currentPlayer == 0)
                            {
                                car.selectedSlipstream = upgradeID;
                            }
                            else
                            {
                                setup.selectedSlipstream = upgradeID;
                            }
                            break;
                    }
                    
                }
            }

            // Only players above zero persist the setup, and it is written even when carID matched
            // no unlocked car. Example: player 1 choosing Engines "E2" for car "X" stores JSON
            // with selectedCar "X" and selectedEngine "E2" under MultiplayerSetup_1; a negative
            // player number changes neither the car nor PlayerPrefs.
            if (currentPlayer > 0)
            {
                setup.selectedCar = carID;
                string jsonString = JsonUtility.ToJson(setup);
                PlayerPrefs.SetString("MultiplayerSetup_" + currentPlayer, jsonString);
            }
        }

        /// <summary>
        /// Unlocks a car in this slot and picks its parts. An ID already in the list returns at
        /// once, whatever currentPlayer is. Otherwise the prefab's base upgrades are unlocked, the
        /// car is appended, and each upgrade from the Upgrades/UpgradeList resource that is both
        /// owned and listed for this car is applied through SetCarUpgrade.
        /// </summary>
        public void AddCar(int currentPlayer, string car)
        {
            foreach (UnlockedCar unlockedCar in unlockedCars)
            {
                if (unlockedCar.id == car)
                {
                    return;
                }
            }

            UnlockedCar newCar = new UnlockedCar();
            newCar.id = car;
            
            //Add the base upgrades
            Main.tCarPrefab carPrefab = null;
            // A car ID with no entry in Main.gCarPrefabs is still unlocked, just without base
            // upgrades.
            if (Main.gCarPrefabs.TryGetValue(car, out carPrefab) == true)
            {
                foreach (string upgradeID in carPrefab.baseUpgrades)
                {
                    // Base upgrades go into the slot's unlocked list, not onto the car; the loop
                    // below is what selects them.
                    AddUpgrade(upgradeID);
                }
            }
            
            // The car must be in the list before the loop below, because SetCarUpgrade only writes
            // to cars it finds in unlockedCars.
            unlockedCars.Add(newCar);

            //Set best upgrades here
            mbGarageNew.UpgradeList upgradeList =
                JsonUtility.FromJson<mbGarageNew.UpgradeList>(Resources.Load<TextAsset>("Upgrades/UpgradeList")
                    .ToString());
        
            // Entries are applied in resource order, so when several owned upgrades of one type
            // fit the car, the last one listed ends up selected.
            foreach (var upgrade in upgradeList.upgrades)
            {
                if (HasUpgrade(upgrade.id) == true)
                {
                    //See if the available upgrades contain a upgrade that this player has and applies to this car
                    if (upgrade.cars.Contains(car))
                    {
                        // For a player other than 0, these land in that player's PlayerPrefs setup
                        // rather than on the new car.
                        SetCarUpgrade(currentPlayer, car, upgrade.id, upgrade.upgradeType.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Duplicate IDs are ignored, so the list acts as a set; Contains makes each call a linear
        /// scan.
        /// </summary>
        public void AddUpgrade(string upgrade)
        {
            if (unlockedUpgrades.Contains(upgrade) == false)
            {
                unlockedUpgrades.Add(upgrade);
            }
        }

        public void AddCup(string cup)
        {
            if (unlockedCups.Contains(cup) == false)
            {
                unlockedCups.Add(cup);
            }
        }

        public void RemoveCar(string car)
        {
            UnlockedCar carToRemove = null;
            // The loop keeps the last match; with duplicate-free car IDs that is the only one, and
            // an unknown ID removes nothing.
            foreach (UnlockedCar unlockedCar in unlockedCars)
            {
                if (unlockedCar.id == car)
                {
                    carToRemove = unlockedCar;
                }
            }

            if (carToRemove != null)
            {
                unlockedCars.Remove(carToRemove);
            }
        }

        public void RemoveUpgrade(string upgrade)
        {
            // List.Remove drops only the first occurrence, which is enough because AddUpgrade
            // never stores duplicates.
            if (unlockedUpgrades.Contains(upgrade) == true)
            {
                unlockedUpgrades.Remove(upgrade);
            }
        }

        public void RemoveCup(string cup)
        {
            if (unlockedCups.Contains(cup) == true)
            {
                unlockedCups.Remove(cup);
            }
        }

        public bool HasUpgrade(string upgrade)
        {
            return unlockedUpgrades.Contains(upgrade);
        }

        public bool HasCar(string carID)
        {
            foreach (UnlockedCar unlockedCar in unlockedCars)
            {
                if (unlockedCar.id == carID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Races and cups share one list, so a race counts as unlocked when its ID was added
        /// through AddCup.
        /// </summary>
        public bool HasRace(string raceID)
        {
            return unlockedCups.Contains(raceID);
        }

        public int NumCars
        {
            get { return unlockedCars.Count; }
        }

        /// <summary>
        /// id is a list index, not a car ID; values outside 0 to NumCars - 1 throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public UnlockedCar GetCar(int id)
        {
            return unlockedCars[id];
        }

        public int NumUpgrades
        {
            get { return unlockedUpgrades.Count; }
        }

        /// <summary>
        /// Index-based like GetCar, meant to be looped with NumUpgrades; GetCup pairs with NumCups
        /// the same way.
        /// </summary>
        public string GetUpgrade(int id)
        {
            return unlockedUpgrades[id];
        }

        public int NumCups
        {
            get { return unlockedCups.Count; }
        }

        public string GetCup(int id)
        {
            return unlockedCups[id];
        }
    }

    /// <summary>
    /// Holds the whole saved state as BinaryFormatter writes it; the instance fields here,
    /// including the three slots, all become part of the bytes.
    /// </summary>
    [Serializable]
    public class GameSave
    {
        /// <summary>
        /// Set to DateTime.Now on each Save and compared exactly by CloudLocalConflict.
        /// </summary>
        public DateTime timeOfSave;
        public float version;

        public CCSave cc50;
        public CCSave cc100;
        public CCSave cc150;

        /// <summary>
        /// Leaves the three slots null; only GetSaveFromLoad and GetNewSave fill them, so one of
        /// them must run before any method that reads a slot.
        /// </summary>
        public GameSave()
        {
            
        }

        /// <summary>
        /// Picks which stored copy to use. Without a conflict it loads locally. With one, an empty
        /// cloud string falls back to local and an empty local string falls back to cloud. Only
        /// when both hold data are they decoded and passed to the menu's dialogue, and in that case
        /// this method assigns no slot itself.
        /// </summary>
        public void Load()
        {
            bool cloudLocalConflict = CloudLocalConflict();
            
            if (cloudLocalConflict == false)
            {
                LoadFromLocal();
                
            }
            else
            {
                string saveFileCloud = String.Empty;
                saveFileCloud = SteamCloudManager.Load("GameSave");
                
                string saveFileLocal = String.Empty;
                saveFileLocal = PlayerPrefs.GetString("GameSave");
                
                //If cloud null, use local
                if (String.IsNullOrEmpty(saveFileCloud))
                {
                    LoadFromLocal();
                    return;
                } 
                //if local null, use cloud
                
                if (String.IsNullOrEmpty(saveFileLocal))
                {
                    LoadFromCloud();
                    return;
                }

                // Both strings must be valid Base64 of a GameSave; Convert.FromBase64String throws
                // FormatException otherwise, and the binder throws SerializationException on
                // unlisted types.
                byte[] arrBytesCloud = Convert.FromBase64String(saveFileCloud);
                GameSave saveFromCloud = ByteArrayToSaveFile(arrBytesCloud);
            
                byte[] arrBytesLocal = Convert.FromBase64String(saveFileLocal);
                GameSave saveFromLocal = ByteArrayToSaveFile(arrBytesLocal);
                
                Main.mGlobal.uiMainMenu.BeginUseLocalOrCloudDialogue(saveFromCloud,saveFromLocal);
            }
        }

        /// <summary>
        /// A stored save is decoded and re-saved; with none, a fresh save is built.
        /// </summary>
        public void LoadFromLocal()
        {
            string save = String.Empty;
            if (HasSave())
            {                    
                save = GetSave(false);
                GetSaveFromLoad(save);
            }
            else
            {
                GetNewSave();
            }
        }

        /// <summary>
        /// Reads the cloud copy without an empty check; Load only calls it after seeing a non-empty
        /// cloud string.
        /// </summary>
        public void LoadFromCloud()
        {
            string save = String.Empty;

            save = SteamCloudManager.Load("GameSave");
            
            GetSaveFromLoad(save);
        }

        /// <summary>
        /// Decodes the Base64 text, then copies only the three slots from the decoded object. Its
        /// version and timeOfSave are not copied; Save then sets both anew and writes the result
        /// back locally and to the cloud.
        /// </summary>
        private void GetSaveFromLoad(string save)
        {
            byte[] arrBytes = Convert.FromBase64String(save);
            GameSave thisSave = ByteArrayToSaveFile(arrBytes);
            
            cc50 = thisSave.cc50;
            cc100 = thisSave.cc100;
            cc150 = thisSave.cc150;
            
            version = currentSaveVersion;
            Save();
        }

        private void GetNewSave()
        {
            GameSave newSave = new GameSave();

            //Generate start files
            newSave.cc50 = new CCSave();
            newSave.cc100 = new CCSave();
            newSave.cc150 = new CCSave();

            //Add the free cars at the start
            foreach (string carToAdd in Main.mGlobal.variables.carsAlwaysUnlocked)
            {
                // Each always-unlocked car is added to all three slots, with AddCar called for
                // players 0 to 3 in turn.
                for (int i = 0; i < 4; i++)
                {
                    newSave.cc50.AddCar(i, carToAdd);
                    newSave.cc100.AddCar(i, carToAdd);
                    newSave.cc150.AddCar(i, carToAdd);
                }
            }

            //Conversion of the old profile - there will be no other saves so just overwrite slot 1
            //Check if there is a legacy save here
            if (PlayerPrefs.HasKey("SaveSlot1"))
            {
                // The cPlayerProfile is JSON under SaveSlot1; the key is deleted after conversion,
                // so a later GetNewSave cannot convert it twice.
                string savedString = PlayerPrefs.GetString("SaveSlot1");
                cPlayerProfile save = JsonUtility.FromJson<cPlayerProfile>(savedString);
                
                ConvertFromCPlayerProfile(newSave, save);
                
                //Then delete that key - stops this from firing ever again.
                PlayerPrefs.DeleteKey("SaveSlot1");
            }

            // Only the slots are copied across; version and time are then set by Save.
            cc50 = newSave.cc50;
            cc100 = newSave.cc100;
            cc150 = newSave.cc150;
            
            version = currentSaveVersion;
            Save();
        }

        /// <summary>
        /// cc must be 50, 100 or 150; any other value changes no slot but still triggers a full
        /// Save, as in each add and remove method below.
        /// </summary>
        public void AddCar(int currentPlayer, int cc, string carID)
        {
            switch (cc)
            {
                case 50:
                    cc50.AddCar(currentPlayer, carID);
                    break;
                case 100:
                    cc100.AddCar(currentPlayer, carID);
                    break;
                case 150:
                    cc150.AddCar(currentPlayer, carID);
                    break;
            }


            Save();
        }

        public void RemoveCar(int cc, string carID)
        {
            switch (cc)
            {
                case 50:
                    cc50.RemoveCar(carID);
                    break;
                case 100:
                    cc100.RemoveCar(carID);
                    break;
                case 150:
                    cc150.RemoveCar(carID);
                    break;
            }


            Save();
        }

        public void AddUpgrade(int cc, string upgradeID)
        {
            switch (cc)
            {
                case 50:
                    cc50.AddUpgrade(upgradeID);
                    break;
                case 100:
                    cc100.AddUpgrade(upgradeID);
                    break;
                case 150:
                    cc150.AddUpgrade(upgradeID);
                    break;
            }


            Save();
        }

        public void RemoveUpgrade(int cc, string upgradeID)
        {
            switch (cc)
            {
                case 50:
                    cc50.RemoveUpgrade(upgradeID);
                    break;
                case 100:
                    cc100.RemoveUpgrade(upgradeID);
                    break;
                case 150:
                    cc150.RemoveUpgrade(upgradeID);
                    break;
            }


            Save();
        }

        public void AddCup(int cc, string cupID)
        {
            switch (cc)
            {
                case 50:
                    cc50.AddCup(cupID);
                    break;
                case 100:
                    cc100.AddCup(cupID);
                    break;
                case 150:
                    cc150.AddCup(cupID);
                    break;
            }


            Save();
        }

        public void RemoveCup(int cc, string cupID)
        {
            switch (cc)
            {
                case 50:
                    cc50.RemoveCup(cupID);
                    break;
                case 100:
                    cc100.RemoveCup(cupID);
                    break;
                case 150:
                    cc150.RemoveCup(cupID);
                    break;
            }


            Save();
        }

        /// <summary>
        /// With a cc other than 50, 100 or 150, ccSave stays null and the call throws
        /// NullReferenceException; HasRace, HasCar and GetSelectedUpgrade share this rule.
        /// </summary>
        public bool HasUpgrade(int cc, string upgrade)
        {
            CCSave ccSave = null;
            switch (cc)
            {
                case 50:
                    ccSave = cc50;
                    break;
                case 100:
                    ccSave = cc100;
                    break;
                case 150:
                    ccSave = cc150;
                    break;
            }

            return ccSave.HasUpgrade(upgrade);
        }

        public bool HasRace(int cc, string raceID)
        {
            CCSave ccSave = null;
            switch (cc)
            {
                case 50:
                    ccSave = cc50;
                    break;
                case 100:
                    ccSave = cc100;
                    break;
                case 150:
                    ccSave = cc150;
                    break;
            }

            return ccSave.HasRace(raceID);
        }

        public bool HasCar(int cc, string carID)
        {
            CCSave ccSave = null;
            switch (cc)
            {
                case 50:
                    ccSave = cc50;
                    break;
                case 100:
                    ccSave = cc100;
                    break;
                case 150:
                    ccSave = cc150;
                    break;
            }

            return ccSave.HasCar(carID);
        }

        /// <summary>
        /// Stamps the version and local time, then Base64-encodes the BinaryFormatter bytes so they
        /// fit a PlayerPrefs string. The same string goes to PlayerPrefs and to SteamCloudManager
        /// under GameSave, so every change costs a full serialize and two writes.
        /// </summary>
        public void Save()
        {
            version = currentSaveVersion;
            timeOfSave = DateTime.Now;

            byte[] arrBytes = SaveFileToByteArray(gameSave);
            
            string saveString = Convert.ToBase64String(arrBytes);
            PlayerPrefs.SetString("GameSave", saveString);
            SteamCloudManager.Save("GameSave", saveString);
        }

        /// <summary>
        /// Returns true whenever PlayerPrefs has a GameSave key, even if its value is empty.
        /// </summary>
        private bool HasSave()
        {            
            string saveFile = String.Empty;

            if (PlayerPrefs.HasKey("GameSave") || String.IsNullOrEmpty(saveFile) == false)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Reports a conflict when the cloud string is non-empty and either the local copy is
        /// missing or the two decoded timeOfSave values differ; DateTime equality compares ticks,
        /// so saves even a fraction of a second apart count as different.
        /// </summary>
        private bool CloudLocalConflict()
        {
            //Cloud
            string saveFile_Cloud = String.Empty;
            
            //Local
            string saveFile_Local = String.Empty;
            if (PlayerPrefs.HasKey("GameSave"))
            {
                saveFile_Local = PlayerPrefs.GetString("GameSave");
            }
            
            if (String.IsNullOrEmpty(saveFile_Cloud) == false )
            {
                if (String.IsNullOrEmpty(saveFile_Local))
                {
                    return true;
                }

                byte[] arrBytes_Cloud = Convert.FromBase64String(saveFile_Cloud);
                GameSave save_Cloud = ByteArrayToSaveFile(arrBytes_Cloud);

                byte[] arrBytes_Local = Convert.FromBase64String(saveFile_Local);
                GameSave save_Local = ByteArrayToSaveFile(arrBytes_Local);
                
                //Check if the times of save are SEPARATED
                if (save_Cloud.timeOfSave != save_Local.timeOfSave)
                {
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// Uses Main.ccLevel rather than a parameter, follows the same 50, 100 and 150 rule as
        /// HasUpgrade, and returns the slot's live list.
        /// </summary>
        public List<UnlockedCar> GetAllCarsInCurrentCC()
        {
            CCSave ccSave = null;
            switch (Main.ccLevel)
            {
                case 50:
                    ccSave = cc50;
                    break;
                case 100:
                    ccSave = cc100;
                    break;
                case 150:
                    ccSave = cc150;
                    break;
            }

            return ccSave.GetUnlockedCars();
        }

        /// <summary>
        /// fromCloud picks the source; LoadFromLocal passes false.
        /// </summary>
        string GetSave(bool fromCloud)
        {
            if (fromCloud)
                return (SteamCloudManager.Load("GameSave"));
            else
                return (PlayerPrefs.GetString("GameSave"));
        }

        /// <summary>
        /// Argument order differs from CCSave.GetSelectedUpgrades, which takes the player before
        /// the car.
        /// </summary>
        public string[] GetSelectedUpgrade(int cc, string carID, int playerNum)
        {
            CCSave ccSave = null;
            switch (cc)
            {
                case 50:
                    ccSave = cc50;
                    break;
                case 100:
                    ccSave = cc100;
                    break;
                case 150:
                    ccSave = cc150;
                    break;
            }

            return ccSave.GetSelectedUpgrades(playerNum, carID);

        }
    }

    /// <summary>
    /// Field names are the JSON keys stored under MultiplayerSetup_ plus the player number, so
    /// renaming one stops that part being read from existing setups; selectedCar ties the setup to
    /// one car.
    /// </summary>
    public class MultiplayerUpgradeSetup
    {
        public string selectedCar;
        
        //Upgrades
        //parts must match the ID of the upgrade
        public string selectedChassis;
        public string selectedEngine;
        public string selectedWheel;
        public string selectedGearbox;
        public string selectedOffensiveWeapon;
        public string selectedDefensiveWeapon;
        public string selectedDecal;
        public string selectedAntenna;
        public string selectedHat;
        public string selectedColour;
        public string selectedSlipstream;
    }

    /// <summary>
    /// Limits what Deserialize may create: BindToType resolves each type name from the stream
    /// against its assembly and throws SerializationException for any type not in allowedTypes,
    /// which stops the whole load. It is set only in ByteArrayToSaveFile; writing uses no binder.
    /// </summary>
    private sealed class SaveFileBinder : SerializationBinder
    {
        /// <summary>
        /// Any type a save contains, such as the type of a new field or a collection of it, must be
        /// listed here, or saves containing it fail to load.
        /// </summary>
        static readonly Type[] allowedTypes =
        {
            typeof(GameSave), typeof(CCSave), typeof(UnlockedCar),
            typeof(List<UnlockedCar>), typeof(List<string>),
            typeof(UnlockedCar[]), typeof(string[]), typeof(DateTime)
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || Array.IndexOf(allowedTypes, type) < 0)
            {
                throw new SerializationException("Unexpected type in save file: " + typeName);
            }
            return type;
        }
    }
    
    /// <summary>
    /// Written into version on every Save and on each load path.
    /// </summary>
    const float currentSaveVersion = 1.0f;

    /// <summary>
    /// Shared instance created by SetupSave; it is null until then.
    /// </summary>
    [NonSerialized] public static GameSave gameSave;

    public static void SetupSave()
    {
        gameSave = new GameSave();
        gameSave.Load();
    }

    /// <summary>
    /// Serializes the whole object graph, including all three slots and their lists, into one byte
    /// array.
    /// </summary>
    public static byte[] SaveFileToByteArray(GameSave saveFile)
    {
        BinaryFormatter bf = new BinaryFormatter();
        
        using (var ms = new MemoryStream())
        {
            bf.Serialize(ms, saveFile);
            return ms.ToArray();
        }
    }

    /// <summary>
    /// Write leaves the stream position at the end, so the Seek back to 0 is what lets Deserialize
    /// read from the first byte; the cast throws InvalidCastException if the root object is not a
    /// GameSave.
    /// </summary>
    public static GameSave ByteArrayToSaveFile(byte[] arrBytes)
    {
        using (var memStream = new MemoryStream())
        {
            var binForm = new BinaryFormatter();
            binForm.Binder = new SaveFileBinder();
            memStream.Write(arrBytes, 0, arrBytes.Length);
            memStream.Seek(0, SeekOrigin.Begin);
            return (GameSave) binForm.Deserialize(memStream);
        }
    }

    /// <summary>
    /// Converts a cPlayerProfile into this save. Unlocked cars and races go into the 50 and 100
    /// slots, leaving 150 untouched, and per-car upgrade counts become upgrade IDs. Every add call
    /// below saves the whole game again.
    /// </summary>
    static void ConvertFromCPlayerProfile(GameSave thisSave, cPlayerProfile input)
    {
        //for each of the unlocked cars - add that to both cups - This data is stored in the legacy save
        foreach (string carID in input.mCarsUnlocked)
        {
            //Add it in at QR
            thisSave.AddCar(0,50,carID);
            // Cars are added for player 0, so their parts are stored on the car itself.
            thisSave.AddCar(0,100,carID);            
        }

        foreach (string raceID in input.mRacesUnlocked)
        {
            thisSave.AddCup(50,raceID);
            thisSave.AddCup(100,raceID);  
        }

        // carUpgrades is matched to Main.gCarList by position, so entry i belongs to the car at
        // index i there, and Main.gCarList needs at least as many entries as carUpgrades. The
        // switch renames old car IDs to new ones, for example Racer_Space to SpaceRacer, and skips
        // any unlisted ID.
        for (int i = 0; i < input.carUpgrades.Count; i++)
        {
            switch (Main.gCarList[i].mCarID)
            {
                case "Racer_Space":
                    AddCarUpgradeFromCPlayerProfile("SpaceRacer",input.carUpgrades[i],thisSave);
                    break;
                case "Morris1":
                    AddCarUpgradeFromCPlayerProfile("Morris",input.carUpgrades[i],thisSave);
                    break;
                case "aSpaceMorris":
                    AddCarUpgradeFromCPlayerProfile("SpaceMorris",input.carUpgrades[i],thisSave);
                    break;
                case "Jaguar":
                    AddCarUpgradeFromCPlayerProfile("Jaguar",input.carUpgrades[i],thisSave);
                    break;
                case "Jaguar_Space":
                    AddCarUpgradeFromCPlayerProfile("SpaceJaguar",input.carUpgrades[i],thisSave);
                    break;
                case "Racer":
                    AddCarUpgradeFromCPlayerProfile("Racer",input.carUpgrades[i],thisSave);
                    break;
                case "SpaceTriumph":
                    AddCarUpgradeFromCPlayerProfile("SpaceTriumph",input.carUpgrades[i],thisSave);
                    break;
                case "Triumph":
                    AddCarUpgradeFromCPlayerProfile("Triumph",input.carUpgrades[i],thisSave);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Turns each count into numbered IDs from 0 to count - 1: a chassis count of 2 for Racer gives
    /// RacerChassis_0 and RacerChassis_1, each added to the 50 and 100 slots. A count of zero or
    /// less adds nothing.
    /// </summary>
    private static void AddCarUpgradeFromCPlayerProfile(string carID, cPlayerProfile.Upgrades upgrades, GameSave thisSave)
    {
        for (int i = 0; i < upgrades.chassis; i++)
        {
            //Add it in at QR
            thisSave.AddUpgrade(50,carID + "Chassis_" + i);
            thisSave.AddUpgrade(100,carID + "Chassis_" + i);    
        }
        
        for (int i = 0; i < upgrades.engine; i++)
        {
            //Add it in at QR
            thisSave.AddUpgrade(50,carID + "Engine_" + i);
            thisSave.AddUpgrade(100,carID + "Engine_" + i);    
        }
        
        // Engines use the Engine_ suffix and wheels use Wheels_, so these IDs must match the
        // upgrade list's IDs exactly to be found by HasUpgrade.
        for (int i = 0; i < upgrades.wheels; i++)
        {
            //Add it in at QR
            thisSave.AddUpgrade(50,carID + "Wheels_" + i);
            thisSave.AddUpgrade(100,carID + "Wheels_" + i);    
        }
    }
}
