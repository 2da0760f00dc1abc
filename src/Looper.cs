using UnityEngine;

public class Looper : iRibbonProvider
{
	private float mRadius = 150.0f;

    public void Reset( Vector3 startPos, Quaternion startOrient, uint seed, mbPacer inParent )
	{
	}

	public void IncrementPos( float step, Vector3 inPos, Quaternion inOrient, 
	                         out Vector3 outPos, out Quaternion outOrient )
	{
			// Angle turned for this step along a circle of radius mRadius
		float angularDelta = step / ( mRadius * Mathf.PI * 2.0f ) * 360.0f;

			// Calculate the next position by adding the step along the object's z axis (ie. its orientation), with a small vertical jitter
		outPos = inPos + step * ( inOrient * ( Vector3.forward + 0.01f * ( 0.5f - Random.value ) * Vector3.up ) );

			// Turning around the object's vertical axis creates the natural looping back
		Quaternion rotQ = Quaternion.AngleAxis( angularDelta, inOrient * Vector3.up );
		// Turning about the local up axis keeps the path on a circle of radius mRadius.
		outOrient = rotQ * inOrient;
	}
}
