/*
 * Keeps lists of character models and players for one stage-editor object, plus its phase
 * settings, and Clear empties both lists before destroying the object.
 */
using UnityEngine;
using System.Collections.Generic;


public class ModelHolder {
	public GameObject m_Object;
	public CHARA_TYPE m_CharaType;
}

public class Stageeditor_Root : MonoBehaviour
{
	public List<ModelHolder> m_Character = new List<ModelHolder>();
	public List<GameObject> m_Player = new List<GameObject>();
	/// <summary>
	/// Becomes true only in Start, and Clear uses it to pick how the object is destroyed.
	/// </summary>
	public bool isRun = false;

	private PhaseParameter		m_PhaseParameter;

	// Use this for initialization
	void	Start ()
	{
		isRun = true;
	}

	public void Clear()
	{
		for( int i = 0; i < m_Character.Count; ++i )
		{
			m_Character[i] = null;
		}
		m_Character.Clear();
		
		for( int i = 0; i < m_Player.Count; ++i)
		{
			m_Player[i] = null;
		}
		m_Player.Clear();
		
		// Destroy is deferred to the end of the frame; DestroyImmediate removes the object at once
		// when Start has not run.
		if( isRun )
		{
			Destroy( this.gameObject );
		}
		else
		{
			DestroyImmediate( this.gameObject );
		}
	}

	/// <summary>
	/// フェーズ情報.
	/// </summary>
	public	PhaseParameter	PhaseParameter
	{
		get{ return m_PhaseParameter; }
		set{ m_PhaseParameter = value; }
	}
}
