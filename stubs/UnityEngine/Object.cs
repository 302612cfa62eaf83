// Stand-in of the Unity engine: Object (fake null, Destroy, Instantiate, object lookups).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideAndDontSave = 13 }

	public class Object
	{
		static int lastId;
		int instanceIdValue = Interlocked.Increment(ref lastId);
		internal int instanceId { get { return instanceIdValue; } set { instanceIdValue = value; } }
		internal static int NewId() { return Interlocked.Increment(ref lastId); }
		bool destroyedValue;
		internal bool destroyed { get { return destroyedValue; } set { destroyedValue = value; } }
		string objNameValue = "";
		internal string objName { get { return objNameValue; } set { objNameValue = value; } }

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objName; }
		internal virtual void SetName(string value) { objName = value; }
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return instanceId; }
		public override int GetHashCode() { return instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) EngineLoop.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineLoop.DestroyNow(obj); }
		/// <summary>
		/// The flag is ignored, so assets are destroyed too; Unity refuses to destroy an asset
		/// unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, t => { t.position = position; t.rotation = rotation; });
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			// Any GameObject is marked, root or not; Unity only keeps root objects and warns,
			// doing nothing, for a child.
			if (go != null) go.dontDestroy = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (var o in EngineLoop.FindAll(type)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>(EngineLoop.FindAll(type));
			var result = (Object[])Array.CreateInstance(type.IsSubclassOf(typeof(Object)) || type == typeof(Object) ? type : typeof(Object), list.Count);
			list.CopyTo(result);
			return result;
		}
	}
}
