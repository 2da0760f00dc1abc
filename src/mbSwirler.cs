/*
 * Moves this object in a noisy orbit around the world origin. Each frame noise is added to its
 * velocity, the velocity decays by 1%, and a pull toward the origin scaled by 1/mRadius is added.
 * Meanwhile it tumbles at 60 + 60 × Ont.RndFloat() degrees per second, with the sign flipped at
 * random.
 */
using UnityEngine;

public class mbSwirler : MonoBehaviour {
	public float mRadius = 10000;
	public float mZip = 100;

	Vector3 mSpeed;
	float mRotSpd;

	bool mFirstUpdate = true;

	private void Update () {
		if(mFirstUpdate) {
			mbEyeManager.AddPoi_All(transform);
			mFirstUpdate = false;

			mRotSpd = 60 + 60 * Ont.RndFloat();
			if(Ont.RndFloat() > 0.5f) {
				mRotSpd *= -1;
			}
		}

		mSpeed.Vec3AddNoise(out mSpeed, mZip*Time.deltaTime);
		mSpeed *= 0.99f;

		Vector3 v = transform.position;
		mSpeed += v*-1 / mRadius;
		transform.position = transform.position + mSpeed * Time.deltaTime;

		float spinStep = mRotSpd * Time.deltaTime;
		transform.rotation *= Quaternion.Euler(spinStep, spinStep, 0);
	}
}
