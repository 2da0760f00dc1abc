using UnityEngine;

/// <summary>
/// Turns this object to face the target (a camera) every frame, so its text reads the right way.
/// </summary>
public class BillBoard : MonoBehaviour {
	public Transform target;

	void LateUpdate () {
		if (target == null)
			return;
		transform.rotation = Quaternion.LookRotation(transform.position - target.position, target.up);
	}
}
