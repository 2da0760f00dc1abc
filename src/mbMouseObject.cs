/*
 * Places this object mCamDist units in front of mParent under the mouse cursor each frame. It also
 * spins mSpinner about mSpinAxis at 90 degrees per second.
 */
using UnityEngine;

public class mbMouseObject : MonoBehaviour {
	public float mCamDist = 100f;

	public Camera mParent;
	public Transform mSpinner;
	public Vector3 mSpinAxis;

	private void Update () {
		Vector2 mouse = Input.mousePosition;
		Vector3 screenPos = new Vector3(mouse.x, mouse.y, mCamDist);

		screenPos = mParent.ScreenToWorldPoint(screenPos);
		transform.position = screenPos;

		Quaternion rot = Quaternion.AngleAxis(90 * Time.deltaTime, mSpinAxis);
		// Multiplying on the right turns about the spinner's own local axis.
		mSpinner.rotation = mSpinner.rotation * rot;
	}
}
