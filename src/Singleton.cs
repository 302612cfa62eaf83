using System;
using UnityEngine;
public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	private static T m_Instance;
	public static T I { get { return GetInstance (); } }
	public static T Instance { get { return GetInstance (); } }
	protected abstract void Initialize ();

	public static T GetInstance ()
	{
		if (m_Instance == null) {
			// If no instance has woken yet, it is found in the scene. The result can still be
			// null.
			m_Instance = (T)FindObjectOfType (typeof(T));
		}
		return m_Instance;
	}

    private void Awake()
	{
        // A second copy destroys its own GameObject, so only the first instance survives.
        if (m_Instance != null && m_Instance != (T)this)
		{
			UnityEngine.Object.Destroy (gameObject);
            return;
        }
       
        // 初期化
        Initialize ();
        m_Instance = (T)this;
    }
}
