/*
 * Destroys its GameObject once it falls below a world height of -1500.
 */
using UnityEngine;

public class mbDestroyOnFall : MonoBehaviour {
	private void Update () {
		const float kDeadAlt = -1500f;

		if(transform.position.y < kDeadAlt) {
			Destroy(gameObject);
		}
	}
}
