/*
 * Developer overlay whose content is toggled by holding one controller button and pressing
 * another. While it is shown, it reports a smoothed frame rate, a rate based on the slowest frame,
 * and car telemetry pushed in through a static setter. UI callbacks switch cheat sub-screens,
 * unlock an achievement by name, cap particle counts, and switch sun shaft and bloom effects. The
 * telemetry text and its flag are static, so every instance shares them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class mbDevPanel : MonoBehaviour
{
    private const float kSlowFrameMemory = 1f;

    public KeyCode keyToOpen;
    [System.Serializable]
    public class ControllerShortCut
    {
        public InControl.InputControlType key1;
        public InControl.InputControlType key2;
    }
    public ControllerShortCut controllerShortcut;

    [SerializeField]
    private GameObject content;
    [SerializeField]
    private Text fpsCounter;
    [SerializeField]
    private Text bensFpsCounter;
    [SerializeField]
    private Text carTelemetry;

    [SerializeField] 
    private GameObject cheatMenuParent;
    [SerializeField]
    private GameObject[] cheatMenus;
    [SerializeField]
    private Dropdown achievementDropdown;
    [SerializeField]
    private Text racesWonCounter;
    [SerializeField]
    private Slider particleSlider;

    [SerializeField]
    private Toggle sunShaftsToggle;
    [SerializeField]
    private Toggle bloomToggle;
    [SerializeField]
    private SunShafts[] sunShaftComps;
    [SerializeField]
    private ShaftsColourCycle[] shaftsColCycleComps;
    [SerializeField]
    private BloomOptimized[] bloomComps;

    private bool isActive_;
    private int racesWon_;

    /// <summary>
    /// Setting this also shows or hides content, so the panel's visibility follows the flag
    /// whenever it is changed through here.
    /// </summary>
    private bool isActive
    {
        get { return isActive_; }
        set
        {
            content.SetActive(value);
            isActive_ = value;
        }
    }

    /// <summary>
    /// The setter keeps racesWonCounter's text in step with the value.
    /// </summary>
    private int racesWon
    {
        get { return racesWon_; }
        set
        {
            racesWon_ = value;
            racesWonCounter.text = value.ToString();
        }
    }

    static bool gNewTelemetry = false;
    static string gCarTelemetryText = string.Empty;

    static private double renderDeltaTime;
    static private double mLastTime;
    static private float mRenderFps;
    private float deltaTime;
    private float fixedDeltaTime;
    private static float mFixedLastTime;
    private int mUpdateFps;
    private int mBensFps;
    private float mFixedFps;
    private float mLastUpdate;
    private float mLastUiUpdate;
    private float mSlowest;
    private float mSecondSlowest;
    private float mSlowestTime;
    private float mSecondSlowestTime;
    private int mFixedFrameElapsed;

    void Start()
    {
        mLastUpdate = Time.time;

    }
    void Update()
    {
        if (isActive)
        {
            SetFPS();
        }

        // key1 must be held while key2 is pressed this frame. Pressing them in the other order
        // does nothing.
        if(InControl.InputManager.ActiveDevice.GetControl(controllerShortcut.key1).IsPressed && 
           InControl.InputManager.ActiveDevice.GetControl(controllerShortcut.key2).WasPressed)
        {
            isActive = !isActive;
        }
    }

    void FixedUpdate()
    {
        if (isActive)
        {
            SetFixedFPS();
        }
    }

    public void ApplyUnlockedCars()
    {
    }

    /// <summary>
    /// A cheat menu is turned on only if it is the passed screen and that screen was off. Passing
    /// an open screen closes it, and passing null closes them all.
    /// </summary>
    public void SetScreen(GameObject screen)
    {
        foreach (GameObject go in cheatMenus)
        {
            go.SetActive(go == screen && !screen.activeSelf);
        }
    }

    public void SetDefaults()
    {
    }

    public void MoreRaces()
    {
    }

    public void LessRaces()
    {
    }

    public void UnlockAchievement()
    {
        Main.GetSteamAchievement(achievementDropdown.captionText.text);
    }

    public void ToggleCheatMenu()
    {
        // Sub-screens are closed before the parent is hidden, so reopening the cheat menu starts
        // with none of them showing.
        if(cheatMenuParent.activeSelf)
        {
            SetScreen(null);
        }
        cheatMenuParent.SetActive(!cheatMenuParent.activeSelf);
    }

    /// <summary>
    /// Only stores the text and raises a flag. SetFPS copies it to the label on its next run while
    /// the panel is shown.
    /// </summary>
    public static void SetCarTelemetry(string inText)
    {
        gCarTelemetryText = inText;
        gNewTelemetry = true;
    }
    
    public static void fpsRenderCallback()
    {
    }
    
    private void SetFixedFPS()
    {
        // Take note when a fixed update has elapsed
        mFixedFrameElapsed++;

    }

    private void SetFPS()
    {
        // Update the expensive average
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        // Exponential moving average with weight 0.1. From 0.020 s, a 0.030 s frame makes it 0.021
        // s, shown as about 47.6 FPS.
        float movingUpdateFps = 1.0f / deltaTime;

        // Update dradetix's quick hack
        float lUpdateDuration = Time.time - mLastUpdate;
        mLastUpdate = Time.time;

        // The slowest and second slowest frame durations are kept for kSlowFrameMemory seconds.
        // When the slowest expires, the second slowest moves up, and an expired second slot is
        // cleared.
        if (mSlowestTime < mLastUpdate - kSlowFrameMemory)
        {   
            mSlowest = mSecondSlowest;
            mSlowestTime = mSecondSlowestTime;
        }
        if (mSecondSlowestTime < mLastUpdate - kSlowFrameMemory)
        {   
            mSecondSlowest = 0.0f;
            mSecondSlowestTime = 0.0f;
        }

            
        // A new duration takes the slowest slot and moves the old slowest down to second.
        // Otherwise it takes the second slot if it is longer.
        if (lUpdateDuration > mSlowest)
        {
            mSecondSlowest = mSlowest;
            mSecondSlowestTime = mSlowestTime;
            mSlowest = lUpdateDuration;
            mSlowestTime = mLastUpdate;
        }
        else if (lUpdateDuration > mSecondSlowest)
        {
            mSecondSlowest = lUpdateDuration;
            mSecondSlowestTime = mLastUpdate;
        }

        // If enough time has elapsed - show the fps
        if ((Time.time - mLastUiUpdate) > (1.0f / 2.5f))
        {
            // Refreshed at most every 0.4 s. A slowest frame of 0.05 s shows as 20.
            mBensFps = (int)(1.0f / mSlowest);
            mLastUiUpdate = Time.time;
        }

            // Show the ui text
            fpsCounter.text = "Update FPS: " + movingUpdateFps;
            bensFpsCounter.text = "Bens Update FPS: " + mBensFps;

            // Update the telemetry only when needed
            if(gNewTelemetry)
            {
                carTelemetry.text = gCarTelemetryText;
                gNewTelemetry = false;
            }
    }

    public void UpdateParticles()
    {
        // The cap is applied to every active particle system found at call time and is also stored
        // on Main.MaxParticles.
        ParticleSystem[] ps = FindObjectsOfType(typeof(ParticleSystem)) as ParticleSystem[];

        foreach (ParticleSystem p in ps)
        {
            p.maxParticles = (int)particleSlider.value;
        }

        Main.MaxParticles = (int)particleSlider.value;
    }

    public void ToggleSunShafts(bool value)
    {
        // The on state is read from sunShaftsToggle.isOn, not from the value argument. Shaft
        // colour cycling follows the same toggle.
        foreach (SunShafts s in sunShaftComps)
        {
            s.enabled = sunShaftsToggle.isOn;
        }

        foreach (ShaftsColourCycle scc in shaftsColCycleComps)
        {
            scc.enabled = sunShaftsToggle.isOn;
        }
    }

    public void ToggleBloom(bool value)
    {
        // Bloom likewise follows bloomToggle.isOn rather than the argument.
        foreach (BloomOptimized b in bloomComps)
        {
            b.enabled = bloomToggle.isOn;
        }
    }
}
