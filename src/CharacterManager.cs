/*
 * Singleton holding a character list and an array of weapon animator controllers, sized five by
 * default and settable in the inspector, exposed read-only.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterManager : Singleton<CharacterManager>
{
    public List<Character> Characteres;

    [SerializeField]
    private RuntimeAnimatorController[] m_WeaponAnimatorController = new RuntimeAnimatorController[5];

	protected override void Initialize() {
	}

    public RuntimeAnimatorController[] WeaponAnimationController
    {
        get { return m_WeaponAnimatorController; }
    }
}
