using UnityEngine;

public class RealtimeReflection : MonoBehaviour {

	ReflectionProbe probe;
	public Transform target;
	public float height = 0.1f;
	// Use this for initialization
	void Awake () {
		probe = GetComponent<ReflectionProbe>();
	}
	
	// Update is called once per frame
	void Update () {
		// Puts the probe under the camera, mirrored about the target's height plus an offset, for
		// a reflection seen from below the surface.
		transform.position = new Vector3( Camera.main.transform.position.x, 2f * target.position.y - Camera.main.transform.position.y + height, Camera.main.transform.position.z );
		// Renders every frame, so the cost grows with the probe's resolution.
		probe.RenderProbe();
	}
}
