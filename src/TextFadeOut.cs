/*
 * Waits waitForFade seconds, then fades the Text's alpha linearly to zero over fadeLength seconds
 * and destroys the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextFadeOut : MonoBehaviour {
	public float waitForFade = 0f;
	float waitTimer = 0f;
	public float fadeLength;
	float fadeTimer = 0f;
	Text text;
	Color colour;

	void Start () {
		text = GetComponent<Text>();
		colour = text.color;
	}

	void Update () {
	if (waitTimer >= waitForFade)
	{
			if (fadeTimer < fadeLength)
			{
				fadeTimer += Time.deltaTime;
				// fadeTimer is increased before this division, so on the first fading frame it is
				// already above zero.
				float f = fadeLength / fadeTimer;
				// Alpha is 1 - fadeTimer / fadeLength; with fadeLength 2 and fadeTimer 0.5 it is 0.75.
				colour.a = 1f - (1f/f);
				text.color = colour;
			}
			else
			{
				// Reached once fadeTimer is at least fadeLength, so the object is destroyed on the
				// frame after the fade completes.
				Destroy(gameObject);
			}
	}
		else
		{
			waitTimer += Time.deltaTime;
		}
	}
}
