/*
 * Plays the AudioSource on this GameObject whenever the event system selects this UI element.
 * Without an AudioSource, selection stays silent.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UISounds : MonoBehaviour, ISelectHandler {

	AudioSource ChangeSelectSound;

	// Use this for initialization
	void Start () {

		ChangeSelectSound = GetComponent<AudioSource>();
	}

	public void OnSelect (BaseEventData eventData) {

		if (ChangeSelectSound != null)
		{
			ChangeSelectSound.Play();
		}
	}
}
