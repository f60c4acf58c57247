// Stands in for the Unity engine: Mathf, the float maths helpers.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Asin(float f) { return (float)Math.Asin(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min) value = min;
			else if (value > max) value = max;
			return value;
		}
		public static int Clamp(int value, int min, int max)
		{
			if (value < min) value = min;
			else if (value > max) value = max;
			return value;
		}
		public static float Clamp01(float value)
		{
			if (value < 0f) return 0f;
			if (value > 1f) return 1f;
			return value;
		}

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float LerpAngle(float a, float b, float t)
		{
			float delta = Repeat(b - a, 360f);
			if (delta > 180f) delta -= 360f;
			return a + delta * Clamp01(t);
		}
		public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0f, length); }
		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - Abs(t - length);
		}
		public static float DeltaAngle(float current, float target)
		{
			float delta = Repeat(target - current, 360f);
			if (delta > 180f) delta -= 360f;
			return delta;
		}

		// Gradient noise over the plane (a plain Perlin noise), in [0, 1].
		public static float PerlinNoise(float x, float y)
		{
			int xi = FloorToInt(x) & 255, yi = FloorToInt(y) & 255;
			float xf = x - Floor(x), yf = y - Floor(y);
			float u = Fade(xf), v = Fade(yf);
			int aa = Perm(Perm(xi) + yi), ab = Perm(Perm(xi) + yi + 1);
			int ba = Perm(Perm(xi + 1) + yi), bb = Perm(Perm(xi + 1) + yi + 1);
			float x1 = LerpRaw(Grad(aa, xf, yf), Grad(ba, xf - 1f, yf), u);
			float x2 = LerpRaw(Grad(ab, xf, yf - 1f), Grad(bb, xf - 1f, yf - 1f), u);
			// Integer points give exactly 0.5 here, because xf and yf are 0 and every gradient is
			// then 0, and the result is clamped to [0, 1]; Unity's PerlinNoise gives other values
			// for the same input and can fall slightly outside that range.
			return Clamp01((LerpRaw(x1, x2, v) + 1f) * 0.5f);
		}
		static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }
		static float LerpRaw(float a, float b, float t) { return a + (b - a) * t; }
		static int Perm(int i)
		{
			unchecked
			{
				uint h = (uint)(i & 255) * 2654435761u;
				h ^= h >> 13; h *= 0x5bd1e995u; h ^= h >> 15;
				return (int)(h & 255);
			}
		}
		static float Grad(int hash, float x, float y)
		{
			switch (hash & 3)
			{
				case 0: return x + y;
				case 1: return -x + y;
				case 2: return x - y;
				default: return -x - y;
			}
		}
	}
}
