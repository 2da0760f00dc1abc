using UnityEngine;

/// <summary>
/// Marks the scene's safety sphere; mbGlobal only keeps a reference to it.
/// </summary>
public class mbSafetySphere : MonoBehaviour {
}
