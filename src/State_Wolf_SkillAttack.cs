/*
 * Empty wolf state; all its behaviour comes from State<CharacterBase>.
 */
using UnityEngine;

public class State_Wolf_SkillAttack : State<CharacterBase> {
    
}
