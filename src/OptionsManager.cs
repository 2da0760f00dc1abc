/*
 * Runs the options menu. Four panels (language, audio, graphics and controls) sit side by side and
 * slide so the chosen one is centred. Controller input moves a selector through the graphics rows
 * and releases a held audio slider. Setup gives each OptionsScreen a back reference and a starting
 * position, then restores the saved quality. OnEnable runs Setup, picks the first graphics row and
 * defers choosing the graphics panel. Assigning one of the four panels to selectedScreen sets all
 * four panel targets, and each OptionsScreen then moves toward its target by itself. Saving writes
 * the graphics choices to PlayerPrefs, and Setup reads the quality back on the next enable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using InControl;

public class OptionsManager : MonoBehaviour
{
    public string resolutionTooLowMessage;
    public float tileTransitionSpeed;
    public UIMainMenu uiMenu;
    public OptionsScreen graphicsPanel;
    public OptionsScreen audioPanel;
    public OptionsScreen controlsPanel;
    public OptionsScreen langPanel;
    /// <summary>
    /// Non-null only between SetSelectedAudioSlider and either the release of Action3 in Update or
    /// OnDisable; while it is set, the press-X prompt is showing.
    /// </summary>
    private Slider selectedAudioSlider;
    private GameObject selectedGraphicsOption_;
    private OptionsScreen selectedScreen_;
    /// <summary>
    /// Slide targets are offsets of whole screen widths, taken once from Screen.width when the
    /// component is created. At 1920 wide, left is -1920 and farfarRight is 5760.
    /// </summary>
    private Vector3 left = new Vector3(-Screen.width, 0, 0);
    private Vector3 middle = new Vector3(0, 0, 0);
    private Vector3 right = new Vector3(Screen.width, 0, 0);
    private Vector3 farLeft = new Vector3(-Screen.width * 2, 0, 0);
    private Vector3 farfarLeft = new Vector3(-Screen.width * 3, 0, 0);
    private Vector3 farRight = new Vector3(Screen.width * 2, 0, 0);
    private Vector3 farfarRight = new Vector3(Screen.width * 3, 0, 0);

    /// <summary>
    /// Assigning a row moves the selector onto it. Only the localisation object and the apply and
    /// back buttons get EventSystem focus. The LRSelection rows get none and are driven by their
    /// isActive flag, which callers set separately. A null value throws on value.transform.
    /// </summary>
    private GameObject selectedGraphicsOption
    {
        get { return selectedGraphicsOption_; }
        set
        {
            Vector3 handlePos = value.transform.position;
            graphics.selector.position = handlePos;

            selectedGraphicsOption_ = value;
            if (value == graphics.localisationObject || value == graphics.applyButton.gameObject || value == graphics.backButton.gameObject)
            {
                uiMenu.events.SetSelectedGameObject(value);
            }
            else
            {
                uiMenu.events.SetSelectedGameObject(null);
            }
        }
    }
    /// <summary>
    /// Each case keeps the panels in the fixed left-to-right order language, audio, graphics,
    /// controls, shifted so the chosen panel sits at middle, and focuses that panel's first
    /// control. Choosing audio, for example, puts language at left, graphics at right and controls
    /// at farRight. A value that is none of the four is stored but moves nothing.
    /// </summary>
    private OptionsScreen selectedScreen
    {
        get { return selectedScreen_; }
        set
        {
            selectedScreen_ = value;

            if (value == graphicsPanel)
            {
                graphicsPanel.target = middle;
                audioPanel.target = left;
                controlsPanel.target = right;
                langPanel.target = farLeft;
                uiMenu.events.SetSelectedGameObject(graphics.quality.gameObject);
            }
            else if (value == audioPanel)
            {
                graphicsPanel.target = right;
                audioPanel.target = middle;
                controlsPanel.target = farRight;
                langPanel.target = left;
                uiMenu.events.SetSelectedGameObject(audio.mastervolumeBtn.gameObject);
            }
            else if (value == controlsPanel)
            {
                graphicsPanel.target = left;
                audioPanel.target = farLeft;
                controlsPanel.target = middle;
                langPanel.target = farfarLeft;
                uiMenu.events.SetSelectedGameObject(controls.backBtn.gameObject);
            }
            else if (value == langPanel)
            {
                langPanel.target = middle;
                graphicsPanel.target = farRight;
                audioPanel.target = right;
                controlsPanel.target = farfarRight;
                uiMenu.events.SetSelectedGameObject(lang.topItem.gameObject);
            }
        }
    }

    /// <summary>
    /// Inspector-assigned references for the graphics panel's controls; selector is the marker that
    /// the selectedGraphicsOption setter moves.
    /// </summary>
    [System.Serializable]
    public class GraphicsContent
    {
        public GameObject localisationObject;
        public LRSelection minimap;
        public LRSelection resolution;
        public Dropdown antialiasing;
        public LRSelection fullScreen;
        public Toggle vSyncToggle;
        public Button applyButton;
        public Button backButton;
        public LRSelection quality;
        public LRSelection showRacerNames;
        public Transform selector;
    }

    [System.Serializable]
    public class AudioContent
    {
        public Button mastervolumeBtn;
        public Slider masterVolumeSlider;
        public Button musicVolumeBtn;
        public Slider musicVolumeSlider;
        public Button soundFXVolumeBtn;
        public Slider soundFXSlider;
        public Text pressXToConfirm;
        public Button backBtn;
    }

    [System.Serializable]
    public class ControlsContent
    {
        public Button backBtn;
    }

    [System.Serializable]
    public class LangContent
    {
        public Button backBtn;
        public RectTransform topItem;
    }

    public GraphicsContent graphics;
    public AudioContent audio;
    public ControlsContent controls;
    public LangContent lang;

    /// <summary>
    /// Must run before any panel's Update, because OptionsScreen reads tileTransitionSpeed through
    /// manager. The panels start at fixed screen-based positions, so the first selectedScreen
    /// assignment slides them into place. Quality comes from PlayerPrefs when saved, else from the
    /// global default, and is applied to both the quality row and QualitySettings so the two agree.
    /// </summary>
    public void Setup()
    {
        graphicsPanel.manager = this;
        audioPanel.manager = this;
        controlsPanel.manager = this;
        langPanel.manager = this;

        langPanel.transform.position = new Vector2(-Screen.width, Screen.height);
        audioPanel.transform.position = new Vector2(-Screen.width / 2, Screen.height / 2);
        controlsPanel.transform.position = new Vector2((Screen.width * 1.5f), Screen.height / 2);

        int qualityToSet;
        if (PlayerPrefs.HasKey("SavedQuality"))
        {
            qualityToSet = PlayerPrefs.GetInt("SavedQuality");
        }
        else
        {
            qualityToSet = Main.mGlobal.variables.defaultGraphicsQuality;
        }

        graphics.quality.SetValue(qualityToSet);
        QualitySettings.SetQualityLevel(qualityToSet);
    }

    //Look for input on enable to prevent stray presses/clicks from activating
    private void OnEnable()
    {
        Setup();
        // Started by its string name, so the method name must match exactly.
        StartCoroutine("SelectScreenDelay");

        // Starts on the minimap row, the top of the graphics cycle. Its isActive is set by hand
        // because the setter never touches it.
        selectedGraphicsOption = graphics.minimap.gameObject;
        graphics.minimap.isActive = true;
    }

    private void OnDisable()
    {
        // Clears the slider so a stale one is not released by Action3 after the next enable.
        selectedAudioSlider = null;
    }

    IEnumerator SelectScreenDelay()
    {
        // A zero wait still suspends the coroutine, so the graphics panel is chosen after OnEnable
        // has returned rather than inside it.
        yield return new WaitForSeconds(0.0F);
        selectedScreen = graphicsPanel;
    }

    /// <summary>
    /// The only way shown to reach the language panel, since the bumpers cycle only among audio,
    /// graphics and controls.
    /// </summary>
    public void SetSelectedScreen(OptionsScreen thisScreen)
    {
        selectedScreen = thisScreen;
    }

    private void Update()
    {
        // This runs once per connected device; the keyboard keys A and S count for the active
        // device only. With no devices attached, nothing here runs, keyboard included.
        foreach (InputDevice device in InputManager.Devices)
        {
            //Change screen
            if (device.LeftBumper.WasPressed || Input.GetKeyDown(KeyCode.A) && device == InputManager.ActiveDevice)
            {
                // Left moves one panel leftward, controls to graphics to audio. From audio or
                // language it does nothing.
                if (selectedScreen == graphicsPanel)
                {
                    selectedScreen = audioPanel;
                }
                else if (selectedScreen == controlsPanel)
                {
                    selectedScreen = graphicsPanel;
                }
            }
            // Right mirrors left: audio to graphics to controls. From controls or language it does
            // nothing.
            if (device.RightBumper.WasPressed || Input.GetKeyDown(KeyCode.S) && device == InputManager.ActiveDevice)
            {
                if (selectedScreen == graphicsPanel)
                {
                    selectedScreen = controlsPanel;
                }
                else if (selectedScreen == audioPanel)
                {
                    selectedScreen = graphicsPanel;
                }
            }

            //Un-select audio slider
            if (device.Action3.WasReleased && selectedAudioSlider != null)
            {
                // Focus returns to the button that belongs to this slider. The slider is then
                // cleared, so other devices in this same loop skip the block.
                if (selectedAudioSlider == audio.masterVolumeSlider)
                {
                    uiMenu.events.SetSelectedGameObject(audio.mastervolumeBtn.gameObject);
                }
                else if (selectedAudioSlider == audio.musicVolumeSlider)
                {
                    uiMenu.events.SetSelectedGameObject(audio.musicVolumeBtn.gameObject);
                }
                else if (selectedAudioSlider == audio.soundFXSlider)
                {
                    uiMenu.events.SetSelectedGameObject(audio.soundFXVolumeBtn.gameObject);
                }

                selectedAudioSlider = null;
                audio.pressXToConfirm.gameObject.SetActive(false);
            }

            //Graphics screen selection
            if (selectedScreen == graphicsPanel)
            {
                // Up cycles minimap, back, apply, show racer names, quality, then minimap again.
                // The old row's isActive is cleared before the assignment and the new row's is set
                // after it.
                if (device.Direction.Up.WasPressed)
                {
                    if (selectedGraphicsOption.GetComponent<LRSelection>() != null)
                    {
                        selectedGraphicsOption.GetComponent<LRSelection>().isActive = false;
                    }

                    if (selectedGraphicsOption == graphics.minimap.gameObject)
                    {
                        selectedGraphicsOption = graphics.backButton.gameObject;
                    }
                    else if (selectedGraphicsOption == graphics.quality.gameObject)
                    {
                        selectedGraphicsOption = graphics.minimap.gameObject;
                        graphics.minimap.isActive = true;
                    }
                    else if (selectedGraphicsOption == graphics.showRacerNames.gameObject)
                    {
                        selectedGraphicsOption = graphics.quality.gameObject;
                        graphics.quality.isActive = true;
                    }
                    else if (selectedGraphicsOption == graphics.applyButton.gameObject)
                    {
                        selectedGraphicsOption = graphics.showRacerNames.gameObject;
                        graphics.showRacerNames.isActive = true;
                    }
                    else if (selectedGraphicsOption == graphics.backButton.gameObject)
                    {
                        selectedGraphicsOption = graphics.applyButton.gameObject;
                    }
                }
                // Down is the reverse cycle: minimap, quality, show racer names, apply, back,
                // minimap. A selected row outside these five stays selected but still loses
                // isActive.
                if (device.Direction.Down.WasPressed)
                {
                    if (selectedGraphicsOption.GetComponent<LRSelection>() != null)
                    {
                        selectedGraphicsOption.GetComponent<LRSelection>().isActive = false;
                    }

                    if (selectedGraphicsOption == graphics.minimap.gameObject)
                    {
                        selectedGraphicsOption = graphics.quality.gameObject;
                        graphics.quality.isActive = true;
                    }
                    else if (selectedGraphicsOption == graphics.quality.gameObject)
                    {
                        selectedGraphicsOption = graphics.showRacerNames.gameObject;
                        graphics.showRacerNames.isActive = true;
                    }
                    else if (selectedGraphicsOption == graphics.showRacerNames.gameObject)
                    {
                        selectedGraphicsOption = graphics.applyButton.gameObject;
                    }
                    else if (selectedGraphicsOption == graphics.applyButton.gameObject)
                    {
                        selectedGraphicsOption = graphics.backButton.gameObject;
                    }
                    else if (selectedGraphicsOption == graphics.backButton.gameObject)
                    {
                        selectedGraphicsOption = graphics.minimap.gameObject;
                        graphics.minimap.isActive = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gives the slider itself focus and shows the confirm prompt; Update undoes both when Action3
    /// is released.
    /// </summary>
    public void SetSelectedAudioSlider(Slider slider)
    {
        uiMenu.events.SetSelectedGameObject(slider.gameObject);
        selectedAudioSlider = slider;
        audio.pressXToConfirm.gameObject.SetActive(true);
    }

    /// <summary>
    /// Keeps resolutions that are at least uiMenu.minimumResolution on both axes and labels them "W
    /// x H", the format ResolutionFromString parses. activeRes ends at the index of the last entry
    /// equal to the current resolution, or 0. When none pass, the list holds only
    /// resolutionTooLowMessage.
    /// </summary>
    public void PopulateResolutionDropdown()
    {
        Resolution[] resolutions = Screen.resolutions;
        List<Resolution> resolutionList = new List<Resolution>();
        int activeRes = 0;

        foreach (Resolution res in resolutions)
        {
            //Check resolution greater than minimum
            if (res.width >= uiMenu.minimumResolution.x && res.height >= uiMenu.minimumResolution.y)
            {
                resolutionList.Add(res);
            }
        }

        List<string> resItems = new List<string>();
        for (int i = 0; i < resolutionList.Count; i++)
        {
            resItems.Add(resolutionList[i].width + " x " + resolutionList[i].height);

            //And the current?
            if (resolutionList[i].Equals(Screen.currentResolution))
            {
                activeRes = i;
            }
        }

        if (resItems.Count == 0)
        {
            resItems.Add(resolutionTooLowMessage);
        }
    }

    #region Button Function Calls
    /// <summary>
    /// While a race is in play, back opens the escape screen instead of calling GoBackAScreen.
    /// </summary>
    public void BackButton()
    {
        if (Main.mState == Main.eGameState.Play)
        {
            Main.mGlobal.uiMainMenu.SetCurrentScreen("EscapeScreen");
        }
        else
        {
            Main.mGlobal.uiMainMenu.GoBackAScreen();
        }
    }

    /// <summary>
    /// The saved resolution is the current screen resolution, formatted as "W x H" and parsed back
    /// for ApplyGraphicsSettings. fullScreen is always saved as 1. Racer names count as shown only
    /// if the option's string is exactly "True". Booleans are stored as 1 or 0 ints, and
    /// SavedQuality is the key Setup reads.
    /// </summary>
    public void SaveGraphicSettings()
    {
        int quality = 0;
        string resString = Screen.currentResolution.width + " x " + Screen.currentResolution.height;
        bool fullScreen = true;
        bool showRacerNames = true;
        int minimap = 1;

        quality = graphics.quality.GetCurrentValueAsInt();
        minimap = graphics.minimap.GetCurrentValueAsInt();
        showRacerNames = graphics.showRacerNames.GetCurrentValueAsString() == "True";
        
        Main.ApplyGraphicsSettings(quality, ResolutionFromString(resString), fullScreen, minimap);
        PlayerPrefs.SetInt("SavedQuality", quality);
        PlayerPrefs.SetInt("SavedMinimap", minimap);
        PlayerPrefs.SetString("SavedResolution", resString);
        PlayerPrefs.SetInt("SavedFullScreen", (fullScreen == true) ? 1 : 0);
        PlayerPrefs.SetInt("SavedShowRacerNames", (showRacerNames == true) ? 1 : 0);
    }

    /// <summary>
    /// Mirrors saved values into the option widgets; true becomes option index 1 and false becomes
    /// 0.
    /// </summary>
    public void SetGraphicsVisuals(int quality, Vector2 resolution, bool fullScreen, bool showRacerNames, int minimap)
    {
        graphics.quality.SetValue(quality);
        graphics.fullScreen.SetValue((fullScreen == true) ? 1 : 0);
        graphics.showRacerNames.SetValue((showRacerNames == true) ? 1 : 0);
        graphics.minimap.SetValue(minimap);
    }

    /// <summary>
    /// Expects "W x H", e.g. "1920 x 1080". Splitting on 'x' gives "1920 " and " 1080"; joined as
    /// "1920  1080", the first space moves "1920" into widthString and the rest collects "1080".
    /// Input without an 'x' throws on resArray[1].
    /// </summary>
    public Vector2 ResolutionFromString(string input)
    {
        string[] resArray = input.Split('x');
        string digits = string.Empty;
        string widthString = string.Empty;
        string heightString = string.Empty;
        char c;

        string largeString = resArray[0] + resArray[1];
        for (int i = 0; i < largeString.Length; i++)
        {
            c = largeString[i];
            if (c != ' ')
            {
                digits += c;
            }
            else if (string.IsNullOrEmpty(widthString))
            {
                widthString = digits;
                digits = string.Empty;
            }
        }

        // Everything after the first space, with later spaces dropped, is the height. int.Parse
        // throws if either part is empty or not numeric, as with "1920x1080".
        heightString = digits;

        int width = int.Parse(widthString);
        int height = int.Parse(heightString);

        return new Vector2(width, height);
    }

    #endregion
}
