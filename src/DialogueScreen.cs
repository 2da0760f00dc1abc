/*
 * Runs an Ink story on screen. StartStory builds a Story from the asset's JSON, and RefreshView
 * reads every available line up to the next choice. It then sets the speaker and text and makes
 * one button per choice, or a single Done button. Update reveals that text character by character.
 * A choice button feeds the pick back into the story and calls RefreshView again, while Done
 * passes control to the manager's EndStory.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ink.Runtime; 

public class DialogueScreen : MonoBehaviour
{
    [SerializeField]
    private DialogueManager manager;
    Story story;
    [SerializeField]
    private Text textRef;
    [SerializeField]
    private Button buttonPrefab;
    [SerializeField]
    private RectTransform buttonParent;
    /// <summary>
    /// Seconds Update waits before the first character of each new text appears.
    /// </summary>
    [SerializeField]
    private float textDelay; string textToWrite = string.Empty;
    string currentString= string.Empty;
    float timer;
    int textPos;
    [SerializeField]
    private Image characterImage;
    [SerializeField]
    private Text nameText;
    string characterName_;
    /// <summary>
    /// An empty or null name hides the portrait and leaves nameText unchanged; otherwise the same
    /// string is both the displayed name and the Resources path of the sprite.
    /// </summary>
    string characterName {
        get {
            return characterName_;
        }
        set {
            if (string.IsNullOrEmpty (value)) {
                characterImage.gameObject.SetActive (false);
            } else {
                characterImage.gameObject.SetActive (true);
                characterImage.sprite = Resources.Load <Sprite> (value);
                nameText.text = value;
            }
            characterName_ = value;
        }
    }
    void Update()
    {
        // timer is not reset while writing, so once it reaches textDelay one character is added
        // every frame: with textDelay 0.5, nothing shows for half a second, then "Hi" completes
        // two frames later.
        if (textToWrite.Length > currentString.Length) {
            if (timer >= textDelay)
            {
                currentString += textToWrite[textPos];
                textPos++;
                textRef.text = currentString;
            }
            else {
                timer += Time.deltaTime;
            }
        }
        else if (textPos > 0) {
            // Clearing timer here makes the next text wait the full delay again, since RefreshView
            // resets textPos but not timer.
            textPos = 0;
            timer = 0;
        }
    }
    public void StartStory(TextAsset inkJSONAsset)
    {
        story = new Story(inkJSONAsset.text);
        RefreshView();
    }
    void RefreshView()
    {
        textToWrite = string.Empty;
        currentString = string.Empty;
		textPos = 0;
		textRef.text = string.Empty;
        // Iterating a copy lets the loop remove entries from buttons without invalidating its own
        // enumerator.
        foreach(Button button in new List<Button>(buttons)){
            buttons.Remove ( button );
			Destroy (button.gameObject);
		}
        // Read all the content until we can't continue any more
        // Continue gets the next line of the story
        while (story.canContinue)
        {
            string text = story.Continue().Trim();

            // A line such as "%Ann%Hello" splits into "", "Ann", "Hello", giving speaker Ann and
            // text Hello; such a line replaces the text gathered so far, while lines without two
            // separators clear the speaker and are appended with a newline.
            string[] result = text.Split('%');
            if (result.Length > 2)
            {
                // Display the text on screen!
                characterName = result[1];
                textToWrite = result[2];
            }
            else
            {
                characterName = null;
                // Display the text on screen!
                textToWrite += text + "\n";
            }
        }
        
        if (story.currentChoices.Count > 0)
        {
            for (int i = 0; i < story.currentChoices.Count; i++)
            {
                Choice choice = story.currentChoices[i];
                Button button = CreateChoiceView(choice.text.Trim());
                // choice is declared inside the loop body, so each listener captures its own
                // Choice rather than the last one.
                button.onClick.AddListener (()=>{OnClickChoiceButton (choice);});
            }
        }
        else
        {
            Button doneButton = CreateChoiceView("Done");
            doneButton.onClick.AddListener (()=>{
                EndStory ();
            });
        }
        // buttons always holds at least one entry here, because either the choices or the Done
        // button were just created.
        Main.mGlobal.uiMainMenu.events.SetSelectedGameObject (buttons[0].gameObject);
    }

    void EndStory()
    {
        manager.EndStory();
    }

    void OnClickChoiceButton(Choice choice)
    {
        story.ChooseChoiceIndex(choice.index);
        RefreshView();
    }
    Button CreateChoiceView (string text)
    {
        // Creates the button from a prefab
		Button button = Instantiate (buttonPrefab);
		
		// Gets the text from the button prefab
		var buttonText = button.GetComponentInChildren<Text> ();
		buttonText.text = text;
		// Passing false keeps the prefab's local layout values instead of preserving its world
		// position under the new parent.
		button.transform.SetParent (buttonParent, false);
		
		// Make the button expand to fit the text
		HorizontalLayoutGroup layoutGroup = button.GetComponent <HorizontalLayoutGroup> ();
		layoutGroup.childForceExpandHeight = false;
        buttons.Add (button);
        return button;
    }
    /// <summary>
    /// Tracks the buttons CreateChoiceView makes so RefreshView can destroy them before building
    /// the next set.
    /// </summary>
    List<Button> buttons = new List<Button>();
}
