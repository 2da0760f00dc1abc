/*
 * Another pacer style with the same interface, AI only, since HumanControl does nothing. A very
 * large targetting gain drives pitch and yaw almost fully to their clamps toward the target, while
 * Perlin noise adds a drifting roll and vertical slide. Move turns roll into both a small roll
 * torque and a sideways force.
 */
using UnityEngine;
using InControl;

public class cTiger : iPacerStyle
{
    private mbPacer mParent;
    private float mRoll;
    private float mPitch;
    private float mYaw;
    private float mVSlide;
    private float mWiggleSeed;

    /// <summary>
    /// With this gain, a relTarget.x of 0.001 already gives yaw -4, clamped to -2, so aiming is
    /// close to all-or-nothing.
    /// </summary>
    private float targettingStrength = 4000.6f;
    
    public void Reset()
    {
        mRoll = 0f;
        mPitch = 0f;
        mYaw = 0f;
        mVSlide = 0f;
        mWiggleSeed = Random.value * 23489f;
    }

    public void SetPacer(mbPacer inPacer)
    {
        mParent = inPacer;
    }

    public void AiControl(Vector3 relTarget)
    {
        // The roll noise seed advances at 0.12 to 0.48 per second as the sine swings, which varies
        // how fast the roll wiggles.
        float wiggleSpeed = 0.3f * (1f + 0.6f * Mathf.Sin(Main.gGameTime * 0.2f));
        mWiggleSeed += Time.deltaTime * wiggleSpeed;

        mPitch = targettingStrength * relTarget.y;
        mPitch = Mathf.Clamp(mPitch, -1.5f, 2f);

        mRoll = 1.0f * Ont.Perlin(mWiggleSeed, 342f, 253f);
        mRoll = Mathf.Clamp(mRoll, -0.5f, 0.5f);

        mYaw = -targettingStrength * relTarget.x;
        mYaw = Mathf.Clamp(mYaw, -2f, 2f);

        // The noise input is the game time, so the slide varies over time.
        mVSlide = 1f * Ont.Perlin(Main.gGameTime * 0.5f, 283f, 243f);
        mVSlide = Mathf.Clamp(mVSlide, -2f, 2f);
    }

    public void HumanControl(InputDevice inDev)
    {
    }

    public void Move()
    {
        // Perform Move...
        Rigidbody rb = mParent.GetRigidbody();
        float manoeverSpeedRatio = 45f * mParent.GetManoeverSpeed();

        rb.AddRelativeTorque(Vector3.forward * mRoll * 0.02f * -0.5f * rb.mass * manoeverSpeedRatio);
        rb.AddRelativeForce(Vector3.left * mRoll * 0.02f * 29f * rb.mass * manoeverSpeedRatio);
        rb.AddRelativeTorque(Vector3.left * mPitch * 0.02f * 85f * rb.mass * manoeverSpeedRatio);
        rb.AddRelativeTorque(Vector3.up * mYaw * 0.02f * -10f * rb.mass * manoeverSpeedRatio);
        rb.AddRelativeForce(Vector3.up * mVSlide * 0.02f * 100f * rb.mass * manoeverSpeedRatio);

    }
}
