/*
 * Blends a SunShafts effect's sun colour through the colors array in a loop. Each step lerps from
 * the current to the next colour over changeColourTime seconds. The last colour wraps back to the
 * first, so with three colours and currentIndex 2, nextIndex is 0.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class ShaftsColourCycle : MonoBehaviour {

	public Color[] colors;
	public int currentIndex;
	private int nextIndex;

	public float changeColourTime = 2.0f;
	private float lastChange;
	private float timer;

	public SunShafts sunShafts;

	void Start () {
		// Fewer than two colours only logs a warning here. Update still runs with one colour and
		// keeps blending that colour into itself.
		if (colors == null || colors.Length < 2)
		{
			Debug.Log("Need to setup colors array in inspector");
			return;
		}
		nextIndex = (currentIndex + 1) % colors.Length;
	}

	void Update () {
		if (colors == null || colors.Length == 0) return;
		timer += Time.deltaTime;
		if (timer > changeColourTime) {
			currentIndex = (currentIndex + 1) % colors.Length;
			nextIndex = (currentIndex + 1) % colors.Length;
			timer = 0.0f;
		}
		// The fraction runs from 0 towards 1 as timer rises. With changeColourTime 2 and timer
		// 0.5, the colour is a quarter of the way to the next entry.
		sunShafts.sunColor = Color.Lerp(colors[currentIndex], colors[nextIndex], timer / changeColourTime);

	}
}
