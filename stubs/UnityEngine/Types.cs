// Stand-in for the Unity engine's value types, maths, logging, textures, downloads and attributes.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine {
	public struct Vector2 {
		public float x;
		public float y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 right { get { return new Vector2(1, 0); } }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) {
			return a + (b - a) * Mathf.Clamp01(t);
		}

		public static float Distance(Vector2 a, Vector2 b) {
			return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
	}

	public static class Mathf {
		public static float Abs(float f) { return Math.Abs(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Clamp01(float f) { return Math.Max(0, Math.Min(1, f)); }
	}

	public static class Random {
		static System.Random generator = new System.Random();

		// The upper bound is excluded.
		public static int Range(int min, int max) { return generator.Next(min, max); }
	}

	public class AnimationCurve {
		float timeStart, valueStart, timeEnd, valueEnd;

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
			AnimationCurve curve = new AnimationCurve();
			curve.timeStart = timeStart;
			curve.valueStart = valueStart;
			curve.timeEnd = timeEnd;
			curve.valueEnd = valueEnd;
			return curve;
		}

		public float Evaluate(float time) {
			return this.valueStart + (this.valueEnd - this.valueStart) * Mathf.Clamp01((time - this.timeStart) / (this.timeEnd - this.timeStart));
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public class HeaderAttribute : Attribute {
		public HeaderAttribute(string header) {}
	}

	public class SpaceAttribute : Attribute {
		public SpaceAttribute(float height) {}
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	public static class Application {
		public static string bundleIdentifier;
	}

	public class Texture : Object {}

	public class Texture2D : Texture {}

	// Reads a file or http url; a coroutine that yields it resumes the next frame.
	public class WWW {
		static HttpClient client = new HttpClient();
		public string url;
		public string error;
		public byte[] bytes;

		public WWW(string url) {
			this.url = url;
			try {
				Uri uri = new Uri(url);
				// In this stub the whole download happens in the constructor, so the WWW is
				// finished when created; Unity's WWW downloads in the background, and a coroutine
				// that yields it resumes when it is done.
				this.bytes = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : client.GetByteArrayAsync(uri).Result;
			} catch(Exception e) {
				this.error = e.Message;
			}
		}

		/// <summary>
		/// Each read returns a new, empty Texture2D named after the url, and the bytes go unused;
		/// Unity's texture is decoded from the downloaded image.
		/// </summary>
		public Texture2D texture { get { return this.error == null ? new Texture2D() { name = this.url } : null; } }
	}
}

namespace UnityEngine.SceneManagement {
	public class SceneManager {}
}
