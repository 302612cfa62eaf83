/*
 * Finds the character's Animator on first use and caches it, looking under the owner's model first
 * and otherwise under this object with a warning.
 */
using UnityEngine;

public class CharacterAnimation:MonoBehaviour{    
    
    private CharacterBase _owner;
    public CharacterBase Owner{

        get{
            // Unity's bool check also treats a destroyed component as missing, so the lookup runs
            // again.
            if(!_owner)
                _owner = GetComponent<CharacterBase>();
            return _owner;
        }
    }

	private	Animator m_CacheAnimator;
	public	Animator CacheAnimator {
		get{
			if(m_CacheAnimator == null ){
				if(Owner.Model)
					m_CacheAnimator = Owner.Model.GetComponentInChildren<Animator>();
				else{
					Logging.GetLogger("root.character-base").LogWarning("Invalid animator");
					m_CacheAnimator = GetComponentInChildren<Animator>();
				}
			}
			return m_CacheAnimator;
		}set{
			m_CacheAnimator = value;
		}
	}

    public AnimatorStateInfo AnimatorStateInfo{
        // Reads layer 0 only.
        get{ return CacheAnimator.GetCurrentAnimatorStateInfo(0); }
    }
}
