/*
 * Spins the object by speed in Euler degrees each frame, so its turning rate follows the frame
 * rate.
 */
using UnityEngine;

public class mbRotateObject : MonoBehaviour {

	public Vector3 speed;

    void Update() 
	{
		transform.Rotate( speed );
    }
}
