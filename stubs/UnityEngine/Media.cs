// Stand-in for Unity 4's Animation, audio and GUI classes, written from the calls the game makes;
// not Unity's own code. They keep the state the game sets (clip names, times, volumes, the GUI content
// that runs); nothing is played, heard or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationState
	{
		public string name;
		public float speed = 1f;
		public float normalizedTime;
		public float length = 1f;
		public static implicit operator bool(AnimationState s) { return s != null; }
	}

	/// An Animation's clips are named in the prefab ("clips=walk,climb"); playing one names it as current.
	public class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		private readonly Queue<string> _queue = new Queue<string>();
		public string[] clips = new string[0];

		public string Current { get; private set; }

		public AnimationState this[string name]
		{
			get
			{
				if (name == null || System.Array.IndexOf(clips, name) < 0) return null;
				AnimationState s;
				if (!_states.TryGetValue(name, out s)) _states[name] = s = new AnimationState { name = name };
				return s;
			}
		}
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (!s) return false;
			_queue.Clear();
			Current = name;
			return true;
		}
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public AnimationState CrossFadeQueued(string name)
		{
			if (!this[name]) return null;
			if (Current == null) Play(name); else _queue.Enqueue(name);
			return this[name];
		}
		public void Stop() { Current = null; _queue.Clear(); }

		void Update()
		{
			if (Current == null) return;
			AnimationState s = this[Current];
			s.normalizedTime += Time.deltaTime * s.speed / s.length;
			if (s.normalizedTime >= 1f && _queue.Count > 0)
			{
				s.normalizedTime = 0;
				Current = _queue.Dequeue();
			}
		}

		internal override void CopyFrom(Component source, Dictionary<Object, Object> map)
		{
			clips = (string[])((Animation)source).clips.Clone();
		}
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake;
		public bool isPlaying { get; private set; }
		/// The clip last given to PlayOneShot.
		public AudioClip LastOneShot { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { LastOneShot = c; }
		public void PlayOneShot(AudioClip c, float volumeScale) { LastOneShot = c; }
	}

	public class AudioListener : Behaviour
	{
	}

	public class GUIContent
	{
		public string text;
		public string tooltip;
		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
	}

	public class GUILayoutOption { }

	/// The GUI runs the game's window functions so their toggles and buttons take effect;
	/// a host may press a button or flip a toggle by its text through Press.
	public static class GUI
	{
		public delegate void WindowFunction(int id);
		public static Color contentColor = Color.white;
		/// Texts of controls a host has pressed; each press is used once.
		public static readonly List<string> Pressed = new List<string>();
		/// The labels and buttons shown during the last frame's OnGUI calls.
		public static readonly List<string> Shown = new List<string>();
		/// The content colour each shown control had.
		public static readonly List<Color> ShownColours = new List<Color>();
		public static void Press(string text) { Pressed.Add(text); }
		internal static void Show(string text) { Shown.Add(text); ShownColours.Add(contentColor); }
		internal static bool Take(string text) { Show(text); return Pressed.Remove(text); }
	}

	public static class GUILayout
	{
		public static Rect Window(int id, Rect rect, GUI.WindowFunction func, string title, params GUILayoutOption[] options)
		{
			func(id);
			return rect;
		}
		public static Vector2 BeginScrollView(Vector2 position, params GUILayoutOption[] options) { return position; }
		public static void EndScrollView() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Show(text); }
		public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.Take(content.text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Take(text); }
		public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return GUI.Take(content.text) ? !value : value; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Take(text) ? !value : value; }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
	}
}
