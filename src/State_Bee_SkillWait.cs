/*
 * The bee's post-skill wait state; it adds nothing to State<CharacterBase>.
 */
using UnityEngine;

public class State_Bee_SkillWait : State<CharacterBase>
{
}
