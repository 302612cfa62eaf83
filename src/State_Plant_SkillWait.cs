using UnityEngine;

/// <summary>
/// プラントのスキル攻撃待機
/// </summary>
public class State_Plant_SkillWait : State<CharacterBase>
{
	
}
