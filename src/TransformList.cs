/*
 * On Awake, indexes a transform and all its descendants by name, starting from this object or from
 * a descendant named m_RootName. GetJoint looks a transform up by name and returns null when the
 * name is absent.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransformList : MonoBehaviour {
	[SerializeField] private string m_RootName;
	[SerializeField] private Transform m_Root;

	private	GameObject	m_Owner;
	
	public Dictionary<string, Transform> m_DictList = new Dictionary<string, Transform>();

	// Use this for initialization
	void	Awake() {
		m_Owner			= gameObject;
		Transform	trans	= m_Owner.transform;

		// An empty name makes this object's own transform the root and records its name.
		if(m_RootName == string.Empty) {
			m_Root			= trans;
			m_RootName		= trans.name;
			GetChild( trans );
		} else {
			// The search follows only the first child at each level, so a matching transform on
			// any other branch is never found.
			while(trans.GetChildCount() > 0) {
				trans = trans.GetChild( 0 );
				if( trans.name == m_RootName ) {
					m_Root = trans;
					break;
				}
			}
			
			if(m_Root) {
				GetChild( m_Root );
			} else {
				Debug.LogError("["+ m_RootName +"] is not exist. please check transform name.");
			}
		}
	}

	// Child Check
	private void	GetChild(Transform check_root) {
		int		num				= check_root.GetChildCount();

		// Dictionary.Add throws ArgumentException if two transforms share a name, and that stops
		// the rest of the indexing.
		m_DictList.Add( check_root.name, check_root );

		for(int child = 0; child < num; child++) {
			GetChild( check_root.GetChild( child ) );
		}
	}

	public Transform	GetJoint(string name) {
		if( m_DictList.ContainsKey(name) ) {
			return m_DictList[name];
		}

		return null;
	}

	public string RootName {
		get { return m_RootName; }
		// Setting the name after Awake does not rebuild m_DictList.
		set { m_RootName = value; }
	}
}
