// Stand-in for the Unity engine: cameras, sprites, textures and sound; nothing is drawn or heard,
// the speaker prints what it plays.
using System;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		float fixedAspect;
		public RenderTexture targetTexture;

		public float aspect { get => fixedAspect > 0 ? fixedAspect : (float)Screen.width / Screen.height; set => fixedAspect = value; }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(
				c.x + (p.x / Screen.width * 2 - 1) * orthographicSize * aspect,
				c.y + (p.y / Screen.height * 2 - 1) * orthographicSize,
				c.z + p.z);
		}
	}

	public class Canvas : Behaviour { }

	public class Renderer : Behaviour { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public Color startColor, endColor;

		public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }

		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	// No renderer here, so the pixels stay blank.
	public class Texture2D : Texture
	{
		byte[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 4];
		}

		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			var png = new MemoryStream();
			new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlueAlpha, png);
			return png.ToArray();
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		bool muted;

		public bool mute {
			get => muted;
			set {
				if (muted != value) {
					Console.WriteLine((value ? "mute: " : "unmute: ") + clip?.name);
				}
				muted = value;
			}
		}

		public void Play() { PlayOneShot(clip); }
		public void PlayOneShot(AudioClip sound) { Console.WriteLine("sound: " + sound?.name + (muted ? " (muted)" : "")); }
		/// <summary>
		/// Stop does nothing in this stub, unlike Unity, where it halts the clip.
		/// </summary>
		public void Stop() { }
	}
}
