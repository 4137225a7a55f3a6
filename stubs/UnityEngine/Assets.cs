// Stand-in for Unity's engine: asset types (ScriptableObject, TextAsset, Texture, Texture2D, Sprite, AudioClip).
using System;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Host.CallObject(so, "Awake");
			Host.CallObject(so, "OnEnable");
			return so;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }
		public string text
		{
			get
			{
				int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}

	public class Texture : Object
	{
		internal int _w, _h;
		public virtual int width { get { return _w; } set { _w = value; } }
		public virtual int height { get { return _h; } set { _h = value; } }
	}

	public class Texture2D : Texture
	{
		/// <summary>
		/// Keeps only the size; unlike Unity's Texture2D, there is no pixel data behind it.
		/// </summary>
		public Texture2D(int width, int height) { _w = width; _h = height; }

		// Size from the PNG header (IHDR: big-endian width and height at bytes 16..23).
		internal static Texture2D FromPng(byte[] b)
		{
			if (b.Length < 24 || b[12] != 'I' || b[13] != 'H' || b[14] != 'D' || b[15] != 'R') return new Texture2D(0, 0);
			return new Texture2D(BE(b, 16), BE(b, 20));
		}
		static int BE(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds
		{
			get
			{
				Vector2 s = rect.size / pixelsPerUnit;
				Vector2 c = (rect.size * 0.5f - pivot) / pixelsPerUnit;
				return new Bounds(new Vector3(c.x, c.y, 0), new Vector3(s.x, s.y, 0));
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}
	}

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		// Length from the WAV header: fmt chunk (channels, rate, bits) and data chunk size.
		internal static AudioClip FromWav(byte[] b)
		{
			// The clip gets only the numbers from the header; unlike Unity's AudioClip, it holds
			// no sample data.
			var clip = new AudioClip();
			int ch = 1, rate = 0, bits = 16, i = 12;
			while (i + 8 <= b.Length)
			{
				string id = Encoding.ASCII.GetString(b, i, 4);
				int size = BitConverter.ToInt32(b, i + 4);
				if (id == "fmt " && i + 24 <= b.Length) { ch = BitConverter.ToInt16(b, i + 10); rate = BitConverter.ToInt32(b, i + 12); bits = BitConverter.ToInt16(b, i + 22); }
				else if (id == "data")
				{
					int frame = Math.Max(1, ch * bits / 8);
					clip.samples = Math.Max(0, Math.Min(size, b.Length - i - 8)) / frame;
					break;
				}
				i += 8 + size + (size & 1);
			}
			clip.channels = ch;
			clip.frequency = rate;
			clip.length = rate > 0 ? clip.samples / (float)rate : 0;
			return clip;
		}
	}
}
