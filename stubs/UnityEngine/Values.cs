// Stand-in for UnityEngine (the Unity 4 engine, which cannot run here): its value types, maths, random numbers and time.
using System;
using System.Globalization;

namespace UnityEngine {
	/// <summary>
	/// Value types and helpers, with Time read from Player's frame counter.
	/// </summary>
	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static float Distance(Vector3 a, Vector3 b) {
			Vector3 d = a - b;
			return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
		}

		// t is clamped to [0, 1].
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
			t = Math.Clamp(t, 0f, 1f);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z);
		}
	}

	public struct Vector2 {
		public float x;
		public float y;

		public static implicit operator Vector3(Vector2 v) {
			return new Vector3(v.x, v.y, 0f);
		}
	}

	public struct Quaternion {
		/// <summary>
		/// Has no components, unlike Unity's identity, which is (0, 0, 0, 1).
		/// </summary>
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Rect {
	}

	public static class Mathf {
		public static float Abs(float f) {
			return Math.Abs(f);
		}
	}

	public static class Random {
		private static System.Random s_random = new System.Random();

		// max is excluded.
		public static int Range(int min, int max) {
			return s_random.Next(min, max);
		}

		/// <summary>
		/// Unlike Unity, whose float Range includes max, this scales NextDouble, which stays below
		/// 1.
		/// </summary>
		public static float Range(float min, float max) {
			return min + (float)s_random.NextDouble() * (max - min);
		}
	}

	// Each frame is 1/30 s of game time, however long it takes to run.
	public static class Time {
		public static float time { get { return Player.s_frame / 30f; } }
		public static float deltaTime { get { return 1f / 30f; } }
	}
}
