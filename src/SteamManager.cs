/*
 * Initialises the Steam API on Awake and pumps its callbacks every frame.
 */
using UnityEngine;
using Steamworks;

[DisallowMultipleComponent]
class SteamManager : MonoBehaviour {
	void Awake() { SteamAPI.Init(); }
	void Update() { SteamAPI.RunCallbacks(); }
}
