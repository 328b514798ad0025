// Engine stand-in (not Unity): vectors, Quaternion, Color, Mathf, Random.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
		public override string ToString() => $"({x:F1}, {y:F1})";
	}

	[Serializable]
	public struct Vector3 : IEquatable<Vector3>
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0f) { }

		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 back => new Vector3(0f, 0f, -1f);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		// Approximate equality, as in the engine.
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).x * (a - b).x + (a - b).y * (a - b).y + (a - b).z * (a - b).z < 1e-10f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0f, 1f);

		public bool Equals(Vector3 o) => x == o.x && y == o.y && z == o.z;
		public override bool Equals(object o) => o is Vector3 v && Equals(v);
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
	}

	[Serializable]
	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		// The engine's order: z, then x, then y.
		public static Quaternion Euler(Vector3 e)
		{
			float h = Mathf.Deg2Rad * 0.5f;
			var qx = new Quaternion(MathF.Sin(e.x * h), 0f, 0f, MathF.Cos(e.x * h));
			var qy = new Quaternion(0f, MathF.Sin(e.y * h), 0f, MathF.Cos(e.y * h));
			var qz = new Quaternion(0f, 0f, MathF.Sin(e.z * h), MathF.Cos(e.z * h));
			return qy * qx * qz;
		}

		public Vector3 eulerAngles
		{
			get
			{
				float ex = MathF.Asin(Mathf.Clamp(2f * (w * x - y * z), -1f, 1f));
				float ey = MathF.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y));
				float ez = MathF.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z));
				return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
			}
		}
		static float Degrees(float radians) => (radians / Mathf.Deg2Rad + 360f) % 360f;
	}

	[Serializable]
	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }
		public static Color white => new Color(1f, 1f, 1f, 1f);
		public static Color red => new Color(1f, 0f, 0f, 1f);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Color cyan => new Color(0f, 1f, 1f, 1f);
		public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
		public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
	}

	public static class Mathf
	{
		public const float Deg2Rad = MathF.PI / 180f;
		/// <summary>
		/// Only the two-value forms exist here; Unity's Mathf also offers Max and Min over any
		/// number of values.
		/// </summary>
		public static int Max(int a, int b) => Math.Max(a, b);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static int Min(int a, int b) => Math.Min(a, b);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static float Ceil(float f) => MathF.Ceiling(f);
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		// The int form excludes max, the float form includes it.
		public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
		public static float Range(float min, float max) => min + (max - min) * (float)(random.Next(0, 1 << 24) / (double)((1 << 24) - 1));
	}
}
