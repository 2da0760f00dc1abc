using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Waits waitForFade seconds, fades the Text alpha out over fadeLength seconds, then destroys the
/// GameObject.
/// </summary>
public class TextFadeOut : MonoBehaviour {
	public float waitForFade = 0f;
	float w = 0f;
	public float fadeLength;
	float t = 0f;
	Text text;
	Color colour;

	void Start () {
		text = GetComponent<Text>();
		colour = text.color;
	}

	void Update () {
	if (w >= waitForFade)
	{
			if (t < fadeLength)
			{
				t += Time.deltaTime;
				float f = fadeLength / t;
				// Alpha is 1 - t / fadeLength; with fadeLength 2 and t 0.5 it is 0.75.
				colour.a = 1f - (1f/f);
				text.color = colour;
			}
			else
			{
				Destroy(gameObject);
			}
	}
		else
		{
			w += Time.deltaTime;
		}
	}
}
