// Stand-in for Unity 4's Resources.Load over the project's src/Assets/Resources folder; not Unity's own code.
// A file is found by its path without extension; the extension tells the asset type. A prefab is a
// small text file: a line an object, its path from the root ("." for the root) followed by the
// components it carries, each optionally followed by field=value settings of its public fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			Object asset;
			if (_cache.TryGetValue(path, out asset)) return asset;
			string root = Path.Combine(Engine.ProjectPath, "Assets", "Resources");
			string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
			string file = null;
			if (Directory.Exists(dir))
			{
				foreach (string candidate in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
				{
					if (Path.GetFileNameWithoutExtension(candidate) == Path.GetFileName(path)) { file = candidate; break; }
				}
			}
			asset = file == null ? null : Read(file);
			if (asset != null) asset.name = Path.GetFileName(path);
			_cache[path] = asset;
			return asset;
		}

		public static Object Load(string path, Type type)
		{
			Object o = Load(path);
			// Only the first file found under the name is checked against the type, so a miss
			// gives null even when another file of that type shares the name; Unity looks for an
			// asset of the given type.
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}

		/// <summary>
		/// Does nothing here, while Unity unloads assets that are no longer referenced.
		/// </summary>
		public static void UnloadUnusedAssets() { }

		private static Object Read(string file)
		{
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
			// These assets are made empty without reading the file, while Unity loads their pixel
			// or sound data.
			case ".png": case ".jpg": case ".tga": return new Texture2D();
			case ".mat": return new Material(File.ReadAllText(file).Trim());
			case ".wav": case ".ogg": case ".mp3": return new AudioClip();
			case ".ttf": case ".fontsettings": return new Font { material = new Material("font") };
			case ".prefab": return ReadPrefab(File.ReadAllLines(file));
			default: return new TextAsset { _bytes = File.ReadAllBytes(file) };
			}
		}

		private static GameObject ReadPrefab(string[] lines)
		{
			GameObject root = new GameObject("prefab", true);
			foreach (string raw in lines)
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				string[] tokens = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				GameObject go = root;
				if (tokens[0] != ".")
				{
					foreach (string part in tokens[0].Split('/'))
					{
						Transform child = go.transform.Find(part);
						if (child == null)
						{
							GameObject made = new GameObject(part, true);
							made.transform.SetParentRaw(go.transform);
							child = made.transform;
						}
						go = child.gameObject;
					}
				}
				Component current = null;
				for (int i = 1; i < tokens.Length; i++)
				{
					int eq = tokens[i].IndexOf('=');
					if (eq < 0)
					{
						current = (Component)Activator.CreateInstance(FindType(tokens[i]), true);
						current._gameObject = go;
						go._components.Add(current);
						continue;
					}
					string key = tokens[i].Substring(0, eq), value = tokens[i].Substring(eq + 1);
					if (current == null) SetObjectValue(go, key, value);
					else Set(current, key, value);
				}
			}
			return root;
		}

		private static void SetObjectValue(GameObject go, string key, string value)
		{
			switch (key)
			{
			case "position": go.transform.localPosition = (Vector3)Parse(typeof(Vector3), value); break;
			default: throw new FormatException("unknown prefab setting " + key);
			}
		}

		private static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			throw new TypeLoadException("prefab component " + name);
		}

		private static void Set(object c, string key, string value)
		{
			int dot = key.IndexOf('.');
			if (dot > 0)
			{
				Set(c.GetType().GetField(key.Substring(0, dot)).GetValue(c), key.Substring(dot + 1), value);
				return;
			}
			FieldInfo f = c.GetType().GetField(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) { f.SetValue(c, Parse(f.FieldType, value)); return; }
			PropertyInfo p = c.GetType().GetProperty(key);
			if (p == null) throw new MissingFieldException(c.GetType().Name, key);
			p.SetValue(c, Parse(p.PropertyType, value));
		}

		private static object Parse(Type type, string value)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			string[] parts = value.Split(',');
			Func<int, float> f = i => i < parts.Length ? float.Parse(parts[i], inv) : 0f;
			if (type == typeof(string)) return value;
			if (type == typeof(float)) return f(0);
			if (type == typeof(int)) return int.Parse(value, inv);
			if (type == typeof(bool)) return bool.Parse(value);
			if (type.IsEnum) return Enum.Parse(type, value);
			if (type == typeof(Vector2)) return new Vector2(f(0), f(1));
			if (type == typeof(Vector3)) return new Vector3(f(0), f(1), f(2));
			if (type == typeof(Color)) return new Color(f(0), f(1), f(2), parts.Length > 3 ? f(3) : 1f);
			if (type == typeof(string[])) return parts;
			if (typeof(Object).IsAssignableFrom(type)) return Load(value);
			throw new FormatException("prefab value of type " + type.Name);
		}
	}
}
