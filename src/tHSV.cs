using System;
using UnityEngine;

/// <summary>
/// A colour as hue, saturation and value, each 0..1. A struct, so changing a copy leaves the
/// stored colour as it was.
/// </summary>
[Serializable]
public struct tHSV
{
	public float h;
	public float s;
	public float v;

	public Color ToColor()
	{
		float hh = (h - Mathf.Floor(h)) * 6f;
		int sector = (int)hh;
		float f = hh - sector;
		float p = v * (1f - s);
		float q = v * (1f - s * f);
		float t = v * (1f - s * (1f - f));
		switch (sector)
		{
			case 0: return new Color(v, t, p);
			case 1: return new Color(q, v, p);
			case 2: return new Color(p, v, t);
			case 3: return new Color(p, q, v);
			case 4: return new Color(t, p, v);
			default: return new Color(v, p, q);
		}
	}

	public static tHSV FromColor(Color c)
	{
		float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
		float delta = max - Mathf.Min(c.r, Mathf.Min(c.g, c.b));
		tHSV hsv = new tHSV();
		hsv.v = max;
		hsv.s = max > 0f ? delta / max : 0f;
		if (delta > 0f)
		{
			if (max == c.r) { hsv.h = (c.g - c.b) / delta; }
			else if (max == c.g) { hsv.h = (c.b - c.r) / delta + 2f; }
			else { hsv.h = (c.r - c.g) / delta + 4f; }
			hsv.h /= 6f;
			hsv.h -= Mathf.Floor(hsv.h);
		}
		return hsv;
	}
}
