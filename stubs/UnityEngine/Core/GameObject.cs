// Stand-in for Unity's GameObject (engine, not rebuilt): components, active state, tags, layers, messages found by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroy;
		internal bool isPrefab;
		bool _active = true;
		Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			tag = "Untagged";
			using (Engine.Defer())
			{
				_transform = new Transform();
				Attach(_transform);
				Engine.Register(this);
				foreach (var t in types) AddComponent(t);
			}
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy
		{
			get { return _active && !isPrefab && !destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}
		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool isStatic { get; set; }

		public void SetActive(bool value)
		{
			if (_active == value) return;
			_active = value;
			Engine.RefreshTree(this);
		}
		internal void SetActiveQuiet(bool value) { _active = value; }
		[Obsolete] public void SetActiveRecursively(bool state)
		{
			foreach (var t in transform.GetComponentsInChildren<Transform>(true)) t.gameObject._active = state;
			Engine.RefreshTree(this);
		}

		public bool CompareTag(string t) { return tag == t; }

		void Attach(Component c)
		{
			c.attachedTo = this;
			components.Add(c);
		}

		internal Component AddComponentQuiet(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Cloner.FillSerializedDefaults(c);
			Attach(c);
			Engine.Register(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (r != null && GetComponent(r) == null) AddComponent(r);
			var c = AddComponentQuiet(type);
			Engine.Refresh(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }

		internal IEnumerable<Component> Live(Type type)
		{
			return components.Where(c => !c.destroyed && type.IsInstanceOfType(c));
		}

		public Component GetComponent(Type type) { return Live(type).FirstOrDefault(); }
		public T GetComponent<T>() { return Live(typeof(T)).OfType<T>().FirstOrDefault(); }
		public Component GetComponent(string type) { var t = Engine.FindType(type); return t == null ? null : GetComponent(t); }
		public Component[] GetComponents(Type type) { return Live(type).ToArray(); }
		public T[] GetComponents<T>() { return Live(typeof(T)).OfType<T>().ToArray(); }

		public Component GetComponentInChildren(Type type) { return transform.InChildren(type, false).FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return transform.InChildren(typeof(T), false).OfType<T>().FirstOrDefault(); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return transform.InChildren(type, includeInactive).ToArray(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return transform.InChildren(typeof(T), includeInactive).OfType<T>().ToArray(); }
		public Component GetComponentInParent(Type type) { return transform.InParents(type).FirstOrDefault(); }
		public T GetComponentInParent<T>() { return transform.InParents(typeof(T)).OfType<T>().FirstOrDefault(); }
		public T[] GetComponentsInParent<T>() { return transform.InParents(typeof(T)).OfType<T>().ToArray(); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			// Messages are not sent to inactive objects, so a receiver that deactivates its object ends the delivery.
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && activeInHierarchy) received |= Engine.Call(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// Each object up the chain is sent the message with DontRequireReceiver, so options is
			// ignored and nothing is logged when no component receives it. Unity logs an error in
			// that case under RequireReceiver.
			for (Transform t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// Each object in the tree is sent the message with DontRequireReceiver, so a broadcast
			// that reaches no receiver logs nothing even under RequireReceiver, unlike Unity,
			// which logs an error.
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in transform.children.ToArray()) child.gameObject.BroadcastMessage(methodName, parameter, options);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var root in Engine.Roots().Where(g => g.name == parts[0] && g.activeInHierarchy))
				{
					var t = root.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return Engine.LiveObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			Engine.OnCreatePrimitive(go, type);
			return go;
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
