/*
 * Deep-copies a serializable object graph through an in-memory BinaryFormatter round trip; null
 * yields default.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class CommonExtension
{
	public static T Clone<T>(this T item)
	{
		if(item == null)
		{
			return default(T);
		}
		
		var formatter = new BinaryFormatter();
		var stream = new MemoryStream();
		formatter.Serialize(stream, item);
		// Rewinding is needed so deserialization reads from the start.
		stream.Seek(0, SeekOrigin.Begin);
		var result = (T)formatter.Deserialize(stream); 
		stream.Close();
		return result;
	}	
}
