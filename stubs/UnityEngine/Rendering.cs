// Part of a stand-in for the Unity engine (headless, only what the game uses): Camera, renderers, materials, shaders,
// textures, text, fonts and the legacy particle emitter. Nothing is drawn; the state is kept so the game (and tests)
// can read it back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;

		/// <summary>The first enabled Camera on an active GameObject, in creation order.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.cameras)
				{
					if (!c.destroyed && c.enabled && c.gameObject.activeInHierarchy) return c;
				}
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>World point to pixels (0,0 bottom left) for an orthographic camera; z is the distance in front of it.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float x = (local.x / (orthographicSize * aspect) + 1f) * 0.5f * Screen.width;
			float y = (local.y / orthographicSize + 1f) * 0.5f * Screen.height;
			return new Vector3(x, y, local.z);
		}
	}

	/// <summary>
	/// Base of the renderers. material is the renderer's own copy of sharedMaterial, made on first use.
	/// </summary>
	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material m_SharedMaterial;
		[NonSerialized] Material m_OwnMaterial;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial
		{
			get { return m_SharedMaterial; }
			set { m_SharedMaterial = value; }
		}

		public Material material
		{
			get
			{
				if (m_SharedMaterial == null) return null;
				if (!ReferenceEquals(m_OwnMaterial, m_SharedMaterial))
				{
					m_OwnMaterial = new Material(m_SharedMaterial);
					m_OwnMaterial.name = m_SharedMaterial.name + " (Instance)";
					m_SharedMaterial = m_OwnMaterial;
				}
				return m_OwnMaterial;
			}
			set
			{
				m_SharedMaterial = value;
				m_OwnMaterial = value;
			}
		}

		/// <summary>World-space axis-aligned box of what is drawn.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	/// <summary>Draws a quad of 1x1 units around the transform's position, scaled and rotated with it.</summary>
	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				Transform t = transform;
				return Bounds.FromPoints(new Vector3[] {
					t.TransformPoint(new Vector3(-0.5f, -0.5f, 0f)), t.TransformPoint(new Vector3(0.5f, -0.5f, 0f)),
					t.TransformPoint(new Vector3(-0.5f, 0.5f, 0f)), t.TransformPoint(new Vector3(0.5f, 0.5f, 0f)) });
			}
		}
	}

	/// <summary>A polyline; bounds is the box around its points.</summary>
	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];
		public bool useWorldSpace = true;
		float m_StartWidth = 1f, m_EndWidth = 1f;
		Color m_StartColor = Color.white, m_EndColor = Color.white;

		public void SetVertexCount(int count)
		{
			Array.Resize(ref m_Positions, Math.Max(0, count));
		}

		public void SetPosition(int index, Vector3 position)
		{
			m_Positions[index] = position;
		}

		public void SetWidth(float start, float end)
		{
			m_StartWidth = start;
			m_EndWidth = end;
		}

		public void SetColors(Color start, Color end)
		{
			m_StartColor = start;
			m_EndColor = end;
		}

		public override Bounds bounds
		{
			get
			{
				Vector3[] points = new Vector3[m_Positions.Length];
				for (int i = 0; i < points.Length; i++)
				{
					points[i] = useWorldSpace ? m_Positions[i] : transform.TransformPoint(m_Positions[i]);
				}
				return Bounds.FromPoints(points);
			}
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		/// <summary>The shader of that name (every name exists here).</summary>
		public static Shader Find(string name)
		{
			if (!shaders.TryGetValue(name, out Shader s) || s.destroyed)
			{
				s = new Shader();
				s.name = name;
				shaders[name] = s;
			}
			return s;
		}
	}

	/// <summary>
	/// A shader and its named properties. mainTexture is "_MainTex", color is "_Color".
	/// </summary>
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Shader shader { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTextureScale = source.mainTextureScale;
			foreach (KeyValuePair<string, Color> p in source.colors) colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, float> p in source.floats) floats[p.Key] = p.Value;
			foreach (KeyValuePair<string, Texture> p in source.textures) textures[p.Key] = p.Value;
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		/// <summary>The colour set under that name; white when none was.</summary>
		public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { return floats.TryGetValue(propertyName, out float f) ? f : 0f; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return textures.TryGetValue(propertyName, out Texture t) ? t : null; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	/// <summary>A texture with pixels kept in memory (allocated on first use).</summary>
	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		internal Texture2D(Texture2D source)
		{
			name = source.name;
			width = source.width;
			height = source.height;
			if (source.pixels != null) pixels = (Color[])source.pixels.Clone();
		}

		Color[] Pixels
		{
			get
			{
				if (pixels == null) pixels = new Color[Math.Max(0, width * height)];
				return pixels;
			}
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			Pixels[y * width + x] = color;
		}

		/// <summary>Uploads to the GPU in Unity; nothing to do here.</summary>
		public void Apply() { }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; } = "";
	}

	public class Font : Object
	{
		internal string text = "";
	}

	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
	}

	public enum TextAlignment
	{
		Left, Center, Right
	}

	public class TextMesh : Component
	{
		public string text = "";
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public float lineSpacing = 1f;
		public int fontSize;
		public Color color = Color.white;
		public Font font;
	}

	/// <summary>Legacy particle emitter; only its switches are kept (nothing is simulated).</summary>
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool enabled = true;

		public void ClearParticles() { }
		public void Emit() { }
	}
}
