/*
 * Cycles the edge detection background colour through the colors array. Each entry blends into the
 * next over changeColourTime seconds, and the index wraps to 0 after the last entry.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
public class EdgeColourCycle : MonoBehaviour {

	public Color[] colors;

	public EdgeDetection edgeDtect;
	public float changeColourTime = 2.0f;

	public int currentIndex;
	private int nextIndex;

	void Start () {
		if (colors == null || colors.Length < 2) {
			Debug.Log ("Need to setup colors array in inspector");
		}

		// With 3 colours and currentIndex 2, nextIndex wraps to 0.
		nextIndex = (currentIndex + 1) % colors.Length;
	}


	private float lastChange;
	private float timer;

	void Update () {
		timer += Time.deltaTime;

		if (timer > changeColourTime) {
			currentIndex = (currentIndex + 1) % colors.Length;
			nextIndex = (currentIndex + 1) % colors.Length;
			timer = 0;
		}

		// The timer is reset as soon as it passes changeColourTime, so the blend factor stays
		// between 0 and 1 here.
		edgeDtect.edgesOnlyBgColor = Color.Lerp (colors [currentIndex], colors [nextIndex], timer/changeColourTime);
	}
}
