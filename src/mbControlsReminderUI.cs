/*
 * Shows either the PC or the Xbox control prompt when Trigger is called, waits waitForFade
 * seconds, and then fades that set's images and texts out. Awake stores each FadeObject's starting
 * colours and links it back to this component. Trigger restores full alpha, shows one parent and
 * sets ready. Update counts the wait and then calls Fade every frame. The FadeObjects write ready
 * back to false, and that is what ends the fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class mbControlsReminderUI : MonoBehaviour
{
    public enum ControlType
    {
        PC,
        Xbox
    }

    /// <summary>
    /// One image and its texts, faded together. main must be set before Fade or Reset runs, and the
    /// owner's Setup does this.
    /// </summary>
    [System.Serializable]
    public class FadeObject
    {
        [HideInInspector]
        public mbControlsReminderUI main;
        public Image mainImage;
        public Text[] textToFade;

        [HideInInspector]
        public Color imgColour;
        [HideInInspector]
        public float imgA;
        [HideInInspector]
        public Color[] textColours;
        [HideInInspector]
        public float[] textAs;

        /// <summary>
        /// Stores the colours and alphas so Fade can change alpha without reading the component's
        /// colour each frame. textColours gets one entry per text, so Fade and Reset go through the
        /// same number of entries.
        /// </summary>
        public void Setup()
        {
            if (mainImage != null)
            {
                imgColour = mainImage.color;
                imgA = imgColour.a;
            }
            
            textColours = new Color[textToFade.Length];
            textAs = new float[textToFade.Length];

            for (int i = 0; i < textToFade.Length; i++)
            {
                textColours[i] = textToFade[i].color;
                textAs[i] = textColours[i].a;
            }
        }

        public void Fade()
        {
            if (mainImage != null)
            {
                // Alpha drops by fadeSpeed / 10 per second. With fadeSpeed 5 it loses 0.5 a
                // second, so a fully opaque image is gone after 2 seconds.
                imgA -= Time.deltaTime * main.fadeSpeed / 10f;
                imgColour.a = imgA;
                mainImage.color = imgColour;

                // The first image or text to reach zero clears ready on the owner, which stops
                // Update calling Fade for the whole set. Alpha can end slightly below zero.
                if (imgA <= 0)
                {
                    main.ready = false;
                }
            }
            
            for (int i = 0; i < textColours.Length; i++)
            {
                textAs[i] -= Time.deltaTime * main.fadeSpeed / 10f;
                textColours[i].a = textAs[i];
                textToFade[i].color = textColours[i];

                if (textAs[i] <= 0)
                {
                    main.ready = false;
                }
            }

        }

        /// <summary>
        /// Sets alpha to 1, not to the alpha stored in Setup, so every element comes back fully
        /// opaque.
        /// </summary>
        public void Reset()
        {
            if (mainImage != null)
            {
                imgA = 1f;
                imgColour.a = imgA;
                mainImage.color = imgColour;
            }

            for (int i = 0; i < textColours.Length; i++)
            {
                textAs[i] = 1f;
                textColours[i].a = textAs[i];
                textToFade[i].color = textColours[i];
            }
        }
    }

    [SerializeField]
    private float waitForFade;
    [SerializeField]
    private float fadeSpeed;
    private float waitTimer;

    [SerializeField]
    private GameObject xboxParent;
    [SerializeField]
    private GameObject pcParent;

    [SerializeField]
    private FadeObject[] xboxFadeImages;
    [SerializeField]
    private FadeObject[] pcFadeImages;

    private bool ready;
    private ControlType controlType;

    private void Awake()
    {
        Setup();
    }

    void Update()
    {
        if (ready)
        {
            // The timer counts only after Trigger sets ready, and Reset zeroes it, so each trigger
            // waits the full waitForFade again.
            if (waitTimer < waitForFade)
            {
                waitTimer += Time.deltaTime;
            }
            else
            {
                Fade();
            }
        }
    }

    public void Trigger(ControlType control)
    {
        // Reset hides both parents first, so only the chosen one is active afterwards.
        Reset();
        controlType = control;
        if (control == ControlType.PC)
        {
            xboxParent.SetActive(false);
            pcParent.SetActive(true);
        }
        else
        {
            pcParent.SetActive(false);
            xboxParent.SetActive(true);
        }
        ready = true;
    }

    void Fade()
    {
        if (controlType == ControlType.PC)
        {
            foreach (FadeObject fade in pcFadeImages)
            {
                fade.Fade();
            }
        }
        else if(controlType == ControlType.Xbox)
        {
            foreach (FadeObject fade in xboxFadeImages)
            {
                fade.Fade();
            }
        }
    }

    /// <summary>
    /// Each FadeObject's main is set here. Fade reads fadeSpeed and writes ready through it.
    /// </summary>
    private void Setup()
    {        
        foreach (FadeObject fade in xboxFadeImages)
        {
            fade.Setup();
            fade.main = this;
        }

        foreach (FadeObject fade in pcFadeImages)
        {
            fade.Setup();
            fade.main = this;
        }
    }

    private void Reset()
    {        
        waitTimer = 0f;
        xboxParent.SetActive(false);
        pcParent.SetActive(false);

        foreach (FadeObject fade in xboxFadeImages)
        {
            fade.Reset();
        }

        foreach (FadeObject fade in pcFadeImages)
        {
            fade.Reset();
        }
    }
}
