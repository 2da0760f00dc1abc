using UnityEngine;
using Xunit;

public class OntTests
{
	[Fact]
	public void CurveToOneKeepsTheSignAndTendsToOne()
	{
		Assert.Equal(0f, Ont.CurveToOne(0f, 5f));
		Assert.Equal(0.5f, Ont.CurveToOne(5f, 5f), 5);
		Assert.Equal(-0.5f, Ont.CurveToOne(-5f, 5f), 5);
		float far = Ont.CurveToOne(1e6f, 5f);
		Assert.True(far > 0.999f && far < 1f);
	}

	[Fact]
	public void RangedRndIntStaysInRangeAndGivesZeroForNoRange()
	{
		Assert.Equal(0, Ont.RangedRndInt(0));
		Assert.Equal(0, Ont.RangedRndInt(-1));
		Assert.Equal(0, Ont.RangedRndInt(7u, -3));
		var seen = new bool[3];
		for (int i = 0; i < 200; i++)
		{
			int r = Ont.RangedRndInt(3);
			Assert.InRange(r, 0, 2);
			seen[r] = true;
		}
		Assert.All(seen, Assert.True);
	}

	[Fact]
	public void FmodfPositiveWrapsNegativesIntoRange()
	{
		Assert.Equal(330f, Ont.FmodfPositive(-30f, 360f), 3);
		Assert.Equal(10f, Ont.FmodfPositive(370f, 360f), 3);
		Assert.Equal(350f, Ont.FmodfPositive(-730f, 360f), 3);
	}

	[Fact]
	public void SeededNumbersRepeat()
	{
		Assert.Equal(Ont.RndFloat(1234u), Ont.RndFloat(1234u));
		Assert.NotEqual(Ont.RndFloat(1234u), Ont.RndFloat(1235u));
		Assert.Equal(Ont.RangedRndInt(99u, 1000), Ont.RangedRndInt(99u, 1000));
		Vector3 a, b;
		Ont.Vec3AddNoise(Vector3.zero, out a, 20f, 42u);
		Ont.Vec3AddNoise(Vector3.zero, out b, 20f, 42u);
		Assert.Equal(a.x, b.x);
		Assert.True(a.magnitude > 0f && Mathf.Abs(a.x) <= 20f);
	}

	[Fact]
	public void PerlinIsSignedAndBounded()
	{
		float min = 0f, max = 0f;
		for (int i = 0; i < 500; i++)
		{
			float n = Ont.Perlin(i * 0.37f, i * 0.11f + 3.3f, 0.4f);
			min = Mathf.Min(min, n);
			max = Mathf.Max(max, n);
		}
		Assert.True(min < -0.1f && max > 0.1f);
		Assert.True(min >= -1.1f && max <= 1.1f);
	}

	[Fact]
	public void AngleAxisRoundTripsAQuaternion()
	{
		Quaternion q = Quaternion.Euler(30f, 70f, -20f);
		Vector3 aa = Ont.AngleAxisFromQuat(q);
		Assert.Equal(Quaternion.Angle(Quaternion.identity, q), aa.magnitude, 2);
		Assert.True(Quaternion.Angle(q, Ont.QuatFromAngleAxis(aa)) < 0.05f);
	}

	[Fact]
	public void HsvRoundTripsAColour()
	{
		Color c = new Color(0.8f, 0.3f, 0.1f);
		Color back = tHSV.FromColor(c).ToColor();
		Assert.Equal(c.r, back.r, 4);
		Assert.Equal(c.g, back.g, 4);
		Assert.Equal(c.b, back.b, 4);
		tHSV blue = tHSV.FromColor(Color.blue);
		Assert.Equal(2f / 3f, blue.h, 4);
		Assert.Equal(1f, blue.s);
	}
}
