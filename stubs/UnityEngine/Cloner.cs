// Stand-in of the Unity engine: Instantiate's deep copy of objects and hierarchies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
	internal static class Cloner
	{
		sealed class RefEq : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Type[] core = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Instantiate(Object original, Action<Transform> place)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(new RefEq());
			var srcGo = original as GameObject ?? (original is Component ? ((Component)original).go : null);
			if (srcGo == null)
			{
				var type = original.GetType();
				var copy = (Object)(type.Assembly == engine ? FormatterServices.GetUninitializedObject(type) : Activator.CreateInstance(type, true));
				copy.instanceId = Object.NewId();
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.objName = original.objName + "(Clone)";
				return copy;
			}
			var root = CreateTree(srcGo, null, map);
			var created = new List<KeyValuePair<object, object>>(map);
			foreach (var pair in created)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			root.objName = srcGo.objName + "(Clone)";
			root.tf.lp = srcGo.tf.position;
			root.tf.lr = srcGo.tf.rotation;
			if (place != null) place(root.tf);
			if (!root.isAsset) foreach (var pair in created) if (pair.Value is Component) ((Component)pair.Value).EngineAwake();
			EngineLoop.RefreshTree(root);
			return (Object)map[original];
		}

		static GameObject CreateTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var g = new GameObject(true) { objName = src.objName, layer = src.layer, tag = src.tag, activeSelfValue = src.activeSelfValue };
			EngineLoop.Register(g);
			map[src] = g;
			foreach (var c in src.components)
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = g;
				g.components.Add(copy);
				map[c] = copy;
				var b = c as Behaviour;
				if (b != null) ((Behaviour)copy).enabledValue = b.enabledValue;
			}
			var t = (Transform)map[src.tf];
			g.tf = t;
			t.lp = src.tf.lp;
			t.lr = src.tf.lr;
			t.ls = src.tf.ls;
			t.parentTf = parent;
			if (parent != null) parent.children.Add(t);
			foreach (var child in src.tf.children) CreateTree(child.go, t, map);
			return g;
		}

		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] result;
			if (fieldCache.TryGetValue(type, out result)) return result;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && Array.IndexOf(core, t) < 0 && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
					if (t.Assembly == engine || IsSerialized(f)) list.Add(f);
			return fieldCache[type] = list.ToArray();
		}

		// Unity copies what it serializes: public or [SerializeField] fields of serializable types.
		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) return false;
			var t = f.FieldType;
			if (t.IsArray) t = t.GetArrayRank() == 1 ? t.GetElementType() : null;
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
			return t != null && SerializableType(t);
		}

		static bool SerializableType(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.Assembly == engine || typeof(Object).IsAssignableFrom(t)
				|| (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !t.IsInterface);
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in FieldsOf(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map));
		}

		/// <summary>
		/// Shared references and cycles inside plain serializable objects stay shared in the copy,
		/// through map, while Unity's serializer writes such objects inline, so each field would
		/// get its own copy.
		/// </summary>
		static object Copy(object v, Dictionary<object, object> map)
		{
			// A null field stays null; Unity's serializer fills a null field of a serializable
			// class type with a new instance holding default values.
			if (v == null) return null;
			object done;
			if (map.TryGetValue(v, out done)) return done;
			if (v is Object || v is string || v is Delegate) return v;
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || (t.IsValueType && t.Assembly == engine)) return v;
			var array = v as Array;
			if (array != null)
			{
				if (array.Rank != 1) return array.Clone();
				var r = Array.CreateInstance(t.GetElementType(), array.Length);
				map[v] = r;
				for (int i = 0; i < array.Length; i++) r.SetValue(Copy(array.GetValue(i), map), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var r = (IList)Activator.CreateInstance(t);
				map[v] = r;
				foreach (var e in (IList)v) r.Add(Copy(e, map));
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				var r = (IDictionary)Activator.CreateInstance(t);
				map[v] = r;
				foreach (DictionaryEntry e in (IDictionary)v) r[Copy(e.Key, map)] = Copy(e.Value, map);
				return r;
			}
			if (t.Assembly == engine || (SerializableType(t) && !t.IsAbstract))
			{
				var r = t.IsValueType ? RuntimeHelpers.GetObjectValue(v)
					: t.Assembly != engine && t.GetConstructor(Fields & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
				if (!t.IsValueType) map[v] = r;
				CopyFields(v, r, map);
				return r;
			}
			return v;
		}
	}
}
