using UnityEngine;
using Steamworks;

[DisallowMultipleComponent]
class SteamManager : MonoBehaviour {

}
