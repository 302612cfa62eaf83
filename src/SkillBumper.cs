/*
 * Create loads the prefab, initialises it for a Player owner, places it, and registers it with the
 * stage object manager. Kill also deregisters it.
 */
using UnityEngine;

public class SkillBumper : StageGimmickBase
{
    private const string PREFAB_PATH = "Prefabs/Battle/Skill/SkillBumper";

	public static SkillBumper Create(Player owner, Vector3 position)
    {
        GameObject prefab = (GameObject)Resources.Load(PREFAB_PATH);
        GameObject go = (GameObject)GameObject.Instantiate(prefab);
        SkillBumper bomb = go.GetComponent<SkillBumper>();

        bomb.Init(owner);
        bomb.CacheTrans.position = position;

        StageObjectManager.I.AddStageObject(bomb);

        return bomb;
    }

    /// <summary>
    /// Override parents Kill() Method
    /// Notify the death of itself to StageObjectManager
    /// </summary>
    /// <param name="attacker">The attacker.</param>
    override public void Kill(CharacterBase attacker)
    {
        // The base Kill calls StageObjectUtils.Remove before the manager removal below.
        base.Kill(attacker);
        
        StageObjectManager.I.RemoveStageObject(this);
    }

}
