using UnityEngine;

/// <summary>
/// A plane: the points p with Dot(normal, p) == d, the normal kept at unit length.
/// </summary>
public struct tPlane
{
	Vector3 mNormal;
	float mD;

	public tPlane(Vector3 normal, float d)
	{
		mNormal = normal.normalized;
		mD = d;
	}

	public tPlane(Vector3 normal, Vector3 pointOnPlane)
	{
		mNormal = normal.normalized;
		mD = Vector3.Dot(mNormal, pointOnPlane);
	}

	/// <summary>
	/// Signed distance: positive on the side the normal points to.
	/// </summary>
	public float Dist(Vector3 p)
	{
		return Vector3.Dot(mNormal, p) - mD;
	}

	/// <summary>
	/// The nearest point on the plane.
	/// </summary>
	public Vector3 Flatten(Vector3 p)
	{
		return p - mNormal * Dist(p);
	}
}
