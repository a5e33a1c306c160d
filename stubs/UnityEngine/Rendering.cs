// Stand-in for the Unity engine (Renderer, Material, Texture, Texture2D, Camera, ParticleSystem): nothing
// is drawn; materials and textures only hold the values the scripts set and read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material mat;

		// Each renderer gets its own material on first use.
		public Material material
		{
			get { return mat ?? (mat = new Material()); }
			set { mat = value; }
		}

		internal override void CopiedFrom(Component original)
		{
			if (mat != null) mat = new Material(mat);
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Color color = Color.white;
		public Texture mainTexture;

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 offset;
			return offsets.TryGetValue(propertyName, out offset) ? offset : new Vector2(0f, 0f);
		}
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode = FilterMode.Bilinear;

		protected Texture() { }
	}

	public class Texture2D : Texture
	{
		readonly Color[] pixels;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		// New pixels are transparent black (as stored by the format).
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			pixels = new Color[width * height];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(Color.clear);
		}

		// What the format keeps of a colour: no alpha in RGB24, only alpha in Alpha8.
		Color Stored(Color c)
		{
			if (format == TextureFormat.RGB24) c.a = 1f;
			else if (format == TextureFormat.Alpha8) c.r = c.g = c.b = 1f;
			return c;
		}

		// Coordinates outside the texture are clamped to its edge.
		public Color GetPixel(int x, int y)
		{
			if (pixels.Length == 0) return Color.clear;
			return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("SetPixels needs width * height colours");
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(colors[i]);
		}

		public void Apply() { }
	}

	public class Camera : Behaviour
	{
	}

	// Plays from creation when playOnAwake is left true; Play and Stop set the state explicitly.
	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		bool? playing;

		public bool isPlaying { get { return playing ?? playOnAwake; } }

		public void Play() { playing = true; }

		public void Stop() { playing = false; }

		internal override void CopiedFrom(Component original) { playing = null; }
	}
}

// Stand-in for the depth-of-field image-effect script on the trick camera (global namespace, as the
// game uses it): it only holds the focal point.
public class DepthOfField : UnityEngine.MonoBehaviour
{
	public UnityEngine.Transform focalPoint;
}
