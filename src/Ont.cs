using UnityEngine;

/// <summary>
/// Shared maths helpers: easing, curves, smooth noise and a seeded random number generator, so
/// that runs repeat.
/// </summary>
public static class Ont
{
	static uint gRndState = 2463534242u;

	/// <summary>
	/// Exponential ease: the gap to target shrinks by a factor e every 1/rate seconds, whatever
	/// the frame time.
	/// </summary>
	public static float EaseTo(float cur, float target, float rate, float dt)
	{
		return target + (cur - target) * Mathf.Exp(-rate * dt);
	}

	public static Vector3 EaseVec3(Vector3 cur, Vector3 target, float rate, float dt)
	{
		return target + (cur - target) * Mathf.Exp(-rate * dt);
	}

	/// <summary>
	/// 0 at 0, tending to 1 as x grows (0.5 at x = scale); negative x gives the negative mirror.
	/// </summary>
	public static float CurveToOne(float x, float scale)
	{
		return x / (Mathf.Abs(x) + scale);
	}

	/// <summary>
	/// Blends x from linear (amount 0) to squared (amount 1), keeping the sign: 0, 1 and -1 stay put.
	/// </summary>
	public static float QuadUnitFloat(float x, float amount)
	{
		return x + (x * Mathf.Abs(x) - x) * amount;
	}

	/// <summary>
	/// Blends t (clamped to 0..1) from linear (smoothing 0) to an ease in and out (smoothing 1).
	/// </summary>
	public static float SmoothedLerp(float t, float smoothing)
	{
		t = Mathf.Clamp01(t);
		return t + (t * t * (3f - 2f * t) - t) * smoothing;
	}

	/// <summary>
	/// x modulo m, always in 0..m for positive m (-30 mod 360 gives 330).
	/// </summary>
	public static float FmodfPositive(float x, float m)
	{
		float r = x % m;
		return r < 0f ? r + m : r;
	}

	/// <summary>
	/// Smooth gradient noise, about -1..1, and 0 on whole-number points.
	/// </summary>
	public static float Perlin(float x, float y, float z)
	{
		int ix = Mathf.FloorToInt(x), iy = Mathf.FloorToInt(y), iz = Mathf.FloorToInt(z);
		float fx = x - ix, fy = y - iy, fz = z - iz;
		float u = Fade(fx), v = Fade(fy), w = Fade(fz);
		float x00 = Mathf.LerpUnclamped(Grad(ix, iy, iz, fx, fy, fz), Grad(ix + 1, iy, iz, fx - 1f, fy, fz), u);
		float x10 = Mathf.LerpUnclamped(Grad(ix, iy + 1, iz, fx, fy - 1f, fz), Grad(ix + 1, iy + 1, iz, fx - 1f, fy - 1f, fz), u);
		float x01 = Mathf.LerpUnclamped(Grad(ix, iy, iz + 1, fx, fy, fz - 1f), Grad(ix + 1, iy, iz + 1, fx - 1f, fy, fz - 1f), u);
		float x11 = Mathf.LerpUnclamped(Grad(ix, iy + 1, iz + 1, fx, fy - 1f, fz - 1f), Grad(ix + 1, iy + 1, iz + 1, fx - 1f, fy - 1f, fz - 1f), u);
		return Mathf.LerpUnclamped(Mathf.LerpUnclamped(x00, x10, v), Mathf.LerpUnclamped(x01, x11, v), w);
	}

	/// <summary>
	/// Three independent noise values from one point, one per axis.
	/// </summary>
	public static Vector3 Perlin3d(Vector3 p)
	{
		return new Vector3(Perlin(p.x, p.y, p.z), Perlin(p.x + 31.7f, p.y + 57.3f, p.z + 11.1f), Perlin(p.x + 73.9f, p.y + 19.5f, p.z + 43.3f));
	}

	static float Fade(float t)
	{
		return t * t * t * (t * (t * 6f - 15f) + 10f);
	}

	// One of twelve edge directions of a cube, picked by hashing the lattice point.
	static float Grad(int ix, int iy, int iz, float fx, float fy, float fz)
	{
		uint c = Hash((uint)ix * 73856093u ^ (uint)iy * 19349663u ^ (uint)iz * 83492791u) % 12u;
		float a = c < 8 ? fx : fy;
		float b = c < 4 ? fy : fz;
		return ((c & 1) == 0 ? a : -a) + ((c & 2) == 0 ? b : -b);
	}

