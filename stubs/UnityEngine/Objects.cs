// Stand-in for Unity 4's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform),
// written from the calls the game makes; not Unity's own code. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
	public enum Space { World, Self }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		private string _name = "";
		internal bool _destroyed;
		public HideFlags hideFlags;

		public virtual string name { get { return _name; } set { _name = value; } }
		internal bool Alive { get { return !_destroyed; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null), yNull = ReferenceEquals(y, null);
			if (xNull && yNull) return true;
			if (xNull) return y._destroyed;
			if (yNull) return x._destroyed;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && _destroyed); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// This returns the bare name. Unity adds the type in brackets, as in "Cube
		/// (UnityEngine.GameObject)", so any text built from it differs.
		/// </summary>
		public override string ToString() { return name; }

		/// Destroyed at the end of the frame.
		public static void Destroy(Object o) { if (o) Engine.QueueDestroy(o); }
		public static void DestroyImmediate(Object o) { if (o) Engine.DestroyNow(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
			if (go) go.transform.root.gameObject._keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }

		internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }
		internal virtual void OnDestroyed() { }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _keepOnLoad;
		internal bool _isAsset;
		private Transform _transform;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool isAsset)
		{
			this.name = name;
			_isAsset = isAsset;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			if (!isAsset) Engine.Register(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get { return !_destroyed && !_isAsset && _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			if (wasActive != activeInHierarchy) Engine.OnActiveChanged(this, !wasActive);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			AttachComponent(c);
			return c;
		}
		internal void AttachComponent(Component c)
		{
			c._gameObject = this;
			_components.Add(c);
			if (activeInHierarchy) Engine.Activate(c);
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in _components) if (c.Alive && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in _components) if (c.Alive && c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in _components) if (c.Alive && c is T) list.Add((T)c);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			List<T> list = new List<T>();
			CollectComponents(list, includeInactive);
			return list.ToArray();
		}
		private void CollectComponents<T>(List<T> list, bool includeInactive) where T : Component
		{
			if (!includeInactive && !_activeSelf) return;
			list.AddRange(GetComponents<T>());
			foreach (Transform child in _transform._children.ToArray()) child.gameObject.CollectComponents(list, includeInactive);
		}

		/// <summary>
		/// The options argument is ignored, so a message with no receiver passes silently even with
		/// RequireReceiver. Unity logs an error in that case.
		/// </summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (Component c in _components.ToArray())
			{
				if (c is MonoBehaviour && c.Alive) Engine.Call((MonoBehaviour)c, methodName, value);
			}
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }


		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		/// The first active object with that name, or the object at that path from a root.
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.Objects())
			{
				if (!go.activeInHierarchy) continue;
				if (name.Contains("/"))
				{
					if (go.transform.parent == null)
					{
						string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
						if (go.name == parts[0])
						{
							Transform t = go.transform.Find(parts[1]);
							if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
						}
					}
				}
				else if (go.name == name) return go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;
		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
		public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
		public T[] GetComponents<T>() where T : Component { return _gameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessage(methodName, value, options); }
		public Collider collider { get { return _gameObject.collider; } }
		public Renderer renderer { get { return _gameObject.renderer; } }
		public Animation animation { get { return _gameObject.animation; } }
		public AudioSource audio { get { return _gameObject.audio; } }
		public Camera camera { get { return _gameObject.camera; } }

		/// Copies what Unity would serialise from another component of the same type.
		internal virtual void CopyFrom(Component source, Dictionary<Object, Object> map) { }
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;
		internal bool _awoken;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (_awoken && gameObject.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable", null);
			}
		}
		internal bool EnabledFlag { get { return _enabled; } set { _enabled = value; } }
	}

	public class Coroutine
	{
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal MonoBehaviour _owner;
		internal string _name;
		internal object _waitFor;
		internal bool _done;
	}


	public class MonoBehaviour : Behaviour
	{
		internal bool _started;
		internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in _coroutines) if (c._name == methodName) c._done = true;
		}
		public void StopAllCoroutines() { foreach (Coroutine c in _coroutines) c._done = true; }

		internal override void CopyFrom(Component source, Dictionary<Object, Object> map)
		{
			// Unity copies the serialised fields: the public ones.
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				// Non-public fields marked SerializeField are skipped here, though Unity copies
				// them. Every public instance field that is not NonSerialized is copied, including
				// readonly fields and fields of any type, while Unity leaves out readonly fields
				// and types it cannot serialise.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized) continue;
					f.SetValue(this, Engine.Remap(f.GetValue(source), map));
				}
			}
			EnabledFlag = ((Behaviour)source).EnabledFlag;
		}
	}


	public class Transform : Component, IEnumerable
	{
		private Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return _parent; }
			set
			{
				if (value == _parent) return;
				Vector3 p = position; Quaternion r = rotation; Vector3 s = lossyScale;
				bool wasActive = gameObject.activeInHierarchy;
				if (_parent != null) _parent._children.Remove(this);
				_parent = value;
				if (_parent != null) _parent._children.Add(this);
				position = p; rotation = r;
				Vector3 ps = _parent == null ? Vector3.one : _parent.lossyScale;
				localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
				if (wasActive != gameObject.activeInHierarchy) Engine.OnActiveChanged(gameObject, !wasActive);
			}
		}
		private static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t._children) if (c.gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
			return _parent == null ? q : _parent.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = (_parent == null ? p : _parent.InverseTransformPoint(p)) - localPosition;
			q = Quaternion.Inverse(localRotation) * q;
			return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
		}

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 lossyScale
		{
			get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) { Rotate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void LookAt(Vector3 target, Vector3 worldUp)
		{
			Vector3 d = target - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
		}
		public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }

		internal override void CopyFrom(Component source, Dictionary<Object, Object> map)
		{
			Transform s = (Transform)source;
			localPosition = s.localPosition; localRotation = s.localRotation; localScale = s.localScale;
		}
		internal void SetParentRaw(Transform p) { _parent = p; if (p != null) p._children.Add(this); }
		internal void DetachRaw() { if (_parent != null) _parent._children.Remove(this); _parent = null; }
	}
}
