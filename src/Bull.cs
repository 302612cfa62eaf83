/*
 * Specialises Monster for the bull. It picks the model by character type and names the animator
 * controller. After the base model is built, it finds the head, hip and tail bones and hangs
 * collider prefabs on them. The typed Animation, Effect and Sound properties cast the base
 * components to the bull's own logic classes. AddAI attaches BullAI, which plans the charge
 * attack.
 */
using UnityEngine;

public class Bull : Monster
{
    /// <summary>
    /// The cast throws InvalidCastException unless the base component really is a
    /// Logic_Bull_Animation. Effect and Sound below follow the same rule.
    /// </summary>
    public new Logic_Bull_Animation Animation
    {
        get { return (Logic_Bull_Animation)base.Animation; }
    }

    public new Logic_Bull_Effect Effect
    {
        get { return (Logic_Bull_Effect)base.Effect; }
    }

    public new Logic_Bull_Sound Sound
    {
        get { return (Logic_Bull_Sound)base.Sound; }
    }
    

    public override string GetModelPath(CHARA_TYPE char_type)
    {
        switch (char_type)
        {
            // Only HORNLESS_BULL gets the hornless model; every other type falls through to the
            // default model.
            case CHARA_TYPE.HORNLESS_BULL:
                return "monster_horn_less";
            default:
                return "monster_d_002";
        }
    }

    public override string AnimatorControllerPath
    {
        get { return "Model/Monster/bull/BullController"; }
    }

    public static class ATTACK_NUMBERS
    {
        public const int CHARGE = 0;
    }

    protected override void Init(CharacterParameter parameter)
    {
        base.Init(parameter);

        // Model exists only after base.Init, so these bone lookups must follow it. Find returns
        // null for a path that is missing from the rig.
        Head = Model.Find("chr_null/rot/b_root/b_spine/b_head_a/b_head_b");
        Hip = Model.Find("chr_null/rot/b_root/b_hip");
        Tail = Model.Find("chr_null/rot/b_root/b_hip/b_tail_a/b_tail_b/b_tail_b 1");

        var head_collider = (GameObject)Instantiate(Resources.Load("Model/Monster/bull/BullHeadCollider", typeof(GameObject)));
        head_collider.transform.parent = Head;
        head_collider.transform.ClearLocal();
        
        var front_hip_collider = (GameObject)Instantiate(Resources.Load("Model/Monster/bull/BullFrontHipCollider", typeof(GameObject)));
        front_hip_collider.transform.parent = Hip;
        front_hip_collider.transform.ClearLocal();
        
        var rear_hip_collider = (GameObject)Instantiate(Resources.Load("Model/Monster/bull/BullRearHipCollider", typeof(GameObject)));
        rear_hip_collider.transform.parent = Hip;
        rear_hip_collider.transform.ClearLocal();

        var tail_collider = (GameObject)Instantiate(Resources.Load("Model/Monster/bull/BullTailCollider", typeof(GameObject)));
        tail_collider.transform.parent = Tail;
        tail_collider.transform.ClearLocal();
    }

    public override ICharacterAI AddAI()
    {
        return gameObject.AddComponent<BullAI>();
    }

    public Transform Head { get; private set; }
    public Transform Hip { get; private set; }
    public Transform Tail { get; private set; }
}
