// Stand-in for the Unity engine's assets and render/audio components (Texture2D, Material, Mesh,
// Renderer, Collider, Camera, Animation, AudioSource…): they hold their values and draw or play
// nothing. Texture2D reads a PNG's size and writes a valid blank PNG of its size.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; } = 1;
		public virtual int height { get; set; } = 1;
		public FilterMode filterMode = FilterMode.Bilinear;
		public float mipMapBias;
	}

	public class Texture2D : Texture
	{
		internal Texture2D() : this(1, 1) { }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Reads the image's size from its PNG header; false when the data is not a PNG.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only the size is taken from the header and no pixels are decoded. A JPG gives false
			// in this stub, unlike Unity, which loads JPG data too.
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
			{
				return false;
			}
			width = ReadInt(data, 16);
			height = ReadInt(data, 20);
			return true;
		}

		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

		/// <summary>A valid, blank (white) PNG of this texture's size.</summary>
		public byte[] EncodeToPNG()
		{
			// This stub always encodes a white image of the texture's size, unlike Unity, which
			// encodes the texture's own pixels.
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new byte[13];
			WriteInt(ihdr, 0, width);
			WriteInt(ihdr, 4, height);
			ihdr[8] = 8;
			ihdr[9] = 2;
			Chunk(png, "IHDR", ihdr);
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + width * 3];
				for (int i = 1; i < row.Length; i++) row[i] = 0xFF;
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static int ReadInt(byte[] d, int at) { return d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3]; }

		private static void WriteInt(byte[] d, int at, int v)
		{
			d[at] = (byte)(v >> 24);
			d[at + 1] = (byte)(v >> 16);
			d[at + 2] = (byte)(v >> 8);
			d[at + 3] = (byte)v;
		}

		private static void Chunk(Stream s, string type, byte[] data)
		{
			var len = new byte[4];
			WriteInt(len, 0, data.Length);
			s.Write(len, 0, 4);
			byte[] body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
			data.CopyTo(body, 4);
			s.Write(body, 0, body.Length);
			var crc = new byte[4];
			WriteInt(crc, 0, (int)Crc32(body));
			s.Write(crc, 0, 4);
		}

		private static uint Crc32(byte[] data)
		{
			uint c = 0xFFFFFFFF;
			foreach (byte b in data)
			{
				c ^= b;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			return ~c;
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// An unknown name still gives a shader in this stub, unlike Unity, which returns null.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		internal Material() { }

		public Material(Material source)
		{
			shader = source.shader;
			mainTexture = source.mainTexture;
			color = source.color;
			name = source.name;
		}

		public Material(Shader shader) { this.shader = shader; }

		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}

		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public Material sharedMaterial { get { return material; } set { material = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
	}

	/// <summary>
	/// An orthographic 2D camera of size 1, as NGUI's: the screen's height spans world y -1 to 1,
	/// centred on the screen.
	/// </summary>
	public class Camera : Behaviour
	{
		public static Camera main
		{
			// This stub returns any camera, or creates a new one when none exists, unlike Unity,
			// which returns the enabled camera tagged MainCamera, or null.
			get { return FindObjectOfType<Camera>() ?? new GameObject("Main Camera").AddComponent<Camera>(); }
		}

		private static float Half { get { return Screen.height / 2f; } }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return new Vector3((position.x - Screen.width / 2f) / Half, (position.y - Half) / Half, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * Half + Screen.width / 2f, position.y * Half + Half, position.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 world = ScreenToWorldPoint(position);
			return new Ray(new Vector3(world.x, world.y, -10f), Vector3.forward);
		}
	}

	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }

		public string playedClip;

		public bool Play()
		{
			// Playback ends at once in this stub, so isPlaying stays false, unlike Unity, where it
			// is true while the clip plays.
			isPlaying = false;
			return true;
		}

		public bool Play(string animation)
		{
			playedClip = animation;
			return Play();
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool mute;

		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; }

		public void Stop() { isPlaying = false; }

		public void Pause() { isPlaying = false; }

		public void PlayOneShot(AudioClip c) { }

		public void PlayOneShot(AudioClip c, float volumeScale) { }
	}
}
