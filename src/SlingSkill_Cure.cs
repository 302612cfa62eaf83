/*
 * Throw-object skill that heals instead of damaging: the trajectory turns green while pulling and
 * white again on finish, and the splash radius shrinks to 0.4. Every living friend or enemy in
 * range receives a recovery operation sized as the skill rate times its maximum HP.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SlingSkill_Cure : SlingSkill_ThrowObject {
    public override SKILL_EFFECT_TYPE EffectType {
        get { return SKILL_EFFECT_TYPE.RECOVER; }
    }

    public override string EFFECT_WORLD_PATH{
        get{
            return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01";
        }
    }


	protected override string EFFECT_PATH //READONLY
	{
		get { return "Effects/Sling_Skill/prefab/sacredGround_01"; }
	}

    protected override float SPLASH_ATTACK_RADIUS { get { return 0.4f; } }

    public override void Pull() {
        var traj= User.GetComponent<TrajectoryDrawer>();
        if(traj!=null)
            traj.SetColor(Color.green,Color.green);
        base.Pull();
    }

    public override void Finish() {
        var traj = User.GetComponent<TrajectoryDrawer>();
        if(traj != null)
            traj.SetColor(Color.white, Color.white);
        base.Finish();
    }

    protected override bool JudgeTarget(StageObjectBase character) {
        // Both sides count, so enemies inside the splash are healed too.
        return (character.IsFriend || character.IsEnemy)&& !character.IsDead;
    }

    protected override void GiveDamage(IEnumerable<StageObjectBase> hitCharas) {
        Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Skill_Cure);
        // Stage objects without a CharacterBase are dropped, since recovery needs their HP status.
        var hitCharaBases = hitCharas.Select((c)=>c.GetComponent<CharacterBase>()).Where((c)=>c!=null);
        foreach(var c in hitCharaBases)
        {
            float healrate=User.WeaponControl.Parameter.Skills[0].rate;
            // Example: a rate of 0.3 on a target with 500 maximum HP heals RoundToInt(150) = 150.
            var recOp=c.CreateRecoverOperation(Mathf.RoundToInt(c.Status.MaxHP*healrate));
            c.Operator.ExecuteOperations(new Operation[]{
                recOp
            });
        }
    }
}
