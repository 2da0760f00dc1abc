using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using InControl;

/// <summary>
/// The menu controller held in mbGlobal.uiMainMenu. It shows one screen at a time by its
/// Main.eScreens name, keeps a history for Back, lets local players join and pick their cars, and
/// hands the chosen race, the results and the attract race on to Main.
/// </summary>
public class UIMainMenu : MonoBehaviour
{
    /// <summary>
    /// One menu screen. The panel is shown while the screen is current; firstSelected (if any) gets
    /// the event system focus one frame later, so the press that opened the screen is not taken by it.
    /// </summary>
    [Serializable]
    public class tScreen
    {
        public Main.eScreens screen;
        public GameObject panel;
        public GameObject firstSelected;
    }

    /// <summary>
    /// A player's place on the car select screen: "press to join" until joined, then the car name,
    /// and the ready label once the player is ready.
    /// </summary>
    [Serializable]
    public class tPlayerSlot
    {
        public GameObject joinPrompt;
        public GameObject joinedPanel;
        public Text carName;
        public GameObject readyLabel;
    }

    /// <summary>
    /// The car list file (Resources/CarList) holds its cars in "c", the order of Main.gCarList.
    /// </summary>
    [Serializable]
    public class CarList
    {
        public Main.tCarPrefab[] c;
    }

    public GameObject raceUnlockPanel;
    public GameObject resultsPanel;
    public GameObject postResultsPanel;
    public GameObject gStartButton;
    public GameObject lockPrefab;
    public mbControlsReminderUI controlsReminder;
    public HideTouchControls touchControls;
    public EventSystem events;
    public mbGarage mGarage;
    public Vector2 minimumResolution;

    [Header("Screens")]
    public tScreen[] screens;
    /// <summary>
    /// The upgrade garage. When the player opens it from the main menu it stands in for mGarage's
    /// panel on GarageScreen and on RaceGarageScreen, until the plain garage is opened again.
    /// </summary>
    public mbGarageNew mUpgradeGarage;
    public DialogueManager dialogueManager;

    [Header("Car Select")]
    public tPlayerSlot[] playerSlots;
    public GameObject readyWarning;

    [Header("Results")]
    public Text[] standings;
    public Text recordText;
    public Text[] cupStandings;

    [Header("Race HUD")]
    public GameObject[] topBarPacers;
    public GameObject[] twoWayResults;
    public GameObject[] fourWayResults;

    [Header("Local or Cloud Save")]
    public GameObject saveChoicePanel;
    public Text cloudSaveText;
    public Text localSaveText;

    Main.eScreens currentScreen = Main.eScreens.AttractScreen;
    List<Main.eScreens> history = new List<Main.eScreens>();
    bool upgradeGarageChosen;
    bool storyShown;
    bool[] playerReady = new bool[4];
    // Each slot's last car: the attract race's cars overwrite PlayerInfo's between races.
    int[] pickedCar = new int[4];
    int shownFrame = -1;

    void Start()
    {
        SetCurrentScreen("AttractScreen");
    }

    public void LoadCarPrefabs()
    {
        CarList list = JsonUtility.FromJson<CarList>(Resources.Load<TextAsset>("CarList").text);

        Main.gCarList = new List<Main.tCarPrefab>();
        Main.gCarPrefabs = new Dictionary<string, Main.tCarPrefab>();
        Main.mGlobal.mRacerTemplate.Clear();
        foreach (Main.tCarPrefab car in list.c)
        {
            Main.gCarList.Add(car);
            Main.gCarPrefabs[car.mCarID] = car;
            // A racer template is the car's race prefab, in the same order as gCarList, so
            // PlayerInfo.raceCarTemplate indexes both.
            Main.mGlobal.mRacerTemplate.Add(Resources.Load<GameObject>("NewCars/" + car.mCarID));
        }
    }

    #region Screens
    public Main.eScreens GetCurrentScreen()
    {
        return currentScreen;
    }