	static uint Hash(uint h)
	{
		h ^= h >> 16;
		h *= 0x7feb352du;
		h ^= h >> 15;
		h *= 0x846ca68bu;
		h ^= h >> 16;
		return h;
	}

	/// <summary>
	/// Next number of the game's generator (xorshift); never 0.
	/// </summary>
	public static uint Rnd()
	{
		gRndState ^= gRndState << 13;
		gRndState ^= gRndState >> 17;
		gRndState ^= gRndState << 5;
		return gRndState;
	}

	/// <summary>
	/// 0..1 (1 excluded) from the generator.
	/// </summary>
	public static float RndFloat()
	{
		return (Rnd() >> 8) / 16777216f;
	}

	/// <summary>
	/// 0..1 (1 excluded), always the same for the same seed.
	/// </summary>
	public static float RndFloat(uint seed)
	{
		return (Hash(seed) >> 8) / 16777216f;
	}

	/// <summary>
	/// 0..range-1; 0 when range is 0 or less.
	/// </summary>
	public static int RangedRndInt(int range)
	{
		return range > 0 ? (int)(Rnd() % (uint)range) : 0;
	}

	public static int RangedRndInt(uint seed, int range)
	{
		return range > 0 ? (int)(Hash(seed) % (uint)range) : 0;
	}

	/// <summary>
	/// Each axis -1..1.
	/// </summary>
	public static Vector3 RndVec3()
	{
		return new Vector3(RndFloat() * 2f - 1f, RndFloat() * 2f - 1f, RndFloat() * 2f - 1f);
	}

	/// <summary>
	/// Adds up to +-amount per axis. Seed 0 (the default) draws from the generator; any other seed
	/// always adds the same offset.
	/// </summary>
	public static void Vec3AddNoise(this Vector3 v, out Vector3 result, float amount, uint seed = 0)
	{
		Vector3 noise = seed == 0 ? RndVec3() : new Vector3(RndFloat(seed) * 2f - 1f, RndFloat(seed ^ 0x9e3779b9u) * 2f - 1f, RndFloat(seed ^ 0x85ebca6bu) * 2f - 1f);
		result = v + noise * amount;
	}

	/// <summary>
	/// The rotation as one vector: axis times angle in degrees, angle within 0..180.
	/// </summary>
	public static Vector3 AngleAxisFromQuat(Quaternion q)
	{
		Vector3 axis = new Vector3(q.x, q.y, q.z);
		float w = q.w;
		if (w < 0f) { axis = -axis; w = -w; }
		float s = axis.magnitude;
		if (s < 1e-7f) { return Vector3.zero; }
		return axis * (2f * Mathf.Atan2(s, w) * Mathf.Rad2Deg / s);
	}

	public static Quaternion QuatFromAngleAxis(Vector3 angleAxis)
	{
		float angle = angleAxis.magnitude;
		if (angle < 1e-7f) { return Quaternion.identity; }
		return Quaternion.AngleAxis(angle, angleAxis / angle);
	}

	/// <summary>
	/// Direction on the ground plane for an angle in radians: 0 is forward, pi is back.
	/// </summary>
	public static Vector3 AngleToVec3(float angle)
	{
		return new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle));
	}

	/// <summary>
	/// Removes the part of v along the (unit) normal.
	/// </summary>
	public static Vector3 FlattenToNormal(Vector3 v, Vector3 normal)
	{
		return v - normal * Vector3.Dot(v, normal);
	}

	/// <summary>
	/// Knocks obj's rigidbody away from the other object with an impulse of the given size.
	/// </summary>
	public static void PingOff(GameObject obj, GameObject from, float force)
	{
		Rigidbody body = obj.GetComponent<Rigidbody>();
		if (body == null) { return; }
		Vector3 dir = (obj.transform.position - from.transform.position).normalized;
		body.AddForce(dir * force, ForceMode.Impulse);
	}

	/// <summary>
	/// Puts t and everything under it on the layer.
	/// </summary>
	public static void SetLayer(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		for (int i = 0; i < t.childCount; i++)
		{
			SetLayer(t.GetChild(i), layer);
		}
	}
}
