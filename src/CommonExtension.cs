using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class CommonExtension
{
	/// <summary>
	/// Deep copy through binary serialization, so item's type must be [Serializable]. A null item
	/// returns default(T).
	/// </summary>
	public static T Clone<T>(this object item)
	{
		if(item == null)
		{
			return default(T);
		}
		
		var formatter = new BinaryFormatter();
		var stream = new MemoryStream();
		formatter.Serialize(stream, item);
		stream.Seek(0, SeekOrigin.Begin);
		// The cast throws if T does not match the deserialized type.
		var result = (T)formatter.Deserialize(stream); 
		stream.Close();
		return result;
	}	
}
