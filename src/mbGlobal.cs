/*
 * Holds the scene-wide settings and references for the game and runs the startup sequence for
 * them. Awake registers this instance as Main.mGlobal, loads car prefabs and initialises Main. It
 * then fills the debug car dropdown and calls the options, graphics, save and controller setup
 * routines in a fixed order. Update runs a countdown, armed by SetStartItemCounter, that hides the
 * start-line objects once it runs out. The other methods reset pickup and override HUD elements or
 * play sounds, and the nested Serializable classes group inspector fields into foldouts on this
 * component.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using System.Collections.Generic;
public class mbGlobal : MonoBehaviour
{
    /// <summary>
    /// Awake sets both cheat flags back to false, so values ticked here in the inspector do not
    /// carry into play.
    /// </summary>
    [Header("Cheats: ")]
    public bool unlockAllCars;
    public bool unlockAllRaces;

    [Header("AppID's from Steamworks for DLC Cars: ")]
    public uint jagSpaceDlcID;
    public uint racerSpaceDlcID;

    [Header("")]
    public UIMainMenu uiMainMenu;

    [Header("Variables you'll want to manipulate to change the game: ")]
    public Variables variables;

    [Header("References for Mechanics: ")]
    public SceneReferences sceneReferences;
    public Cameras cameras;
    public Audio audioRefs;
    public Prefabs prefabs;

    [HideInInspector]
    public GameObject pacerSelect;
    [HideInInspector]
    public bool mAttractModeOn = true;
    [HideInInspector]
    public List<GameObject> pickupsInPlay = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> missilesInPlay = new List<GameObject>();

    /// <summary>
    /// Countdown state for hiding the start objects: SetStartItemCounter zeroes the timer and sets
    /// goStartDestroy, and Update adds frame time until timerToDestroyStartObjects is reached.
    /// </summary>
    private float startObjectTimer;
    private bool goStartDestroy;
    [HideInInspector]
    public List<GameObject> mRacerTemplate = new List<GameObject>();

    /// <summary>
    /// Awake forces this back to true at startup, whatever the inspector holds.
    /// </summary>
    public bool aiCanRace = true;

    public void SetAttractModeOn(bool inValue)
    {
        mAttractModeOn = inValue;
    }

    private static bool initialised = false;
    /// <summary>
    /// Main.CheckForDemo must run first because Main.isDemo is read right after it.
    /// SetupUpgradeDebug reads Main.gCarList, so it runs after LoadCarPrefabs and Main.Init and
    /// shows whatever list those calls leave.
    /// </summary>
    private void Awake()
    {
        Main.CheckForDemo();

        unlockAllCars = false;
        unlockAllRaces = false;
        aiCanRace = true;

        // Demo builds switch every buy button on, while full builds leave the buttons in the state
        // the scene saved.
        if (Main.isDemo)
        {
            foreach (GameObject buyButton in sceneReferences.buyGameButtons)
            {
                buyButton.SetActive(true);
            }
        }


        Main.mGlobal = this;
        uiMainMenu.LoadCarPrefabs();
        Main.Init(this);
        SetupUpgradeDebug();

        sceneReferences.mobileOptionsManager.PopulateResolutionDropdown();
        Main.LoadGraphicsSettings();
        SaveManager.SetupSave();
        variables.keyInputs.LoadControllerConfig();
    }
    

    private void Update()
    {
        // Pressing T in any build writes the current controller config through
        // keyInputs.SaveControllerInput.
        if (Input.GetKeyDown(KeyCode.T))
            variables.keyInputs.SaveControllerInput();

        // Once armed, the timer grows by Time.deltaTime each frame, so a 3 second limit at 60 fps
        // hides the objects after about 180 frames. goStartDestroy is not cleared here, so
        // HideStartLine runs again on every later frame until SetStartItemCounter(false) is
        // called.
        if (goStartDestroy)
        {
            if (startObjectTimer < variables.timerToDestroyStartObjects)
            {
                startObjectTimer += Time.deltaTime;
            }
            else
            {
                HideStartLine();
            }
        }
    }

    private void FixedUpdate()
    {
    }

    /// <summary>
    /// Returns the current race's unlockedCar string as stored and changes no unlock state.
    /// </summary>
    public string CheckForCarUnlocks()
    {
        RaceEvent.tRaces currentRace = RaceEvent.GetCurrentRace();
        return currentRace.unlockedCar;
    }

    public void HideStartLine()
    {
        sceneReferences.startObjects.SetActive(false);
    }

    /// <summary>
    /// Always shows the start objects and restarts the countdown. Passing false shows them with no
    /// countdown, so they stay visible until HideStartLine is called directly.
    /// </summary>
    public void SetStartItemCounter(bool input)
    {
        sceneReferences.startObjects.SetActive(true);
        startObjectTimer = 0;
        goStartDestroy = input;
    }

    #region upgrade
    /// <summary>
    /// ClearOptions followed by AddOptions in Main.gCarList order means dropdown option i names car
    /// i of that list. An empty list leaves the dropdown with no options.
    /// </summary>
    void SetupUpgradeDebug()
    {
        sceneReferences.uiElements.thisCar.ClearOptions();
        List<string> carDebugList = new List<string>();
        foreach (Main.tCarPrefab car in Main.gCarList)
        {
            carDebugList.Add(car.mPrettyName);
        }
        sceneReferences.uiElements.thisCar.AddOptions(carDebugList);

    }

    /// <summary>
    /// Hides the icons of all five pickup kinds. Each kind has seven Images (one Single, two Two
    /// and four Four variants named per player), and all seven are hidden however many players are
    /// racing.
    /// </summary>
    public void DisablePickupIcons()
    {
        DisableMinigunIcons();
        DisableMissileIcons();
        DisableShieldIcons();
        DisableGhostIcons();
        DisableBombIcons();
    }

    void DisableMissileIcons()
    {
        sceneReferences.uiElements.p1MissileSingle.gameObject.SetActive(false);
        sceneReferences.uiElements.p1MissileTwo.gameObject.SetActive(false);
        sceneReferences.uiElements.p2MissileTwo.gameObject.SetActive(false);
        sceneReferences.uiElements.p1MissileFour.gameObject.SetActive(false);
        sceneReferences.uiElements.p2MissileFour.gameObject.SetActive(false);
        sceneReferences.uiElements.p3MissileFour.gameObject.SetActive(false);
        sceneReferences.uiElements.p4MissileFour.gameObject.SetActive(false);
    }

    void DisableMinigunIcons()
    {
        sceneReferences.uiElements.p1MinigunSingle.gameObject.SetActive(false);
        sceneReferences.uiElements.p1MinigunTwo.gameObject.SetActive(false);
        sceneReferences.uiElements.p2MinigunTwo.gameObject.SetActive(false);
        sceneReferences.uiElements.p1MinigunFour.gameObject.SetActive(false);
        sceneReferences.uiElements.p2MinigunFour.gameObject.SetActive(false);
        sceneReferences.uiElements.p3MinigunFour.gameObject.SetActive(false);
        sceneReferences.uiElements.p4MinigunFour.gameObject.SetActive(false);
    }

    void DisableShieldIcons()
    {
        sceneReferences.uiElements.p1ShieldSingle.gameObject.SetActive(false);
        sceneReferences.uiElements.p1ShieldTwo.gameObject.SetActive(false);
        sceneReferences.uiElements.p2ShieldTwo.gameObject.SetActive(false);
        sceneReferences.uiElements.p1ShieldFour.gameObject.SetActive(false);
        sceneReferences.uiElements.p2ShieldFour.gameObject.SetActive(false);
        sceneReferences.uiElements.p3ShieldFour.gameObject.SetActive(false);
        sceneReferences.uiElements.p4ShieldFour.gameObject.SetActive(false);
    }

    void DisableGhostIcons()
    {
        sceneReferences.uiElements.p1GhostSingle.gameObject.SetActive(false);
        sceneReferences.uiElements.p1GhostTwo.gameObject.SetActive(false);
        sceneReferences.uiElements.p2GhostTwo.gameObject.SetActive(false);
        sceneReferences.uiElements.p1GhostFour.gameObject.SetActive(false);
        sceneReferences.uiElements.p2GhostFour.gameObject.SetActive(false);
        sceneReferences.uiElements.p3GhostFour.gameObject.SetActive(false);
        sceneReferences.uiElements.p4GhostFour.gameObject.SetActive(false);
    }

    void DisableBombIcons()
    {
        sceneReferences.uiElements.p1BombSingle.gameObject.SetActive(false);
        sceneReferences.uiElements.p1BombTwo.gameObject.SetActive(false);
        sceneReferences.uiElements.p2BombTwo.gameObject.SetActive(false);
        sceneReferences.uiElements.p1BombFour.gameObject.SetActive(false);
        sceneReferences.uiElements.p2BombFour.gameObject.SetActive(false);
        sceneReferences.uiElements.p3BombFour.gameObject.SetActive(false);
        sceneReferences.uiElements.p4BombFour.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides manualOverrideSingle itself but only the children of the Two and Four containers,
    /// which stay active. Those containers need at least two and four children, or GetChild throws.
    /// </summary>
    public void ResetOverrideUI()
    {
        sceneReferences.uiElements.manualOverrideSingle.SetActive(false);
        sceneReferences.uiElements.manualOverrideTwo.transform.GetChild(0).gameObject.SetActive(false);
        sceneReferences.uiElements.manualOverrideTwo.transform.GetChild(1).gameObject.SetActive(false);
        sceneReferences.uiElements.manualOverrideFour.transform.GetChild(0).gameObject.SetActive(false);
        sceneReferences.uiElements.manualOverrideFour.transform.GetChild(1).gameObject.SetActive(false);
        sceneReferences.uiElements.manualOverrideFour.transform.GetChild(2).gameObject.SetActive(false);
        sceneReferences.uiElements.manualOverrideFour.transform.GetChild(3).gameObject.SetActive(false);
    }

    /// <summary>
    /// Empties the fill on all seven shield Images without changing whether they are active.
    /// ResetGhostIcons does the same for the ghost Images.
    /// </summary>
    public void ResetShieldIcons()
    {
        sceneReferences.uiElements.p1ShieldSingle.fillAmount = 0;
        sceneReferences.uiElements.p1ShieldTwo.fillAmount = 0;
        sceneReferences.uiElements.p2ShieldTwo.fillAmount = 0;
        sceneReferences.uiElements.p1ShieldFour.fillAmount = 0;
        sceneReferences.uiElements.p2ShieldFour.fillAmount = 0;
        sceneReferences.uiElements.p3ShieldFour.fillAmount = 0;
        sceneReferences.uiElements.p4ShieldFour.fillAmount = 0;
    }

    public void ResetGhostIcons()
    {
        sceneReferences.uiElements.p1GhostSingle.fillAmount = 0;
        sceneReferences.uiElements.p1GhostTwo.fillAmount = 0;
        sceneReferences.uiElements.p2GhostTwo.fillAmount = 0;
        sceneReferences.uiElements.p1GhostFour.fillAmount = 0;
        sceneReferences.uiElements.p2GhostFour.fillAmount = 0;
        sceneReferences.uiElements.p3GhostFour.fillAmount = 0;
        sceneReferences.uiElements.p4GhostFour.fillAmount = 0;
    }

    public void OpenSteamStorePage()
    {
        Application.OpenURL("http://store.steampowered.com/app/YOUR_STEAM_APP_ID/");
    }
    /// <summary>
    /// Closes the race unlock panel, then returns the menu to the attract screen, first by name
    /// through SetCurrentScreen and then through GoToAttractOnResults.
    /// </summary>
    public void CancelSteamStorePage()
    {
        uiMainMenu.raceUnlockPanel.SetActive(false);
        uiMainMenu.SetCurrentScreen("AttractScreen");
        uiMainMenu.GoToAttractOnResults();
    }
    #endregion

    #region Variables


    /// <summary>
    /// Serializable, so these references show as a nested foldout under SceneReferences.uiElements
    /// in the inspector. The pickup Images below are the ones the Disable and Reset helpers above
    /// switch off or empty.
    /// </summary>
    [Serializable]
    public class UIElements
    {
        public GameObject upgradeMenu;
        public Dropdown thisCar;
        public Dropdown engine;
        public Dropdown wheels;
        public Dropdown chassis;
        public Text debugText;
        public Slider[] slipstreamSliders;
        public GameObject showGUIInstruct;
        public GameObject manualOverrideSingle;
        public GameObject manualOverrideTwo;
        public GameObject manualOverrideFour;
        public GameObject toggleVRButton;
        #region pickup
        public Image p1ShieldSingle;
        public Image p1ShieldTwo, p2ShieldTwo;
        public Image p1ShieldFour, p2ShieldFour, p3ShieldFour, p4ShieldFour;
        public Image p1MissileSingle;
        public Image p1MissileTwo, p2MissileTwo;
        public Image p1MissileFour, p2MissileFour, p3MissileFour, p4MissileFour;
        public Image p1MinigunSingle;
        public Image p1MinigunTwo, p2MinigunTwo;
        public Image p1MinigunFour, p2MinigunFour, p3MinigunFour, p4MinigunFour;
        public Image p1BombSingle;
        public Image p1BombTwo, p2BombTwo;
        public Image p1BombFour, p2BombFour, p3BombFour, p4BombFour;
        public Image p1GhostSingle;
        public Image p1GhostTwo, p2GhostTwo;
        public Image p1GhostFour, p2GhostFour, p3GhostFour, p4GhostFour;
        #endregion
    }

    /// <summary>
    /// Per-class upgrade pools. The arrays are private but marked SerializeField, so they are
    /// filled in the inspector and read only through RandomClass.
    /// </summary>
    [Serializable]
    public class ClassUpgrades
    {
        [SerializeField]
        int[] AClassUpgrades;
        [SerializeField]
        int[] BClassUpgrades;
        [SerializeField]
        int[] CClassUpgrades;
        [SerializeField]
        int[] DClassUpgrades;
        [SerializeField]
        int[] EClassUpgrades;
        [SerializeField]
        int[] FClassUpgrades;
        [SerializeField]
        int[] GClassUpgrades;
        /// <summary>
        /// Picks one value at random from the pool for a class letter from A to G. The match is
        /// exact and case-sensitive, so any other string leaves the array null and the Length read
        /// throws a NullReferenceException.
        /// </summary>
        public int RandomClass(string inClass)
        {
            int[] currentRandomArray = null;
            switch (inClass)
            {
                case "A":
                    currentRandomArray = AClassUpgrades;
                    break;
                case "B":
                    currentRandomArray = BClassUpgrades;
                    break;
                case "C":
                    currentRandomArray = CClassUpgrades;
                    break;
                case "D":
                    currentRandomArray = DClassUpgrades;
                    break;
                case "E":
                    currentRandomArray = EClassUpgrades;
                    break;
                case "F":
                    currentRandomArray = FClassUpgrades;
                    break;
                case "G":
                    currentRandomArray = GClassUpgrades;
                    break;
            }
            // Random.Range with int arguments excludes the upper bound, so a pool of length 4
            // yields an index from 0 to 3 with equal odds. An empty pool gives index 0, and the
            // array access then throws.
            int upperRange = currentRandomArray.Length;
            int randomInt = UnityEngine.Random.Range(0, upperRange);
            int upgradeChoice = currentRandomArray[randomInt];
            
            return upgradeChoice;

        }
    }

    /// <summary>
    /// Tuning values grouped into one inspector foldout. Of these, the code above reads keyInputs
    /// in Awake and Update, and timerToDestroyStartObjects in the start-object countdown.
    /// </summary>
    [Serializable]
    public class Variables
    {
        [Header("Defaults")]
        public AttractUpgrades attractUpgrades;
        public CcInfo.CcType currentCC;
        public CcInfo cc;
        [Range(0, 5)]
        public int defaultGraphicsQuality;
        //Starts
        [Header("Start Boost Vars")]
        //percentage multipliers
        //StartManager
        public float startBoostMultiplier;
        public float startBoostLength;
        public float startFailMultiplier;
        public float startFailLength;
        //WeaponManager Ammunition
        [Header("Weapon Vars")]
        public int missileAmmo;
        //Minigun Pickup
        public int minigunAmmo;
        public float minigunDamage;
        //Shield Pickup
        public float shieldTimer;
        //Ghost Pickup
        public float ghostTimer;
        //Bombs
        public int bombAmmo;
        public float lengthOfBombSkid;
        public float spinOutForce;
        [Header("Defined Keys")]
        public Main.KeyInputs keyInputs;
        [Header("Save Defaults")]
        public string[] carsAlwaysUnlocked;
        //Physics
        [Header("Physics")]
        public float carSpinBackDelay;
        public float carDestroyDelay;
        [Header("Cleaning Up")]
        public float timeToDestroyPickups;
        /// <summary>
        /// Seconds the start objects stay visible after SetStartItemCounter(true) before Update
        /// hides them.
        /// </summary>
        public float timerToDestroyStartObjects;
        [Header("VR")]
        public float renderScale;
        public bool showHmdViewOnMonitor = false;

        [Header("Misc")]
        //Controls
        public float timeToWaitForControlsMessage;
        //Achivements
        public float timerForDriftAchievement;
        public float pacerSphereTestRadius;
        public ClassUpgrades classUpgrades;
    }

    [Serializable]
    public class Pickups
    {
        public GameObject randomPickup;
        public GameObject shieldPickup;
        public GameObject missilePickup;
        public GameObject minigunPickup;
        public GameObject ghostPickup;
        public GameObject bombPickup;
        public GameObject playerBomb;
        public GameObject pacerBomb1;
        public GameObject pacerBomb2;
        public float minPacerBombScale;
        public float maxPacerBombScale;
        public GameObject projectile;
        public GameObject minigunBullet;
    }
    /// <summary>
    /// Scene objects this component drives directly. Awake uses buyGameButtons and
    /// mobileOptionsManager, the start-line methods toggle startObjects, and the HUD helpers go
    /// through uiElements.
    /// </summary>
    [Serializable]
    public class SceneReferences
    {
        public mbRandomPickup randomPickupHandler;
        public OptionsManager pcOptionsManager;
        public OptionsManager mobileOptionsManager;        
        public OptionsManager consoleOptionsManager;
        public LocationManager mLocationManager;
        public GameObject _3DTextRibbon;
        public GameObject winScene;
        public GameObject startObjects;
        public GameObject normalStartLine;
        public GameObject invertedStartLine;
        public ParticleSystem mSmoke;
        public ParticleSystem mSparks;
        public ParticleSystem mSlipstream;
        public ParticleSystem mForcefield;
        public Text weaponsControlContext;
        public GameObject[] buyGameButtons;

        public Transform[] startLineBanners;

        public UIElements uiElements;

        public mbSafetySphere safetySphere;
    }

    [Serializable]
    public class Cameras
    {
        public Camera[] edgeCancellationCams;
        public mbChaseCam player1Cam;
        public mbChaseCam player2Cam;
        public mbChaseCam player3Cam;
        public mbChaseCam player4Cam;
    }

    /// <summary>
    /// Sources and clips for game sounds, with helpers that play them. The PlayOneShot helpers let
    /// clips on the same source overlap rather than cut each other off.
    /// </summary>
    [Serializable]
    public class Audio
    {

        [Header("Music")]
        public AudioSource mSpotFX;
        public AudioSource lastStretchAudio;
        public AudioClip mFinishYay, mFinishOh;
        public AudioClip mKaboom;
        public AudioClip mWarningPip;


        [Header("Weapon Sounds")]
        public AudioSource weaponSource;
        public AudioSource defenseSource;
        public AudioSource pickupSoundSource;

        public AudioClip missileShot;
        public AudioClip minigunShot;
        public AudioClip ghostShot;
        public AudioClip shieldShot;


        [Header("Start Boost/Fail Sounds")]
        public AudioSource startBoostOrFailSource;
        public AudioClip startBoost;
        public AudioClip startFail;

        [Header("Crash Sounds")]
        public AudioSource crashSource;
        public AudioClip bombHit;
        public void PlayBombHit()
        {
            crashSource.PlayOneShot(bombHit);
        }

        public void PlayStartBoost()
        {
            startBoostOrFailSource.PlayOneShot(startBoost);
        }

        public void PlayStartFail()
        {
            startBoostOrFailSource.PlayOneShot(startFail);
        }

        public void PlayMissileSound()
        {
            weaponSource.PlayOneShot(missileShot);
        }

        /// <summary>
        /// Plays only when weaponSource reports it is not playing, so calls made while that shared
        /// source is busy produce no sound.
        /// </summary>
        public void PlayMinigunSound()
        {
            if (!weaponSource.isPlaying)
                weaponSource.PlayOneShot(minigunShot);
        }

        public void PlayGhostSound()
        {
            weaponSource.PlayOneShot(ghostShot);
        }

        public void PlayShieldSound()
        {
            weaponSource.PlayOneShot(shieldShot);
        }

        /// <summary>
        /// Uses Play rather than PlayOneShot, so it plays the source's own assigned clip and
        /// restarts it if it is already playing.
        /// </summary>
        public void PlayPickupSound()
        {
            pickupSoundSource.Play();
        }
    }

    [Serializable]
    public class Prefabs
    {
        public Material wallMaterial;
        public GameObject explosionGo;
        public GameObject explosionGoQuick;
        public Pickups pickups;
        public Material[] emissionMaterials;
        public Material zTestMaterial;
    }
    [Serializable]
    public class AttractUpgrades
    {
        [Header("Upgrades the AI will use in an attract race: ")]
        [Range(1, 3)]
        public int engine, wheels, chassis;
    }
    [Serializable]
    public class CcInfo
    {
        //we currently wont be using AI handicaps, but I 100% still want to have
        //these things in place so I can push some value in them later
        [Tooltip("positive values make AI stronger than players")]
        public float cc150AiHandicap, cc100AiHandicap, cc50AiHandicap;

        [Space(10)]
        public int cc150NumGears, cc100NumGears, cc50NumGears;


        /// <summary>
        /// cc50 is the fallback, so any value other than cc150 or cc100 returns the cc50 field.
        /// NumGears below follows the same pattern.
        /// </summary>
        public float AiHandicap(CcInfo.CcType inType)
        {
            if (inType == CcInfo.CcType.cc150) return cc150AiHandicap;
            if (inType == CcInfo.CcType.cc100) return cc100AiHandicap;
            return cc50AiHandicap;
        }

        public int NumGears(CcInfo.CcType inType)
        {
            if (inType == CcInfo.CcType.cc150) return cc150NumGears;
            if (inType == CcInfo.CcType.cc100) return cc100NumGears;
            return cc50NumGears;
        }

        #region subclass
        /// <summary>
        /// Declaration order gives cc150 = 0, cc100 = 1 and cc50 = 2. Unity stores serialized enums
        /// by that integer, so reordering the values changes what fields such as
        /// Variables.currentCC load as.
        /// </summary>
        public enum CcType { cc150, cc100, cc50 };
        #endregion

    }
    #endregion
}
