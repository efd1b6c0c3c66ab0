// Stand-in for the Unity engine (not the engine): maths, camera, 2D physics, sound and pictures.
// There is no sound or picture device here, so sound, sprites and particles keep state only.
using System;
using System.Linq;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }

		public void Set(float newX, float newY, float newZ) { x = newX; y = newY; z = newZ; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		// Degrees, turned about z, then x, then y, as Unity does.
		public Vector3 eulerAngles
		{
			// Only a setter here; Unity's eulerAngles can also be read back.
			set
			{
				double h = Math.PI / 360;
				double cx = Math.Cos(value.x * h), sx = Math.Sin(value.x * h), cy = Math.Cos(value.y * h);
				double sy = Math.Sin(value.y * h), cz = Math.Cos(value.z * h), sz = Math.Sin(value.z * h);
				w = (float)(cy * cx * cz + sy * sx * sz);
				x = (float)(cy * sx * cz + sy * cx * sz);
				y = (float)(sy * cx * cz - cy * sx * sz);
				z = (float)(cy * cx * sz - sy * sx * cz);
			}
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color red { get { return new Color(1, 0, 0); } }
		public static Color green { get { return new Color(0, 1, 0); } }
		public static Color blue { get { return new Color(0, 0, 1); } }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
		public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }

		/// <summary>
		/// Each channel is compared exactly in this stub; Unity's Color == goes through Vector4 and
		/// accepts a tiny difference.
		/// </summary>
		public static bool operator ==(Color p, Color q) { return p.r == q.r && p.g == q.g && p.b == q.b && p.a == q.a; }
		public static bool operator !=(Color p, Color q) { return !(p == q); }
		public override bool Equals(object other) { return other is Color c && this == c; }
		public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }
		public override string ToString() { return string.Format("RGBA({0:F2}, {1:F2}, {2:F2}, {3:F2})", r, g, b, a); }
	}

	public static class Mathf
	{
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
	}

	public static class Random
	{
		static readonly System.Random source = new System.Random();

		// The top is left out for ints and taken in for floats.
		public static int Range(int min, int max) { return min < max ? source.Next(min, max) : min; }
		public static float Range(float min, float max) { return min + (max - min) * (source.Next(0x1000001) / (float)0x1000000); }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	// An orthographic camera looking along z over a fixed 800 by 480 screen, 10 world units high.
	public sealed class Camera : Behaviour
	{
		const float Width = 800, Height = 480, PixelsPerUnit = 48;

		/// <summary>
		/// Any Camera found in the scene counts here, while Unity's Camera.main returns the first
		/// enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Width / 2) / PixelsPerUnit, c.y + (p.y - Height / 2) / PixelsPerUnit, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(Width / 2 + (p.x - c.x) * PixelsPerUnit, Height / 2 + (p.y - c.y) * PixelsPerUnit, p.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), new Vector3(0, 0, 1)); }
	}

	// A box of the given size about its object's position.
	public class Collider2D : Behaviour
	{
		public Vector2 size = new Vector2(1, 1);

		internal bool Holds(float px, float py)
		{
			Vector3 p = transform.position;
			return Math.Abs(px - p.x) < size.x / 2 && Math.Abs(py - p.y) < size.y / 2;
		}

		internal bool Overlaps(Collider2D other)
		{
			Vector3 p = transform.position, q = other.transform.position;
			return Math.Abs(p.x - q.x) < (size.x + other.size.x) / 2 && Math.Abs(p.y - q.y) < (size.y + other.size.y) / 2;
		}
	}

	public sealed class Collision2D
	{
		public readonly GameObject gameObject;
		internal Collision2D(GameObject other) { gameObject = other; }
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point)
		{
			// Only the first enabled box that holds the point is returned, and no layer mask or
			// depth range can be passed, unlike Unity's OverlapPoint.
			return Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.enabled && c.Holds(point.x, point.y));
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class Texture : Object
	{
		public Texture(string name) { this.name = name; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		internal AudioClip lastOneShot;
		bool playing;

		/// <summary>
		/// Stays true from Play until Stop because nothing ever finishes here; in Unity it turns
		/// false once a non-looping clip ends.
		/// </summary>
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip shot) { lastOneShot = shot; }
	}

	public sealed class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public sealed class ParticleSystem : Component
	{
		internal bool played;
		public void Play() { played = true; }
	}
}
