using UnityEngine;

public class AutoRotator : MonoBehaviour {

	// The speed
	private const float SPEED = 180f;

	/// <summary>
	/// SPEED is degrees per second, so this is half a turn per second at any frame rate.
	/// </summary>
	void Update (){
		// Rotate around y - axis
		transform.Rotate (Vector3.up * SPEED * Time.deltaTime);
	}
}
