using System.Linq;
using InControl;
using Ink.Runtime;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The keyboard as a pad (InControl replacement + the project's keyboard profile), the dialogue story, and the
// platform calls (achievements, the demo check).
[Collection("Engine")]
public class LibsTests
{
	InputDevice pad;

	public LibsTests()
	{
		EngineHost.Reset();
		foreach (InputDevice device in InputManager.Devices.ToList())
			InputManager.DetachDevice(device);
	}

	// A scene holding the input manager object as the host places it; extra() adds more objects.
	void LoadInputScene(System.Action extra = null)
	{
		EngineHost.RegisterScene("LibsInput", () =>
		{
			var manager = new GameObject("InControl").AddComponent<InControlManager>();
			manager.customProfiles.Add("KeyboardAndMouseRib.RibKeyboardAndMouseProfile");
			extra?.Invoke();
		});
		EngineHost.LoadFirstScene("LibsInput");
		pad = InputManager.ActiveDevice;
	}

	void Keys(bool down, params KeyCode[] keys)
	{
		foreach (KeyCode key in keys)
			EngineHost.SetKey(key, down);
		EngineHost.Frame();
	}

	[Fact]
	public void KeyboardProfileKeysDriveTheirPadControls()
	{
		LoadInputScene();
		Assert.Equal("Keyboard/Mouse", pad.Name);

		Keys(true, KeyCode.Return, KeyCode.UpArrow, KeyCode.C, KeyCode.A);
		Assert.True(pad.Action1.IsPressed);
		Assert.True(pad.Action2.IsPressed && pad.Action3.IsPressed);   // C feeds Back and Handbrake
		Assert.False(pad.Action4.IsPressed);
		Assert.Equal(1f, pad.LeftStick.Value.y);
		Assert.True(pad.DPadUp.IsPressed && pad.Direction.Up.IsPressed);
		Assert.Equal(1f, pad.LeftTrigger.Value);
		Assert.True(pad.AnyButton);

		Keys(false, KeyCode.Return, KeyCode.UpArrow, KeyCode.C, KeyCode.A);
		Keys(true, KeyCode.LeftArrow);
		Assert.Equal(-1f, pad.Direction.X);
		Assert.Equal(-1f, pad.LeftStickX.Value);
		Assert.False(pad.AnyButton);
	}

	[Fact]
	public void ControlIsPressedWhileHeldButWasPressedAndWasReleasedLastOneFrame()
	{
		LoadInputScene();

		Keys(true, KeyCode.Z);
		Assert.True(pad.Action1.IsPressed && pad.Action1.WasPressed && !pad.Action1.WasReleased);
		Keys(true, KeyCode.Z);
		Assert.True(pad.Action1.IsPressed && !pad.Action1.WasPressed);
		Keys(false, KeyCode.Z);
		Assert.True(!pad.Action1.IsPressed && pad.Action1.WasReleased);
		EngineHost.Frame();
		Assert.False(pad.Action1.WasReleased);
	}

	[Fact]
	public void InputModuleSubmitsAndMovesTheSelectedButton()
	{
		Button first = null, second = null;
		int clicks = 0;
		LoadInputScene(() =>
		{
			var events = new GameObject("EventSystem");
			events.AddComponent<EventSystem>();
			events.AddComponent<InControlInputModule>();
			first = new GameObject("First").AddComponent<Button>();
			second = new GameObject("Second").AddComponent<Button>();
			second.transform.position = new Vector3(0, -50, 0);
			events.GetComponent<EventSystem>().firstSelectedGameObject = first.gameObject;
		});
		first.onClick.AddListener(() => clicks++);

		Keys(true, KeyCode.Z);
		Keys(true, KeyCode.Z);   // held: no second submit
		Assert.Equal(1, clicks);

		Keys(true, KeyCode.DownArrow);
		Assert.Same(second.gameObject, EventSystem.current.currentSelectedGameObject);
	}

	[Fact]
	public void CareerStoryShowsItsSpeakerLineThenChoicesAndChoosingGoesOn()
	{
		var story = new Story(Resources.Load<TextAsset>("Dialogue/Career0").text);

		Assert.True(story.canContinue);
		string[] line = story.Continue().Trim().Split('%');
		Assert.Equal("Mechanic", line[1]);
		Assert.False(story.canContinue);
		Assert.Equal(2, story.currentChoices.Count);
		Assert.Equal(1, story.currentChoices[1].index);

		story.ChooseChoiceIndex(1);
		Assert.Empty(story.currentChoices);
		Assert.StartsWith("%Mechanic%", story.Continue());
		Assert.Single(story.currentChoices);

		story.ChooseChoiceIndex(0);
		story.Continue();
		Assert.False(story.canContinue);
		Assert.Empty(story.currentChoices);   // the end: DialogueScreen offers Done
	}

	[Fact]
	public void AchievementUnlocks()
	{
		Main.GetSteamAchievement("ACH_FALL_OFF_TRACK");
		SteamUserStats.GetAchievement("ACH_FALL_OFF_TRACK", out bool achieved);
		Assert.True(achieved);
	}

	[Fact]
	public void GameIsADemoUnlessATestSaysItIsBought()
	{
		Main.CheckForDemo();
		Assert.True(Main.isDemo);
		try
		{
			SteamApps.boughtForTests = true;
			Main.CheckForDemo();
			Assert.False(Main.isDemo);
		}
		finally { SteamApps.boughtForTests = false; }
	}
}
