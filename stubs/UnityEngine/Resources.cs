// Part of a stand-in for the Unity engine (headless, only what the game uses): Resources.Load from the folder
// Engine.ResourcesRoot, reading the plain file formats the project uses instead of Unity's asset database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Resources.Load(path) returns the cached asset for Resources/&lt;path&gt;.&lt;ext&gt;, null when there is none:
	/// .prefab -> GameObject template (instantiate it), .mat -> Material, .png -> Texture2D (size from the header),
	/// .txt -> TextAsset, .wav -> AudioClip (length from the header), .font -> Font.
	/// Assets are named after their file; a prefab keeps the name of its root `object` line.
	/// </summary>
	public static class Resources
	{
		static readonly string[] extensions = { ".prefab", ".mat", ".png", ".txt", ".wav", ".font" };
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		public static Object Load(string path)
		{
			if (path == null) return null;
			if (cache.TryGetValue(path, out Object cached) && cached) return cached;
			string file = FindFile(path);
			if (file == null) return null;
			Object asset = LoadFile(file);
			if (asset != null && !(asset is GameObject)) asset.name = Path.GetFileNameWithoutExtension(file);
			cache[path] = asset;
			return asset;
		}

		/// <summary>Nothing to free here.</summary>
		public static void UnloadUnusedAssets() { }

		internal static void ClearCache()
		{
			cache.Clear();
		}

		static string FindFile(string path)
		{
			string basePath = Path.Combine(Engine.ResourcesRoot, path.Replace('\\', '/'));
			foreach (string ext in extensions)
			{
				if (File.Exists(basePath + ext)) return basePath + ext;
			}
			return null;
		}

		static Object LoadFile(string file)
		{
			switch (Path.GetExtension(file))
			{
				case ".prefab": return LoadPrefab(file);
				case ".mat": return LoadMaterial(file);
				case ".png": return LoadPng(file);
				case ".txt": return new TextAsset { text = File.ReadAllText(file) };
				case ".wav": return LoadWav(file);
				case ".font": return new Font { text = File.ReadAllText(file) };
			}
			return null;
		}

		static Texture2D LoadPng(string file)
		{
			byte[] b = File.ReadAllBytes(file);
			if (b.Length < 24) return new Texture2D(1, 1);
			int w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
			int h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
			return new Texture2D(w, h);
		}

		static AudioClip LoadWav(string file)
		{
			byte[] b = File.ReadAllBytes(file);
			int byteRate = 0, dataSize = 0;
			for (int pos = 12; pos + 8 <= b.Length;)
			{
				string id = Encoding.ASCII.GetString(b, pos, 4);
				int size = BitConverter.ToInt32(b, pos + 4);
				if (id == "fmt " && pos + 16 <= b.Length) byteRate = BitConverter.ToInt32(b, pos + 16);
				if (id == "data") dataSize = size;
				pos += 8 + size + (size & 1);
			}
			return new AudioClip { length = byteRate > 0 ? (float)dataSize / byteRate : 0f };
		}

		/// <summary>Lines: shader NAME / texture PATH (or texture _Prop PATH) / color _Prop r g b a / float _Prop v.</summary>
		static Material LoadMaterial(string file)
		{
			Material m = new Material((Shader)null);
			foreach (string raw in File.ReadAllLines(file))
			{
				string[] p = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (p.Length < 2 || p[0].StartsWith("#")) continue;
				switch (p[0])
				{
					case "shader":
						m.shader = Shader.Find(string.Join(" ", p, 1, p.Length - 1));
						break;
					case "texture":
						if (p.Length >= 3) m.SetTexture(p[1], Load(p[2]) as Texture);
						else m.mainTexture = Load(p[1]) as Texture;
						break;
					case "color":
						m.SetColor(p[1], new Color(FloatAt(p, 2, 1f), FloatAt(p, 3, 1f), FloatAt(p, 4, 1f), FloatAt(p, 5, 1f)));
						break;
					case "float":
						m.SetFloat(p[1], FloatAt(p, 2, 0f));
						break;
					default:
						Debug.LogWarning("Material " + file + ": unknown line '" + raw.Trim() + "'");
						break;
				}
			}
			return m;
		}

		static float FloatAt(string[] p, int i, float fallback)
		{
			return i < p.Length ? float.Parse(p[i], inv) : fallback;
		}

		/// <summary>
		/// Tab-indented: `object NAME` at depth d is a child of the last object at depth d-1; its property lines
		/// (scale x y z, position x y z, euler x y z, component TYPE member=value ...) are at depth d+1.
		/// </summary>
		static GameObject LoadPrefab(string file)
		{
			List<GameObject> stack = new List<GameObject>();
			GameObject root = null;
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.TrimEnd('\r', ' ');
				int depth = 0;
				while (depth < line.Length && line[depth] == '\t') depth++;
				string content = line.Substring(depth).Trim();
				if (content.Length == 0 || content.StartsWith("#")) continue;
				string[] p = content.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (p[0] == "object")
				{
					GameObject go = new GameObject(content.Substring(6).Trim(), true);
					if (depth == 0)
					{
						if (root == null) root = go;
					}
					else if (depth - 1 < stack.Count)
					{
						go.transform.SetParentKeepLocal(stack[depth - 1].transform);
					}
					if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
					stack.Add(go);
					continue;
				}
				if (depth < 1 || depth - 1 >= stack.Count)
				{
					Debug.LogWarning("Prefab " + file + ": line without an object: " + content);
					continue;
				}
				GameObject owner = stack[depth - 1];
				switch (p[0])
				{
					case "scale":
						owner.transform.m_LocalScale = new Vector3(FloatAt(p, 1, 1f), FloatAt(p, 2, 1f), FloatAt(p, 3, 1f));
						break;
					case "position":
						owner.transform.m_LocalPosition = new Vector3(FloatAt(p, 1, 0f), FloatAt(p, 2, 0f), FloatAt(p, 3, 0f));
						break;
					case "euler":
						owner.transform.m_LocalRotation = Quaternion.Euler(FloatAt(p, 1, 0f), FloatAt(p, 2, 0f), FloatAt(p, 3, 0f));
						break;
					case "component":
						AddPrefabComponent(file, owner, p);
						break;
					default:
						Debug.LogWarning("Prefab " + file + ": unknown line '" + content + "'");
						break;
				}
			}
			return root;
		}

		static void AddPrefabComponent(string file, GameObject owner, string[] p)
		{
			Type type = p.Length > 1 ? FindComponentType(p[1]) : null;
			if (type == null)
			{
				Debug.LogWarning("Prefab " + file + ": no component type '" + (p.Length > 1 ? p[1] : "") + "'");
				return;
			}
			Component c = type == typeof(Transform) ? owner.transform : owner.AddComponent(type);
			// member=value pairs; a word without '=' continues the previous value (values with spaces).
			List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
			for (int i = 2; i < p.Length; i++)
			{
				int eq = p[i].IndexOf('=');
				if (eq > 0) pairs.Add(new KeyValuePair<string, string>(p[i].Substring(0, eq), p[i].Substring(eq + 1)));
				else if (pairs.Count > 0) pairs[pairs.Count - 1] = new KeyValuePair<string, string>(pairs[pairs.Count - 1].Key, pairs[pairs.Count - 1].Value + " " + p[i]);
			}
			foreach (KeyValuePair<string, string> pair in pairs)
			{
				if (!SetMember(c, pair.Key, pair.Value))
				{
					Debug.LogWarning("Prefab " + file + ": cannot set " + type.Name + "." + pair.Key + " = " + pair.Value);
				}
			}
		}

		/// <summary>Sets a field or property (any access level, base classes too), parsing the value by its type.</summary>
		internal static bool SetMember(object target, string member, string value)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, flags);
				if (f != null)
				{
					f.SetValue(target, Parse(f.FieldType, value));
					return true;
				}
				PropertyInfo prop = t.GetProperty(member, flags);
				if (prop != null && prop.GetSetMethod(true) != null)
				{
					prop.SetValue(target, Parse(prop.PropertyType, value));
					return true;
				}
			}
			return false;
		}

		static object Parse(Type type, string value)
		{
			if (type == typeof(string)) return value;
			if (type == typeof(int)) return int.Parse(value, inv);
			if (type == typeof(float)) return float.Parse(value, inv);
			if (type == typeof(bool)) return bool.Parse(value);
			if (type.IsEnum) return Enum.Parse(type, value);
			if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color))
			{
				string[] p = value.Split(',');
				if (type == typeof(Vector2)) return new Vector2(FloatAt(p, 0, 0f), FloatAt(p, 1, 0f));
				if (type == typeof(Vector3)) return new Vector3(FloatAt(p, 0, 0f), FloatAt(p, 1, 0f), FloatAt(p, 2, 0f));
				return new Color(FloatAt(p, 0, 1f), FloatAt(p, 1, 1f), FloatAt(p, 2, 1f), FloatAt(p, 3, 1f));
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				Object asset = Load(value);
				if (asset == null) throw new FileNotFoundException("No resource " + value);
				return asset;
			}
			return Convert.ChangeType(value, type, inv);
		}

		/// <summary>A Component type by simple name, in UnityEngine or the game's assembly.</summary>
		static Type FindComponentType(string name)
		{
			if (componentTypes.TryGetValue(name, out Type found)) return found;
			List<Assembly> assemblies = new List<Assembly> { typeof(Component).Assembly };
			try { assemblies.Add(Assembly.Load("Assembly-CSharp")); } catch (Exception) { }
			assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
			foreach (Assembly a in assemblies)
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t))
					{
						componentTypes[name] = t;
						return t;
					}
				}
			}
			return null;
		}
	}
}
