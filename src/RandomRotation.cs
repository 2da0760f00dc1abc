using UnityEngine;

/// <summary>
/// Turns the object towards a new random orientation every RotationTime seconds, without pausing
/// between turns.
/// </summary>
public class RandomRotation : MonoBehaviour {

	private float StartTime;
	private float FinishTime;
	private Quaternion StartRot;
	private Quaternion FinishRot;

	public float RotationTime = 1.0f;	

	// Use this for initialization
	void Start () {
	    StartNewLerp();
	}
	
	// Update is called once per frame
	void Update () {
		if ( Time.time < FinishTime )
		{
			// s is 0-1 over RotationTime seconds
			float s = Time.time - StartTime;
			// E.g. RotationTime 2 and 1 second elapsed gives s = 0.5; a RotationTime of zero
			// divides by zero.
			s /= RotationTime;
			
			transform.rotation = Quaternion.Slerp ( StartRot, FinishRot, s );
		}
		else
		{
			StartNewLerp();
		}
	}
	
	void StartNewLerp()
	{
		StartTime = Time.time;
		// Starts from the current rotation so each new turn carries on from where the last one
		// stopped.
		StartRot = transform.rotation;
		FinishTime = Time.time + RotationTime; 
		FinishRot = Random.rotation;
	}
}
