// The career story and the platform's demo state through the host, and the story line rule that the shipped story
// does not reach. (The achievement unlock and the workshop publish are in ToolsJobTests; the save's cloud copy is in
// SettingsJobTests.)
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class DialogueJobTests
{
	const string Welcome = "Welcome to the track, rookie. You can't race on foot, so first you need a car.";

	// Race on a new profile (careerProgress 0) opens the career story: the mechanic's line grows letter by
	// letter, his name and portrait show with the story's two choices, one below the other: Down and Return take the
	// second, whose answer's choice plays on to Done, which opens car select.
	[Fact]
	public void CareerStoryTypesItsLineShowsTheSpeakerAndChoicesAndDoneOpensCarSelect()
	{
		string output = HostRun.Run("frames 125\nclick StartButton\nclick RaceButton\nframes 3\nscreen\nframes 5\nscreen\nstate\nseconds 3\nscreen\n"
			+ "press DownArrow\npress Return\nseconds 3\nscreen\nclick Show me the cars.\nseconds 3\nscreen\nclick Done\nframes 3\nscreen\n");

		string[] screens = output.Split("> screen");
		string first = Line(screens[1], "DialogueText: "), second = Line(screens[2], "DialogueText: ");
		Assert.True(first.Length > 0 && second.Length > first.Length && second.Length < Welcome.Length && Welcome.StartsWith(second), first + " / " + second);
		Assert.Contains("screens: DialogueScreen", screens[3]);
		Assert.Contains("SpeakerName: Mechanic", screens[3]);
		Assert.Contains("Portrait: Mechanic on", screens[2].Substring(screens[2].IndexOf("> state")));
		Assert.Contains("DialogueText: " + Welcome + "\n", screens[3]);
		Assert.Contains("ChoiceLabel: Show me the cars.\n  ChoiceLabel: How do I win?\n", screens[3]);
		Assert.Contains("DialogueText: Be first over the finish line. Winning races unlocks new cars and parts.\n  ChoiceLabel: Show me the cars.\n", screens[4]);
		Assert.Contains("DialogueText: Pick the one you like and I'll get it ready.\n  ChoiceLabel: Done\n", screens[5]);
		Assert.DoesNotContain("How do I win?", screens[5]);
		Assert.Contains("screens: CarSelectScreen", screens[6]);
		Assert.DoesNotContain("Exception", output);
	}

	// A story line with one percent sign (a figure in plain text) is written as it is; only "%Speaker%Text"
	// names a speaker.
	[Fact]
	public void ALineWithAPercentSignIsPlainText()
	{
		EngineHost.Reset();
		GameObject menu = new GameObject("Global");
		menu.SetActive(false);
		Main.mGlobal = menu.AddComponent<mbGlobal>();
		Main.mGlobal.uiMainMenu = menu.AddComponent<UIMainMenu>();
		Main.mGlobal.uiMainMenu.events = new GameObject("EventSystem").AddComponent<EventSystem>();
		DialogueScreen screen = new GameObject("Dialogue").AddComponent<DialogueScreen>();
		Text text = new GameObject("DialogueText").AddComponent<Text>();
		B.Set(screen, "textRef", text);
		B.Set(screen, "characterImage", new GameObject("Portrait").AddComponent<Image>());
		B.Set(screen, "nameText", new GameObject("SpeakerName").AddComponent<Text>());
		Button choice = new GameObject("ChoiceButton").AddComponent<Button>();
		choice.gameObject.AddComponent<HorizontalLayoutGroup>();
		new GameObject("ChoiceLabel").AddComponent<Text>().transform.SetParent(choice.transform);
		B.Set(screen, "buttonPrefab", choice);
		B.Set(screen, "buttonParent", new GameObject("Choices", typeof(RectTransform)).GetComponent<RectTransform>());
		TextAsset story = (TextAsset)Activator.CreateInstance(typeof(TextAsset), BindingFlags.NonPublic | BindingFlags.Instance, null,
			new object[] { "{\"inkVersion\":21,\"root\":[[\"^You keep 50% of the prize.\",\"\\n\",\"done\",null],\"done\",null],\"listDefs\":{}}" }, null);

		screen.StartStory(story);
		for (int i = 0; i < 60; i++)
			EngineHost.Frame();

		Assert.Equal("You keep 50% of the prize.\n", text.text);
	}

	// The platform answers "not bought": the attract screen shows the demo label, the main menu the demo
	// text and the buy button.
	[Fact]
	public void UnboughtGameShowsTheDemoLabelAndBuyButton()
	{
		string output = HostRun.Run("frames 125\nscreen\nclick StartButton\nscreen\n");

		string[] screens = output.Split("> screen");
		Assert.Contains("screens: AttractScreen", screens[1]);
		Assert.Contains("DemoLabel: Demo", screens[1]);
		Assert.Contains("screens: MainMenuScreen", screens[2]);
		Assert.Contains("BuyGameButtonLabel: Buy the game", screens[2]);
		Assert.Contains("DemoText: Demo", screens[2]);
	}

	static string Line(string part, string label)
	{
		int at = part.IndexOf(label) + label.Length;
		return part.Substring(at, part.IndexOf('\n', at) - at);
	}
}
