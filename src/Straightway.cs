/*
 * Moves a point straight ahead along its facing by the step distance and never turns; Reset keeps
 * no state.
 */
using UnityEngine;

public class Straightway : iRibbonProvider
{
    public void Reset( Vector3 startPos, Quaternion startOrient, uint seed, mbPacer inParent )
    {
    }

	public void IncrementPos( float step, Vector3 inPos, Quaternion inOrient, 
	                         out Vector3 outPos, out Quaternion outOrient )
	{
        outPos = inPos + step * ( inOrient * Vector3.forward );
        outOrient = inOrient;
    }
}
