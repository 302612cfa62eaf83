/*
 * Init with an owner stores Owner before calling the subclass Init, so that Init can use it, and
 * then sets HasInitialized.
 */
using UnityEngine;

public abstract class Logic_Character_Base : MonoBehaviour
{
	private CharacterBase m_Owner = null;

	public bool HasInitialized {
		get;
		protected set;
	}

	public void Init (CharacterParameter chara, CharacterBase owner)
	{
		Owner = owner;
		Init (chara);
		HasInitialized = true;
	}

	public abstract void Init (CharacterParameter chara);

	public CharacterBase Owner {
		get {
			return m_Owner;
		}
		set { 
			m_Owner = value;
		}
	}
}
