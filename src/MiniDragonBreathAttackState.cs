/*
 * Runs the mini dragon's breath attack. On entry it stops the charging effect and switches the
 * animator from breath start to breath attack. Once a state tagged BREATH_ATTACK is playing, it
 * waits 0.15 seconds, shows the breath from the mouth and damages every active opposing character
 * inside a fan area. When that state reaches 90 percent, it clears the flag, returns to WAIT and
 * finishes the turn.
 */
using System.Linq;
using UnityEngine;

public class MiniDragonBreathAttackState : State<CharacterBase>
{
	/// <summary>
	/// Fan of 45 degrees with radius 4, built and hidden in Start; it is used only for hit tests.
	/// </summary>
	private FanArea _fanArea;

	public new MiniDragon Owner
	{
		get { return (MiniDragon)base.Owner; }
	}

	public override void OnEnter()
	{
		Owner.Effect.BreathWaitEffect.End();
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("BreathStart"), false);
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("BreathAttack"), true);

		// Both waits start at entry. The damage wait fires as soon as the tag appears, and the end
		// wait fires when normalizedTime reaches 0.9, so damage lands early and the turn ends near
		// the clip's end.
		var waitUntilBreathStart = UnityUtils.WaitUntil(this, () => Owner.CacheAnimator.GetCurrentAnimatorStateInfo(0).tagHash == AnimatorHashes.GetHash("BREATH_ATTACK"));
		UnityUtils.InvokeAfterCoroutine(this, waitUntilBreathStart, () => {
			UnityUtils.InvokeAfterSeconds(this, 0.15f, () => {
				Owner.Effect.BreathEffect(Owner.Mouth.position, Owner.Mouth.forward);
			
				// Filtered to active characters whose player type differs from the owner's, so
				// allies and inactive objects take no damage.
				var targets = AIUtil.StageObjectsIntersectsWith(_fanArea)
					.OfType<CharacterBase>()
					.Where(c => c.gameObject.activeInHierarchy)
					.Where(c => c.PlayerType != Owner.PlayerType);
				foreach (var target in targets)
				{
					DealDamage(target);
				}
			});
		});

		var waitUntilBreathEnd = UnityUtils.WaitUntil(this, () => {
			var state = Owner.CacheAnimator.GetCurrentAnimatorStateInfo(0);
			return state.tagHash == AnimatorHashes.GetHash("BREATH_ATTACK") && state.normalizedTime >= 0.9f;
		});
		UnityUtils.InvokeAfterCoroutine(this, waitUntilBreathEnd, () => {
			Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("BreathAttack"), false);
			Owner.State.Change(Logic_Character_State.STATE.WAIT);
			Owner.Operator.ExecuteOperations(new FinishTurnOperation());
		});
	}

	private void Start()
	{
		_fanArea = AIUtil.CreateFanArea(Owner);
		_fanArea.CentralAngle = 45;
		_fanArea.Radius = 4;
		_fanArea.Color = new Color(1, 0, 0, 0.5f);
		_fanArea.Hide();
	}

	private void DealDamage(CharacterBase target)
	{
		// The breath uses attack power index 1, or 0 if the list is shorter, with the fire
		// attribute. The hit also moves the target into its damage state.
		var atk = new AttackInfo
		{
			Attack = Owner.Parameter.AttackPowers.ElementAtOrDefault(1),
			Attributes = AttackAttributes.Fire
		};
		var dmgOpe = Owner.CreateDamageOperation(target, atk, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE, 3, 0.8f);
		target.Operator.ExecuteOperations(dmgOpe);
	}
}