    /// <summary>
    /// Going to a screen already in the history goes back to it; AttractScreen, RaceScreen and
    /// ResultsScreen start a new history.
    /// </summary>
    public void SetCurrentScreen(string screenName)
    {
        Main.eScreens next = (Main.eScreens)Enum.Parse(typeof(Main.eScreens), screenName);

        int seen = history.IndexOf(next);
        if (seen >= 0)
        {
            history.RemoveRange(seen, history.Count - seen);
        }
        else if (next == Main.eScreens.AttractScreen || next == Main.eScreens.RaceScreen || next == Main.eScreens.ResultsScreen)
        {
            history.Clear();
        }
        else if (next != currentScreen)
        {
            history.Add(currentScreen);
        }
        ShowScreen(next);
    }

    public void GoBackAScreen()
    {
        if (history.Count == 0)
            return;

        Main.eScreens previous = history[history.Count - 1];
        history.RemoveAt(history.Count - 1);
        ShowScreen(previous);
    }

    GameObject PanelFor(Main.eScreens screen)
    {
        if (upgradeGarageChosen && (screen == Main.eScreens.GarageScreen || screen == Main.eScreens.RaceGarageScreen))
            return mUpgradeGarage.gameObject;

        foreach (tScreen s in screens)
        {
            if (s.screen == screen)
                return s.panel;
        }
        return null;
    }

    /// <summary>
    /// The current screen is set before its panel is shown, so the panel's OnEnable already reads
    /// the new screen.
    /// </summary>
    void ShowScreen(Main.eScreens next)
    {
        currentScreen = next;
        shownFrame = Time.frameCount;
        events.SetSelectedGameObject(null);

        GameObject panel = PanelFor(next);
        foreach (tScreen s in screens)
        {
            if (s.panel != null && s.panel != panel)
                s.panel.SetActive(false);
        }
        if (mUpgradeGarage != null && mUpgradeGarage.gameObject != panel)
            mUpgradeGarage.gameObject.SetActive(false);
        if (panel != null)
            panel.SetActive(true);

        // The touch controls: the start screen hides all but button A and the camera, a race shows them all,
        // the other menus hide them all.
        if (next == Main.eScreens.AttractScreen)
            touchControls.HideInitControls();
        else if (next == Main.eScreens.RaceScreen)
            touchControls.ShowControls();
        else
            touchControls.HideControls();

        switch (next)
        {
            case Main.eScreens.AttractScreen:
            case Main.eScreens.MainMenuScreen:
                DeselectPlayers();
                break;
            case Main.eScreens.GarageScreen:
            case Main.eScreens.RaceGarageScreen:
                if (!upgradeGarageChosen)
                    mGarage.Init();
                break;
            case Main.eScreens.DialogueScreen:
                // The manager plays the story from its Awake the first time the screen opens.
                if (storyShown)
                    dialogueManager.Play();
                storyShown = true;
                break;
            case Main.eScreens.ResultsScreen:
                resultsPanel.SetActive(Main.raceResults);
                postResultsPanel.SetActive(!Main.raceResults);
                FillStandings();
                // The shown panel's first button takes the selection (the standings come back after the garage).
                StartCoroutine(SelectNextFrame(next, (Main.raceResults ? resultsPanel : postResultsPanel).GetComponentInChildren<Selectable>().gameObject));
                break;
        }

        // The pause screen (and the options opened from it) stops the race clock.
        if (next == Main.eScreens.EscapeScreen)
            Time.timeScale = 0f;
        else if (next == Main.eScreens.RaceScreen || next == Main.eScreens.AttractScreen || next == Main.eScreens.ResultsScreen)
            Time.timeScale = 1f;

        foreach (tScreen s in screens)
        {
            if (s.screen == next && s.firstSelected != null)
                StartCoroutine(SelectNextFrame(next, s.firstSelected));
        }
    }

    IEnumerator SelectNextFrame(Main.eScreens screen, GameObject target)
    {
        yield return null;
        if (currentScreen == screen)
            events.SetSelectedGameObject(target);
    }
    #endregion

    #region Button Function Calls
    public void OpenGarage()
    {
        upgradeGarageChosen = false;
        Main.gPlayerInfo[0].raceCarTemplate = pickedCar[0];
        SetCurrentScreen("GarageScreen");
    }

    public void OpenUpgradeGarage()
    {
        upgradeGarageChosen = true;
        SetCurrentScreen("GarageScreen");
    }

