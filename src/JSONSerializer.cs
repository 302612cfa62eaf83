/*
 * Converts objects to JSON text and back with LitJson, reading and writing public instance fields
 * by reflection. Serialize hands the value to Write, which picks a JSON form from the value and
 * recurses into dictionaries, lists and field objects. Deserialize parses the text with
 * JsonMapper, and Read rebuilds the requested type from the parsed tree in the same recursive way.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using LitJson;

/// <summary>
/// サーバーと協力プレイのパケットのJSON変換
/// </summary>
public static class JSONSerializer
{
	// A model travels as its public fields; its properties only wrap those fields and are left out.
	// Enums are written as numbers and read from numbers or names.
	public static string Serialize<T>(T obj)
	{
		return Serialize(obj, typeof(T));
	}

	/// <summary>
	/// The fields of type are written; nested values are written as what they are at run time.
	/// </summary>
	public static string Serialize(object obj, Type type)
	{
		JsonWriter writer = new JsonWriter();
		Write(writer, obj, type);
		return writer.ToString();
	}

	public static T Deserialize<T>(string json)
	{
		return Deserialize<T>(json, typeof(T));
	}

	/// <summary>
	/// Builds an actualType (a T or a subclass of it) from json; keys without a field are skipped.
	/// </summary>
	public static T Deserialize<T>(string json, Type actualType)
	{
		return (T)Read(JsonMapper.ToObject(json), actualType);
	}

	static void Write(JsonWriter writer, object value, Type type)
	{
		if (value == null) {
			writer.Write((string)null);
		} else if (value is string) {
			writer.Write((string)value);
		} else if (value is bool) {
			writer.Write((bool)value);
		} else if (value is Enum) {
			writer.Write(Convert.ToInt64(value));
		} else if (value is float) {
			writer.Write((float)value);
		} else if (value is double || value is decimal) {
			writer.Write(Convert.ToDouble(value));
		} else if (value is long || value is ulong || value is uint) {
			writer.Write(Convert.ToInt64(value));
		} else if (type.IsPrimitive) {
			writer.Write(Convert.ToInt32(value));
		} else if (value is IDictionary) {
			writer.WriteObjectStart();
			foreach (DictionaryEntry entry in (IDictionary)value) {
				// A key is written as its ToString text, e.g. int key 5 becomes "5", and Read
				// converts it back to the key type.
				writer.WritePropertyName(entry.Key.ToString());
				Write(writer, entry.Value, entry.Value == null ? typeof(object) : entry.Value.GetType());
			}
			writer.WriteObjectEnd();
		} else if (value is IList) {
			writer.WriteArrayStart();
			foreach (object item in (IList)value) {
				Write(writer, item, item == null ? typeof(object) : item.GetType());
			}
			writer.WriteArrayEnd();
		} else {
			writer.WriteObjectStart();
			// At the top level only the fields of the declared type are written. A nested field is
			// written by its value's runtime type, so a subclass's extra fields are included
			// there.
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				object fieldValue = field.GetValue(value);
				writer.WritePropertyName(field.Name);
				Write(writer, fieldValue, fieldValue == null ? field.FieldType : fieldValue.GetType());
			}
			writer.WriteObjectEnd();
		}
	}

	static object Read(JsonData data, Type type)
	{
		if (data == null) {
			return null;
		}
		if (type.IsArray) {
			Type elementType = type.GetElementType();
			Array array = Array.CreateInstance(elementType, data.Count);
			for (int i = 0; i < data.Count; i++) {
				array.SetValue(Read(data[i], elementType), i);
			}
			return array;
		}
		if (data.IsArray) {
			// An interface such as IList<T> is built as a List<T>. Any other list type needs a
			// parameterless constructor, and its first generic argument is taken as the element
			// type.
			IList list = (IList)Activator.CreateInstance(type.IsInterface ? typeof(System.Collections.Generic.List<>).MakeGenericType(type.GetGenericArguments()) : type);
			Type elementType = type.GetGenericArguments()[0];
			for (int i = 0; i < data.Count; i++) {
				list.Add(Read(data[i], elementType));
			}
			return list;
		}
		if (data.IsObject) {
			// Passing true lets a non-public parameterless constructor be used.
			object obj = Activator.CreateInstance(type, true);
			IDictionary dictionary = obj as IDictionary;
			foreach (string key in data.Keys) {
				if (dictionary != null) {
					Type[] types = type.GetGenericArguments();
					// Each key text is converted with the invariant culture to the first type
					// argument, e.g. "5" to int 5, and the value is read as the second type
					// argument.
					dictionary[Convert.ChangeType(key, types[0], CultureInfo.InvariantCulture)] = Read(data[key], types[1]);
					continue;
				}
				FieldInfo field = type.GetField(key, BindingFlags.Public | BindingFlags.Instance);
				if (field != null) {
					field.SetValue(obj, Read(data[key], field.FieldType));
				}
			}
			return obj;
		}

		object value;
		if (data.IsString) {
			value = (string)data;
		} else if (data.IsBoolean) {
			value = (bool)data;
		} else if (data.IsDouble) {
			value = (double)data;
		} else if (data.IsLong) {
			value = (long)data;
		} else {
			value = (int)data;
		}

		if (type.IsEnum) {
			// Enum.ToObject accepts a number even when no member has that value.
			return (value is string) ? Enum.Parse(type, (string)value) : Enum.ToObject(type, value);
		}
		// A target of type object keeps the JSON scalar as read, e.g. 3 stays a boxed int and 3.5
		// a double.
		if (type == typeof(object)) {
			return value;
		}
		// For example, a JSON 2.5 read into a float field becomes 2.5f, and a number read into a
		// string field becomes its invariant-culture text.
		return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}
}
