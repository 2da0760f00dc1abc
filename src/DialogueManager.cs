/*
 * Starts an Ink story from a serialized list of story assets, chosen by career progress or an
 * explicit index, and acts when the screen reports the end.
 */
using UnityEngine;
using Ink.Runtime;

public class DialogueManager : MonoBehaviour
{
    [SerializeField]
    private DialogueScreen dialogue;
    [SerializeField]
    private TextAsset[] stories;
    UIMainMenu uiMainMenu;

    void Awake()
    {
        uiMainMenu = Main.mGlobal.uiMainMenu;
        Play();
    }
    
    public void Play()
    {
        StartStory(Main.careerProgress);
    }
    public void Play(int id)
    {
        StartStory(id);
    }
    void StartStory(int id)
    {
        dialogue.StartStory(stories[id]);
    }
    public void EndStory()
    {
        // Only progress 0 has an ending action, switching the menu to the car selection screen.
        switch (Main.careerProgress)
        {
            case 0:
                uiMainMenu.SetCurrentScreen("CarSelectScreen");
                break;
        }
    }
}
