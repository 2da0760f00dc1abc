/*
 * Stores one road segment's world pose, index, gate and edge blockers, which the road generator
 * fills in, and locates points along the segment.
 */
using UnityEngine;
using UnityEngine.Networking;


public class mbRoadSeg : MonoBehaviour
{
	public Vector3 mPos;
	public Vector3 mUp;
	public Vector3 mLeft;
	public Vector3 mForward;

	public Quaternion mOrient;
	public int mSegIdx;
	public Transform mGate;
	public Transform mEdgeBlockL;
	public Transform mEdgeBlockR;

	public mbRoadGen mRoad;
	public Material RoadMat_VR;
	public float mCamber;

	void OnDrawGizmos () 
	{
		Gizmos.color = Color.green;
		Gizmos.DrawLine( mPos, mPos + mUp * 20.0f );
	}

	// expects inPos to be point in the plane, as in collider check:
	public float SubSegPosition(Vector3 inPos)
	{
		// Returns the signed distance of inPos along mForward past mPos: with mForward (0,0,1),
		// mPos.z 10 and inPos.z 12.5 the result is 2.5, and a negative result means the point is
		// behind the segment.
		float planepos = Vector3.Dot( mPos, mForward );
		float curpos = Vector3.Dot( inPos, mForward );
		return curpos-planepos;
	}

	public bool IsValid() {
		// False once mSegIdx is -1 or lies outside the generator's oldest-to-newest window,
		// because GetSeg then returns null.
		mbRoadSeg curSeg = mRoad.GetSeg( mSegIdx );
		if( this == curSeg ) {
			return true;
		}
		return false;
	}
}
