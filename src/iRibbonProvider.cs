using UnityEngine;

/// <summary>
/// A path generator for the pacer: mbPacer resets it at the start line, then asks it each frame
/// for the next position and orientation along the road it lays.
/// </summary>
public interface iRibbonProvider
{
	void Reset( Vector3 startPos, Quaternion startOrient, uint seed, mbPacer inParent );

	void IncrementPos( float step, Vector3 inPos, Quaternion inOrient,
	                   out Vector3 outPos, out Quaternion outOrient );
}
