using System;
using UnityEngine;

/// <summary>
/// Polar coordinates of a camera around the point it looks at: distance d, vertical (elevation)
/// angle v and horizontal angle h, both in degrees.
/// </summary>
[Serializable]
public class Polar
{
	public float d;
	public float v;
	public float h;

	public Polar()
	{
	}

	public Polar(float d, float v, float h)
	{
		this.d = d;
		this.v = v;
		this.h = h;
	}

	public object Clone()
	{
		return new Polar(d, v, h);
	}

	/// <summary>
	/// Offset from the centre to the camera: the camera sits d away, raised by v and turned by h.
	/// </summary>
	public Vector3 ToPosition()
	{
		return Quaternion.Euler(v, h, 0f) * (Vector3.back * d);
	}

	/// <summary>
	/// Interpolates each part; the angles take the shorter way round.
	/// </summary>
	public static Polar Lerp(Polar a, Polar b, float t)
	{
		return new Polar(Mathf.Lerp(a.d, b.d, t), Mathf.LerpAngle(a.v, b.v, t), Mathf.LerpAngle(a.h, b.h, t));
	}
}
