/*
 * A blade skill variant that raises a hand object at each ground hit and delays the damage to
 * match it. CreateHitGroundEffect spawns a managed effect plus a hand instance that fades out
 * after one second. shoot_num counts hands still shown, so DontFinishSlingSkill waits for them.
 * GiveDamage defers the base damage by one second and plays the hit sound partway through.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

public class SlingSkill_Hand : SlingSkill_Blade
{
    readonly string HAND_EFFECT_PATH = "Effects/Sling_Skill/prefab/Hand_Base";
    readonly string HAND_OBJECT_PATH = "Effects/Sling_Skill/prefab/skill_hand";

    UnityEngine.Object prefab;

    int shoot_num;

    public SlingSkill_Hand()
    {
    }
    public override string EFFECT_WORLD_PATH { get { return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01"; } }

    public override bool DontFinishSlingSkill { get { return shoot_num > 0; } }

    protected override void LoadEffect()
    {
        Singleton<EffectManager>.I.LoadEffect(HAND_EFFECT_PATH, 5);
        prefab = Resources.Load(HAND_OBJECT_PATH);
        base.LoadEffect();
    }

    protected override void GiveDamage(IEnumerable<StageObjectBase> hitEnemies)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so no
        // coroutine is started on it.
        if(this == null)
        {
            return;
        }
        StartCoroutine(DamageImpl(hitEnemies));
    }

    IEnumerator DamageImpl(IEnumerable<StageObjectBase> hitEnemies)
    {
        // The hit sound plays 0.7 s after the call and the damage lands at 1.0 s.
        yield return new WaitForSeconds(0.7f);
        Sounds.I.PlayBattleSE(Sounds.I.SEParameter.Skill_Hand_Hit);
        yield return new WaitForSeconds(0.3f);
        base.GiveDamage(hitEnemies);
    }

    protected override void CreateHitGroundEffect(Vector3 hit_pos)
    {
        ++shoot_num;

        Singleton<EffectManager>.I.CreateEffect(HAND_EFFECT_PATH, hit_pos);

        GameObject hand = Instantiate(prefab) as GameObject;
        hand.transform.position = hit_pos;
        hand.GetComponentInChildren<SkinnedMeshRenderer>().material.color = Color.white;
        var args = new Hashtable ();
        args["name"] = "hand";
        // After a 1 s delay, the hand fades from opaque white to transparent over 0.3 s. It is
        // then destroyed and uncounted, so each hand is counted for about 1.3 s.
        args["delay"] = 1.0f;
        args["from"] = Color.white;
        args["to"] = new Color(1, 1, 1, 0);
        args["time"] = 0.3f;
        args["oncomplete"] = (System.Action)(() =>
        {
            --shoot_num;
            Destroy(hand);
        });
        iTween.ColorTo(hand, args);
    }

    void OnDestroy()
    {
        if (Singleton<EffectManager>.I != null)
        {
            Singleton<EffectManager>.I.UnloadEffect(HAND_EFFECT_PATH, false);
        }
    }

}
