/*
 * One pacer flying style. AiControl or HumanControl fills roll, pitch, yaw and vertical-slide
 * values. Move turns these into relative torques and an upward force on the pacer's rigidbody,
 * scaled by its mass and manoeuvre speed. SetPacer must be called before Move, and Reset reseeds
 * the noise so each pacer wanders differently.
 */
using UnityEngine;
using InControl;

public class cPanda : iPacerStyle
{
    private const float targettingStrength = 4.6f;

    private mbPacer mParent;
    private float mRoll;
    private float mPitch;
    private float mYaw;
    private float mVSlide;
    private float mSeed;

    public void Reset()
    {
        mRoll = 0f;
        mPitch = 0f;
        mYaw = 0f;
        mVSlide = 0f;
        mSeed = Random.value * 39874f;
    }

    public void SetPacer(mbPacer inPacer)
    {
        mParent = inPacer;
    }

    public void AiControl(Vector3 relTarget)
    {

        // Three noise channels from one seed, advancing at slightly different speeds and scaled by
        // 5, add wander to the aiming.
        Vector3 randomness = 5f * Ont.Perlin3d(new Vector3(Main.gGameTime * 0.28f + mSeed, Main.gGameTime * 0.2803f + mSeed, Main.gGameTime * 0.2804f + mSeed));

        // Steering pulls toward relTarget: a relTarget.y of 0.2 with no noise gives pitch 0.92.
        // Yaw uses the negated x.
        mPitch = randomness.y + targettingStrength * relTarget.y;
        mPitch = Mathf.Clamp(mPitch, -2.5f, 1.5f);

        mRoll = 4.0f * randomness.x;
        mRoll = Mathf.Clamp(mRoll, -2.5f, 2.5f);

        mYaw = randomness.z - targettingStrength * relTarget.x;
        mYaw = Mathf.Clamp(mYaw, -2.5f, 2.5f);

        mVSlide = 0f;
        mVSlide = Mathf.Clamp(mVSlide, -2.5f, 2.5f);
    }

    public void HumanControl(InputDevice inDev)
    {
        // Full stick gives ±2.5, matching the AI clamp, but positive pitch is cut to 75%: a stick
        // Y of -1 gives 1.875.
        mPitch = -2.5f * inDev.LeftStickY.Value;
        if(mPitch > 0.0f)
        {
            mPitch *= 0.75f;
        }

        mRoll = -2.5f * inDev.LeftStickX.Value;
        mYaw = -2.5f * inDev.RightStickX.Value;
        mVSlide = 2.5f * inDev.RightStickY.Value;
    }

    public void Move()
    {
        // Perform Move...
        Rigidbody rb = mParent.GetRigidbody();
        float manoeverSpeedRatio = 10f * mParent.GetManoeverSpeed();

        rb.AddRelativeTorque(Vector3.forward * mRoll * 0.02f * 20f * rb.mass * manoeverSpeedRatio);
        rb.AddRelativeTorque(Vector3.left * mPitch * 0.02f * 295f * rb.mass * manoeverSpeedRatio);
        rb.AddRelativeTorque(Vector3.up * mYaw * 0.02f * -200f * rb.mass * manoeverSpeedRatio);
        rb.AddRelativeForce(Vector3.up * mVSlide * 0.02f * 190f * rb.mass * manoeverSpeedRatio);

    }
}
