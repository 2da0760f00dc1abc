using UnityEngine;

public class SimpleRotate : MonoBehaviour {

	
	public float x = 1.0f;
	public float y;
	public float z;
	
	public float speed = 1.0f;
	
	

	private float _time;
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Degrees per frame; with x 1 and speed 90 the object turns about 90 degrees a second
		// around x.
		_time = Time.deltaTime * speed;
		transform.Rotate(new Vector3(x * _time, y * _time, z * _time));
	}
}
