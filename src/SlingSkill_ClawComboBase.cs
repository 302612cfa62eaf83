/*
 * Throw-object skill whose landing spawns a claw effect and hits the targets four times, 0.3
 * seconds apart. Attack power is recomputed and the claw sound plays on each round. The effect is
 * cleaned up 1.6 seconds after it appears, after any child prefab generator has been told to clear
 * its objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlingSkill_ClawComboBase : SlingSkill_ThrowObject {
    const int ATTACK_TIME = 4;

    public override string EFFECT_WORLD_PATH{
        get{
            return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01";
        }
    }
	
	protected override string EFFECT_PATH //READONLY
	{
		get { return "Effects/Sling_Skill/prefab/ClawComboBase"; }
    }

    protected override void CreateHitGroundEffect(Vector3 hit_pos) {
        var effect = Singleton<EffectManager>.I.CreateEffect(EFFECT_PATH, hit_pos);
        StartCoroutine(
            ObserveEffect(effect)
        );
    }

    protected override void GiveDamage(System.Collections.Generic.IEnumerable<StageObjectBase> hitEnemies) {
        StartCoroutine(DamageImpl(hitEnemies));
    }

    IEnumerator DamageImpl(IEnumerable<StageObjectBase> hitEnemies) {
        for(int i = 0; i < ATTACK_TIME; ++i) {
            var dmg = Mathf.RoundToInt(GetAttackPower());
            foreach(var enemy in hitEnemies) {
                // Break ends the current round at the first null or dead target, so targets later
                // in the list get no hit that round.
                if((enemy==null)||(enemy.IsDead)){
                    break;
                }
                var damage=CreateSkillDamageOperation(enemy,dmg);
                enemy.Operator.ExecuteOperations(
                new Operation[] {
                    damage    
                }
            );
            }
            Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Skill_Claw);
            yield return new WaitForSeconds(0.3f);
        }
    }

    IEnumerator ObserveEffect(EffectBase targetEffect) {
        //Destroy Effect procedure
        yield return new WaitForSeconds(1.6f);
        // The generator message is sent only when the effect still exists.
        if(targetEffect){
            var generator=targetEffect.GetComponentInChildren<EffectPrefabGenerator>();
            if(generator!=null){
                generator.gameObject.SendMessage("DestroyAllObject", SendMessageOptions.DontRequireReceiver);       
            }
        }
        targetEffect.Stop();
        Singleton<EffectManager>.I.DestroyEffect(targetEffect);
    }
}