    /// <summary>
    /// The race button: the career story for Main.careerProgress comes first, and its end leads on
    /// to the car select screen (DialogueManager.EndStory).
    /// </summary>
    public void RaceButton()
    {
        SetCurrentScreen("DialogueScreen");
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// The event selector's submit: the chosen event starts from its first race, with the cup
    /// standings at nought.
    /// </summary>
    public void BeginRace()
    {
        RaceEvent.gUseAttractEvent = false;
        RaceEvent.GetCurrentEventDef().SetCurrentRaceID(0);
        foreach (PlayerInfo info in Main.gPlayerInfo)
        {
            info.score = 0;
            info.prevScore = 0;
        }
        StartHumanRace();
    }

    /// <summary>
    /// The next race of the event, or back to attract once the event's races are all run.
    /// </summary>
    public void NextRace()
    {
        RaceEvent.tEventDef def = RaceEvent.GetCurrentEventDef();
        int next = Array.IndexOf(def.raceIDs, def.GetCurrentRaceID()) + 1;
        if (next < def.numBouts)
        {
            def.SetCurrentRaceID(next);
            StartHumanRace();
        }
        else
        {
            GoToAttractOnResults();
        }
    }

    public void ShowPostResults()
    {
        Main.raceResults = false;
        resultsPanel.SetActive(false);
        postResultsPanel.SetActive(true);
        events.SetSelectedGameObject(postResultsPanel.GetComponentInChildren<Selectable>().gameObject);
    }

    public void ResumeRace()
    {
        if (currentScreen == Main.eScreens.EscapeScreen)
            GoBackAScreen();
    }

    public void UseCloudSave()
    {
        saveChoicePanel.SetActive(false);
        SaveManager.gameSave.LoadFromCloud();
    }

    public void UseLocalSave()
    {
        saveChoicePanel.SetActive(false);
        SaveManager.gameSave.LoadFromLocal();
    }
    #endregion

    void StartHumanRace()
    {
        resultsPanel.SetActive(false);
        postResultsPanel.SetActive(false);
        raceUnlockPanel.SetActive(false);
        Main.raceResults = false;
        foreach (GameObject go in twoWayResults) { go.SetActive(false); }
        foreach (GameObject go in fourWayResults) { go.SetActive(false); }

        RaceEvent.gUseAttractEvent = false;
        Main.mGlobal.SetAttractModeOn(false);
        SetCurrentScreen("RaceScreen");
        Main.StartRace();
    }

    /// <summary>
    /// Leaves the results (or a quit race) for the attract screen and its AI-only race.
    /// </summary>
    public void GoToAttractOnResults()
    {
        resultsPanel.SetActive(false);
        postResultsPanel.SetActive(false);
        raceUnlockPanel.SetActive(false);
        Main.raceResults = false;

        RaceEvent.gUseAttractEvent = true;
        Main.mGlobal.SetAttractModeOn(true);
        if (currentScreen != Main.eScreens.AttractScreen)
            SetCurrentScreen("AttractScreen");
        Main.StartRace();
    }

    void FillStandings()
    {
        List<PlayerInfo> order = new List<PlayerInfo>();
        for (int i = 0; i < Main.gNumPlayers; i++)
        {
            order.Add(Main.gPlayerInfo[i]);
        }
        // Placed racers by placing, then those without a placing.
        order.Sort((a, b) => (a.Placing() < 0 ? int.MaxValue : a.Placing()).CompareTo(b.Placing() < 0 ? int.MaxValue : b.Placing()));

        for (int i = 0; i < standings.Length; i++)
        {
            if (i >= order.Count)
            {
                standings[i].text = string.Empty;
                continue;
            }
            PlayerInfo info = order[i];
            string line = (info.Placing() < 0 ? "-" : info.Placing().ToString()) + "  " + info.name + "  " + Main.gCarList[info.raceCarTemplate].mPrettyName;
            if (info.finishTime > 0f)
                line += "  " + TimeString(info.finishTime);
            standings[i].text = line;
        }

        // The cup standings: the points of the event's races so far, and this race's share.
        order.Sort((a, b) => b.score.CompareTo(a.score));
        for (int i = 0; i < cupStandings.Length; i++)
        {
            PlayerInfo info = i < order.Count ? order[i] : null;
            cupStandings[i].text = info == null ? string.Empty : (i + 1) + "  " + info.name + "  " + info.score + "  (+" + (info.score - info.prevScore) + ")";
        }

        RaceEvent.tEventState state = RaceEvent.gEventState[RaceEvent.gCurrentEvent];
        recordText.text = Language.Get("RECORD") + " " + TimeString(state.recordTime) + "  " + Language.Get("BEST") + " " + TimeString(state.personalBestTime)
            + "  " + Language.Get("PLAYS") + " " + state.numPlays;
    }

    static string TimeString(float seconds)
    {
        int minutes = (int)(seconds / 60f);
        return minutes + ":" + (seconds - minutes * 60f).ToString("00.00");
    }

    #region Players
    /// <summary>
    /// Clears every joined player, their ready state and the car select slots.
    /// </summary>
    public void DeselectPlayers()
    {
        for (int i = 0; i < Main.currentHumanPlayerCount; i++)
        {
            Main.gPlayerInfo[i].controller = null;
        }
        Main.currentHumanPlayerCount = 0;

        for (int i = 0; i < playerSlots.Length; i++)
        {
            playerReady[i] = false;
            ShowSlot(i);
        }
        readyWarning.SetActive(false);
    }

    int PlayerOfDevice(InputDevice device)
    {
        for (int i = 0; i < Main.currentHumanPlayerCount; i++)
        {
            if (Main.gPlayerInfo[i].controller == device)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Each garage runs the pre-race setup on its own save: mbGarage on the player profile, the
    /// upgrade garage on SaveManager's save for the current cc level.
    /// </summary>
    bool CarUnlocked(int car)
    {
        string id = Main.gCarList[car].mCarID;
        if (upgradeGarageChosen)
            return SaveManager.gameSave.HasCar(Main.ccLevel, id);
        return cPlayerProfile.gCurrent.mCarsUnlocked.Contains(id);
    }

    void JoinPlayer(InputDevice device)
    {
        int player = Main.currentHumanPlayerCount;
        Main.gPlayerInfo[player].controller = device;
        Main.currentHumanPlayerCount = player + 1;
        playerReady[player] = false;

        // The player keeps the car picked last time while it is still unlocked.
        int car = pickedCar[player];
        if (!CarUnlocked(car))
        {
            car = 0;
            while (car < Main.gCarList.Count - 1 && !CarUnlocked(car))
                car++;
        }
        SetCar(player, car);
    }

    void SetCar(int player, int car)
    {
        pickedCar[player] = car;
        Main.gPlayerInfo[player].raceCarTemplate = car;
        Main.gPlayerInfo[player].selectedCar = Main.gCarList[car].mCarID;
        ShowSlot(player);
    }

    /// <summary>
    /// Steps through the unlocked cars, wrapping at either end.
    /// </summary>
    void ChangeCar(int player, int step)
    {
        int count = Main.gCarList.Count;
        int car = Main.gPlayerInfo[player].raceCarTemplate;
        for (int i = 0; i < count; i++)
        {
            car = (car + step + count) % count;
            if (CarUnlocked(car))
                break;
        }
        SetCar(player, car);
    }

    void ShowSlot(int player)
    {
        bool joined = player < Main.currentHumanPlayerCount;
        playerSlots[player].joinPrompt.SetActive(!joined);
        playerSlots[player].joinedPanel.SetActive(joined);
        playerSlots[player].readyLabel.SetActive(joined && playerReady[player]);
        if (joined)
            playerSlots[player].carName.text = Main.gCarList[Main.gPlayerInfo[player].raceCarTemplate].mPrettyName;
    }

    /// <summary>
    /// The car select start: on to the pre-race garage once every joined player is ready.
    /// </summary>
    public void CarSelectStart()
    {
        if (Main.currentHumanPlayerCount == 0)
            return;

        for (int i = 0; i < Main.currentHumanPlayerCount; i++)
        {
            if (!playerReady[i])
            {
                readyWarning.SetActive(true);
                return;
            }
        }
        readyWarning.SetActive(false);
        SetCurrentScreen("RaceGarageScreen");
    }

    /// <summary>
    /// Action1 joins a device as the next player; a joined player steps cars with left and right,
    /// toggles ready with Action4 and starts with Action1. Action2 clears the players, or goes
    /// back when nobody has joined.
    /// </summary>
    void UpdateCarSelect()
    {
        foreach (InputDevice device in InputManager.Devices)
        {
            if (device.Action2.WasPressed)
            {
                if (Main.currentHumanPlayerCount > 0)
                    DeselectPlayers();
                else
                    GoBackAScreen();
                return;
            }

            int player = PlayerOfDevice(device);
            if (player < 0)
            {
                if (device.Action1.WasPressed && Main.currentHumanPlayerCount < playerSlots.Length)
                    JoinPlayer(device);
                continue;
            }

            if (!playerReady[player])
            {
                if (device.DPadRight.WasPressed)
                    ChangeCar(player, 1);
                if (device.DPadLeft.WasPressed)
                    ChangeCar(player, -1);
            }
            if (device.Action4.WasPressed)
            {
                playerReady[player] = !playerReady[player];
                readyWarning.SetActive(false);
                ShowSlot(player);
            }
            if (device.Action1.WasPressed)
            {
                CarSelectStart();
                return;
            }
        }
    }
    #endregion

    bool BackPressed()
    {
        foreach (InputDevice device in InputManager.Devices)
        {
            if (device.Action2.WasPressed)
                return true;
        }
        return false;
    }

    void Update()
    {
        // A press that changed the screen this frame (a click, a submit) is not read again by the
        // new screen.
        if (Time.frameCount == shownFrame)
            return;

        switch (currentScreen)
        {
            case Main.eScreens.AttractScreen:
                foreach (InputDevice device in InputManager.Devices)
                {
                    if (device.Action1.WasPressed)
                    {
                        SetCurrentScreen("MainMenuScreen");
                        break;
                    }
                }
                break;
            case Main.eScreens.MainMenuScreen:
            case Main.eScreens.DialogueScreen:
                if (BackPressed())
                    GoBackAScreen();
                break;
            case Main.eScreens.CarSelectScreen:
                UpdateCarSelect();
                break;
            case Main.eScreens.GarageScreen:
            case Main.eScreens.RaceGarageScreen:
                if (BackPressed())
                {
                    if (upgradeGarageChosen)
                        mUpgradeGarage.BackBtn();
                    else
                        mGarage.BackButtonPress();
                }
                break;
            case Main.eScreens.OptionsScreen:
                if (BackPressed())
                    PanelFor(currentScreen).GetComponentInChildren<OptionsManager>().BackButton();
                break;
            case Main.eScreens.RaceScreen:
                if (Main.mState == Main.eGameState.Play && Input.GetKeyDown(KeyCode.Escape))
                    SetCurrentScreen("EscapeScreen");
                break;
            case Main.eScreens.EscapeScreen:
                if (Input.GetKeyDown(KeyCode.Escape) || BackPressed())
                    ResumeRace();
                break;
        }
    }

    #region Race HUD
    /// <summary>
    /// 0 panda, 1 tiger, 2 halloween: the pacer's icon in the top bar.
    /// </summary>
    public void SetTopBarPacer(int type)
    {
        for (int i = 0; i < topBarPacers.Length; i++)
        {
            topBarPacers[i].SetActive(i == type);
        }
    }

    /// <summary>
    /// Marks the split-screen view of the player whose car reached the pacer, in the two-player
    /// layout.
    /// </summary>
    public void Set2WayResult(int playerIdx)
    {
        twoWayResults[playerIdx].SetActive(true);
    }

    public void Set4WayResult(int playerIdx)
    {
        fourWayResults[playerIdx].SetActive(true);
    }
    #endregion

    /// <summary>
    /// The local and cloud saves differ: the panel shows when each was saved and its buttons load
    /// the chosen copy (UseCloudSave, UseLocalSave).
    /// </summary>
    public void BeginUseLocalOrCloudDialogue(SaveManager.GameSave cloud, SaveManager.GameSave local)
    {
        cloudSaveText.text = cloud.timeOfSave.ToString();
        localSaveText.text = local.timeOfSave.ToString();
        saveChoicePanel.SetActive(true);
    }
}
