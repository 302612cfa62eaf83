// Stand-in of the Unity engine: GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tf;
		internal bool activeSelfValue = true, dontDestroy, isAsset;

		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
		/// the tag manager.
		/// </summary>
		public string tag { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components) : this(true)
		{
			objName = name;
			EngineLoop.Register(this);
			AddComponent(typeof(Transform));
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(bool bare) { tag = "Untagged"; }

		public Transform transform { get { return tf; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get
			{
				for (var t = tf; t != null; t = t.parentTf)
					if (!t.go.activeSelfValue) return false;
				return true;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (activeSelfValue == value || destroyed) return;
			activeSelfValue = value;
			EngineLoop.RefreshTree(this);
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (var g in EngineLoop.Tree(this)) g.activeSelfValue = state;
			EngineLoop.RefreshTree(this);
		}

		// Components
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (!rc.m_Type0.IsAbstract && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			EngineLoop.Refresh(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { var t = EngineLoop.FindType(className); return t == null ? null : AddComponent(t); }

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (c is Transform && tf == null) tf = (Transform)c;
			if (!isAsset) c.EngineAwake();
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (var c in components) if (c.GetType().Name == type) return c;
			return null;
		}

		public Component[] GetComponents(Type type) { return EngineLoop.Collect<Component>(type, this, false, false); }
		public T[] GetComponents<T>() where T : Component { return EngineLoop.Collect<T>(typeof(T), this, false, false); }

		public T GetComponentInChildren<T>() where T : Component
		{
			foreach (var g in EngineLoop.Tree(this, false)) { var c = g.GetComponent(typeof(T)); if (c != null) return (T)c; }
			return null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return EngineLoop.Collect<T>(typeof(T), this, true, includeInactive);
		}
		public T GetComponentInParent<T>() where T : Component
		{
			for (var t = tf; t != null; t = t.parentTf)
				if (t.go.activeInHierarchy) { var c = t.go.GetComponent(typeof(T)); if (c != null) return (T)c; }
			return null;
		}

		// Messages
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.Send(this, methodName, value, options);
		}

		// Lookups
		public static GameObject Find(string name) { return EngineLoop.FindGameObject(name); }
		/// <summary>
		/// An unknown tag simply gives an empty array here, whereas Unity throws for a tag that is
		/// not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (var g in EngineLoop.SceneObjects()) if (g.tag == tag && g.activeInHierarchy) list.Add(g);
			return list.ToArray();
		}
	}
}
