using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// WakeUp shows a message in a colour, holds it for waitForFade seconds, then fades the Text alpha
/// out over fadeLength seconds. Unlike TextFadeOut the object stays, ready for the next message.
/// </summary>
public class mbTextFadeConstant : MonoBehaviour {
	public float waitForFade = 1.5f;
	float waitTimer = 0f;
	public float fadeLength = 1f;
	float fadeTimer = 0f;
	Text text;
	Color colour;

	public void WakeUp (string message, Color inColour) {
		text = GetComponent<Text>();
		text.text = message;
		colour = inColour;
		text.color = colour;
		waitTimer = 0f;
		fadeTimer = 0f;
	}

	void Update () {
		if (text == null || fadeTimer >= fadeLength)
			return;
		if (waitTimer < waitForFade)
		{
			waitTimer += Time.deltaTime;
			return;
		}
		fadeTimer += Time.deltaTime;
		colour.a = 1f - Mathf.Clamp01(fadeTimer / fadeLength);
		text.color = colour;
	}
}
