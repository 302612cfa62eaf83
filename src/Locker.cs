using System.Collections.Generic;

/// <summary>
/// キーを使ったロック。キーがひとつでも残っていればロック中
/// </summary>
public class Locker
{
	// Any object can be a key; locking twice with the same key needs only one unlock.
	private HashSet<object> m_Keys = new HashSet<object>();

	public bool IsLocked { get { return m_Keys.Count > 0; } }

	public IEnumerable<object> Keys { get { return m_Keys; } }

	public void Lock(object key)
	{
		m_Keys.Add(key);
	}

	public void Unlock(object key)
	{
		m_Keys.Remove(key);
	}
}
