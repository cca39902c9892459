// Stand-in for the Unity 4 engine loop and its services (Time, Screen, Application, Debug, Input,
// PlayerPrefs, LayerMask), written from the calls the game makes; not Unity's own code.
// Engine is the surface a host drives: frames, finger touches and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private static readonly List<GameObject> _objects = new List<GameObject>();
		private static readonly List<Object> _pendingDestroy = new List<Object>();
		private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		private static string _pendingScene;
		private static float _fixedAccumulator;
		private static string _projectPath;

		static Engine() { NativePlugins.Register(); }

		public const float FIXED_STEP = 0.02f;
		public const float FRAME_TIME = 1f / 60f;

		/// Builds the root objects of a scene by its name; the host sets it.
		public static Action<string> SceneBuilder;
		/// Every line the game logs (Debug.Log, OpenURL, scene loads).
		public static Action<string> LogPrinted;

		/// The game's project folder (holding Assets/Resources and ProjectSettings): found above the program.
		public static string ProjectPath
		{
			get
			{
				if (_projectPath != null) return _projectPath;
				for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
				{
					string candidate = Path.Combine(dir, "src");
					if (Directory.Exists(Path.Combine(candidate, "Assets", "Resources"))) return _projectPath = candidate;
				}
				throw new DirectoryNotFoundException("src/Assets/Resources not found above " + AppContext.BaseDirectory);
			}
			set { _projectPath = value; }
		}

		internal static void Register(GameObject go) { _objects.Add(go); }
		internal static IEnumerable<GameObject> Objects() { return _objects.ToArray(); }
		public static IEnumerable<GameObject> RootObjects()
		{
			foreach (GameObject go in _objects.ToArray()) if (go.Alive && go.transform.parent == null) yield return go;
		}

		public static string LoadedLevelName { get; private set; }

		/// Destroys the scene's objects and loads the named scene at once. What the game keeps with
		/// DontDestroyOnLoad stays, as it does through a scene load: the game's statics point at it.
		public static void Reset(string scene)
		{
			// what an OnDestroy makes while the scene is torn down goes in the next pass
			for (int pass = 0; pass < 3; pass++)
			{
				foreach (GameObject go in _objects.ToArray()) if (go.transform.parent == null && !go._keepOnLoad) DestroyNow(go);
			}
			_pendingDestroy.Clear();
			Input.Clear();
			Time.Reset();
			_fixedAccumulator = 0;
			_pendingScene = null;
			if (scene != null) LoadScene(scene);
		}

		internal static void RequestScene(string name) { _pendingScene = name; }

		private static void LoadScene(string name)
		{
			LoadedLevelName = name;
			Debug.Print("LoadLevel: " + name);
			if (SceneBuilder != null) SceneBuilder(name);
		}

		/// Runs one frame: fixed steps, Update, coroutines, LateUpdate, OnGUI, then end-of-frame work.
		public static void Frame()
		{
			Input.BeginFrame();
			// Every frame advances time by a fixed 1/60 s here, unlike Unity, which measures the
			// real time that has passed.
			Time.BeginFrame(FRAME_TIME);
			NativePlugins.Deliver();
			// The fixed-step total grows by unscaled frame time, so FixedUpdate keeps running when
			// timeScale is 0, unlike Unity, which stops calling FixedUpdate then.
			_fixedAccumulator += FRAME_TIME;
			while (_fixedAccumulator >= FIXED_STEP - 1e-6f)
			{
				_fixedAccumulator -= FIXED_STEP;
				Time.deltaTime = FIXED_STEP;
				StartPending();
				CallAll("FixedUpdate");
			}
			Time.deltaTime = FRAME_TIME * Time.timeScale;
			StartPending();
			CallAll("Update");
			StepCoroutines();
			CallAll("LateUpdate");
			GUI.Shown.Clear();
			GUI.ShownColours.Clear();
			CallAll("OnGUI");
			EndFrame();
		}

		/// Runs frames for the given number of seconds.
		public static void Run(float seconds)
		{
			int frames = Mathf.CeilToInt(seconds / FRAME_TIME - 1e-3f);
			for (int i = 0; i < frames; i++) Frame();
		}

		private static void EndFrame()
		{
			while (_pendingDestroy.Count > 0)
			{
				Object[] list = _pendingDestroy.ToArray();
				_pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
			if (_pendingScene != null)
			{
				string scene = _pendingScene;
				_pendingScene = null;
				foreach (GameObject go in _objects.ToArray())
				{
					if (go.Alive && go.transform.parent == null && !go._keepOnLoad) DestroyNow(go);
				}
				LoadScene(scene);
			}
			Input.EndFrame();
		}

		/// The app going to the background (true) or coming back (false).
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in Behaviours()) if (b.gameObject.activeInHierarchy) Call(b, "OnApplicationPause", paused);
		}

		private static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in _objects.ToArray())
			{
				if (!go.Alive) continue;
				foreach (Component c in go._components.ToArray()) if (c is MonoBehaviour && c.Alive) list.Add((MonoBehaviour)c);
			}
			return list;
		}

		private static void StartPending()
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				if (!b._started && b._awoken && b.enabled && b.Alive && b.gameObject.activeInHierarchy)
				{
					b._started = true;
					object result = Call(b, "Start", null);
					if (result is IEnumerator) StartCoroutine(b, (IEnumerator)result, "Start");
				}
			}
		}

		private static void CallAll(string method)
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b._started && b.enabled && b.Alive && b.gameObject.activeInHierarchy) Call(b, method, null);
			}
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo m;
			if (_methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
				}
			}
			_methods[key] = m;
			return m;
		}

		/// Calls a message method by name if the behaviour has one; an argument the method does not take is dropped.
		internal static object Call(Behaviour b, string method, object arg)
		{
			MethodInfo m = FindMethod(b.GetType(), method);
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
			try { return m.Invoke(b, args); }
			catch (TargetInvocationException e)
			{
				// as in Unity, a script's exception is logged and the frame goes on
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// ---- lifecycle ----
		internal static void Activate(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null) return;
			if (!b._awoken)
			{
				b._awoken = true;
				Call(b, "Awake", null);
			}
			if (b.enabled && b.Alive && b.gameObject.activeInHierarchy) Call(b, "OnEnable", null);
		}

		internal static void OnActiveChanged(GameObject go, bool nowActive)
		{
			if (nowActive && !go.activeInHierarchy) return;
			foreach (Component c in go._components.ToArray())
			{
				if (!c.Alive) continue;
				if (nowActive) Activate(c);
				else if (c is Behaviour)
				{
					Behaviour b = (Behaviour)c;
					if (b._awoken && b.enabled) Call(b, "OnDisable", null);
					if (b is MonoBehaviour) ((MonoBehaviour)b).StopAllCoroutines();
				}
			}
			foreach (Transform child in go.transform._children.ToArray())
			{
				if (child.gameObject._activeSelf) OnActiveChanged(child.gameObject, nowActive);
			}
		}

		internal static void QueueDestroy(Object o) { if (!_pendingDestroy.Contains(o)) _pendingDestroy.Add(o); }

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform._children.ToArray()) DestroyNow(child.gameObject);
				bool wasActive = go.activeInHierarchy;
				foreach (Component c in go._components.ToArray()) DestroyComponent(c, wasActive);
				go.transform.DetachRaw();
				go._destroyed = true;
				_objects.Remove(go);
				return;
			}
			Component comp = o as Component;
			if (comp != null)
			{
				// Destroying a Transform destroys its whole GameObject here, unlike Unity, which
				// refuses to destroy a Transform and logs an error.
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				DestroyComponent(comp, comp.gameObject.activeInHierarchy);
				comp.gameObject._components.Remove(comp);
				return;
			}
			o._destroyed = true;
			o.OnDestroyed();
		}

		private static void DestroyComponent(Component c, bool wasActive)
		{
			Behaviour b = c as Behaviour;
			if (b != null && b._awoken)
			{
				if (wasActive && b.enabled) Call(b, "OnDisable", null);
				if (b is MonoBehaviour) ((MonoBehaviour)b).StopAllCoroutines();
				Call(b, "OnDestroy", null);
			}
			c._destroyed = true;
			c.OnDestroyed();
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine co = new Coroutine { _owner = owner, _name = name };
			if (routine == null) { co._done = true; return co; }
			co._stack.Push(routine);
			owner._coroutines.Add(co);
			Step(co);
			return co;
		}

		private static void StepCoroutines()
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				if (!b.gameObject.activeInHierarchy) continue;
				foreach (Coroutine co in b._coroutines.ToArray())
				{
					if (co._done || !b.Alive) continue;
					if (co._waitFor is Coroutine && !((Coroutine)co._waitFor)._done) continue;
					Step(co);
				}
				b._coroutines.RemoveAll(c => c._done);
			}
		}

		private static void Step(Coroutine co)
		{
			co._waitFor = null;
			while (!co._done && co._stack.Count > 0)
			{
				IEnumerator top = co._stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { co._done = true; Debug.LogException(e); return; }
				if (co._done) return;
				if (!more)
				{
					co._stack.Pop();
					if (co._stack.Count == 0) co._done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { co._stack.Push((IEnumerator)y); continue; }
				if (y is Coroutine) co._waitFor = y;
				return;
			}
		}

		// ---- cloning ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null) return original.CloneAsset();

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component) ((Component)pair.Value).CopyFrom((Component)pair.Key, map);
			}
			if (copy.activeInHierarchy) OnActiveChanged(copy, true);
			return original is Component ? map[original] : copy;
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy._activeSelf = source._activeSelf;
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.hideFlags = source.hideFlags;
			copy.transform.SetParentRaw(parent);
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source._components)
			{
				if (c is Transform || !c.Alive) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n._gameObject = copy;
				copy._components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform._children) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		internal static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Array a = value as Array;
			if (a != null)
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			if (value != null && !value.GetType().IsValueType && value.GetType().IsSerializable && !(value is string) && !(value is Delegate))
			{
				// Unity copies a serialisable class field by value
				object copy = Activator.CreateInstance(value.GetType(), true);
				// Only public fields of a nested serialisable object are copied, unlike Unity,
				// which also copies private fields marked SerializeField.
				foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					if (!f.IsNotSerialized) f.SetValue(copy, Remap(f.GetValue(value), map));
				}
				return copy;
			}
			return value;
		}
	}

	public static class Time
	{
		public static float deltaTime;
		public static float time { get; private set; }
		public static float timeScale = 1f;
		internal static void BeginFrame(float dt) { time += dt * timeScale; }
		internal static void Reset() { time = 0; deltaTime = 0; }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 640x1136 here, unlike Unity, which reports the device's
		/// screen.
		/// </summary>
		public static int width = 640;
		public static int height = 1136;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		private static LogCallback _logCallback;
		/// <summary>
		/// The platform reports IPhonePlayer whatever the host runs on, unlike Unity, which reports
		/// the real platform.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.IPhonePlayer;
		public static int targetFrameRate = -1;
		public static string loadedLevelName { get { return Engine.LoadedLevelName; } }
		public static void LoadLevel(string name) { Engine.RequestScene(name); }
		/// <summary>
		/// OpenURL only logs the address here; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Print("OpenURL: " + url); }
		public static void RegisterLogCallback(LogCallback callback) { _logCallback = callback; }
		internal static void Report(string message, string stack, LogType type) { if (_logCallback != null) _logCallback(message, stack, type); }
	}

	public static class Debug
	{
		internal static void Print(string line) { if (Engine.LogPrinted != null) Engine.LogPrinted(line); }
		private static void Write(object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Print((type == LogType.Log ? "" : type + ": ") + text);
			Application.Report(text, Environment.StackTrace, type);
		}
		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogException(Exception e) { Write(e.ToString(), LogType.Exception); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Escape = 27, Space = 32, BackQuote = 96 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		/// <summary>
		/// tapCount is always 1 here, unlike Unity, which counts quick repeated taps.
		/// </summary>
		public int tapCount;
	}

	public static class Input
	{
		private class Finger { public int id; public Vector2 position, previous; public bool isNew, released; }
		private static readonly List<Finger> _fingers = new List<Finger>();
		private static Touch[] _touches = new Touch[0];

		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }

		public static Vector3 mousePosition { get { return _touches.Length > 0 ? (Vector3)_touches[0].position : Vector3.zero; } }
		public static bool GetMouseButtonDown(int b) { return b == 0 && _touches.Length > 0 && _touches[0].phase == TouchPhase.Began; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && _touches.Length > 0 && _touches[0].phase == TouchPhase.Ended; }
		public static bool GetMouseButton(int b) { return b == 0 && _touches.Length > 0 && _touches[0].phase != TouchPhase.Ended; }
		/// <summary>
		/// GetKeyDown is false for every key here, unlike Unity, which reads the keyboard.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return false; }

		/// A finger touching the screen at a point (pixels, origin bottom left).
		public static void FingerDown(int id, Vector2 point) { _fingers.Add(new Finger { id = id, position = point, previous = point, isNew = true }); }
		/// A finger moving to a point.
		public static void FingerMove(int id, Vector2 point) { Finger f = _fingers.Find(x => x.id == id); if (f != null) f.position = point; }
		/// A finger leaving the screen.
		public static void FingerUp(int id) { Finger f = _fingers.Find(x => x.id == id && !x.released); if (f != null) f.released = true; }

		internal static void BeginFrame()
		{
			List<Touch> list = new List<Touch>();
			foreach (Finger f in _fingers)
			{
				TouchPhase phase = f.isNew ? TouchPhase.Began : f.released ? TouchPhase.Ended : f.position != f.previous ? TouchPhase.Moved : TouchPhase.Stationary;
				list.Add(new Touch { fingerId = f.id, position = f.position, deltaPosition = f.position - f.previous, phase = phase, tapCount = 1 });
			}
			_touches = list.ToArray();
		}

		internal static void EndFrame()
		{
			foreach (Finger f in _fingers)
			{
				if (f.isNew) f.isNew = false;
				else if (f.released) f.id = -1;
				f.previous = f.position;
			}
			_fingers.RemoveAll(f => f.id == -1);
		}

		internal static void Clear() { _fingers.Clear(); _touches = new Touch[0]; }
	}

	/// Kept in a file; its place can be set (tests use a temporary one). Written at every change.
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> _values;
		private static string _filePath;

		public static string FilePath
		{
			get { return _filePath ?? (_filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".castleofduck", "playerprefs.txt")); }
			set { _filePath = value; _values = null; }
		}

		private static Dictionary<string, string> Values
		{
			get
			{
				if (_values != null) return _values;
				_values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
				{
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) _values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				}
				return _values;
			}
		}

		/// Drops what is held in memory, so the next read loads the file afresh.
		public static void Reload() { _values = null; }

		private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		private static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> p in Values) lines.Add(Escape(p.Key) + "\t" + Escape(p.Value));
			File.WriteAllLines(FilePath, lines);
		}

		public static string GetString(string key, string defaultValue = "") { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		/// <summary>
		/// Unity, by contrast, keeps changes in memory and writes them only on Save or when the
		/// application quits.
		/// </summary>
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue = 0) { int v; return int.TryParse(GetString(key, null), out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static float GetFloat(string key, float defaultValue = 0) { float v; return float.TryParse(GetString(key, null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
		public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
	}

	/// Layer names come from the project's ProjectSettings/layers.txt ("index name" a line).
	public struct LayerMask
	{
		private static Dictionary<string, int> _layers;
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

		public static int NameToLayer(string name)
		{
			if (_layers == null)
			{
				_layers = new Dictionary<string, int>();
				foreach (string line in File.ReadAllLines(Path.Combine(Engine.ProjectPath, "ProjectSettings", "layers.txt")))
				{
					string[] parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length == 2) _layers[parts[1].Trim()] = int.Parse(parts[0]);
				}
			}
			int layer;
			return _layers.TryGetValue(name, out layer) ? layer : -1;
		}
	}
}
