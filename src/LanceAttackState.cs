/*
 * Implements the lance charge: on entry it sets the run speed and maximum distance from the weapon
 * level and enables charge mode. Each running frame it sweeps the owner's sphere along that
 * frame's movement. Touching an ally ahead reflects the run, and keeps the combo if that ally has
 * one. Otherwise, each newly touched enemy takes damage, adds one combo and plays effects. Attack
 * does nothing because all hits happen during the run.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;



public class LanceAttackState : WeaponAttackState
{
	/// <summary>
	/// Initial run speeds chosen by GetRunningInitialSpeed, from High down to Low.
	/// </summary>
	const float HIGH_RARITY_SPEED = 34.0f;
	const float MIDDLE_RARITY_SPEED = 27.5f;
	const float LOW_RARITY_SPEED = 23.0f;



	
	//ランスの最大距離
	const float HIGH_MAX_DISTANCE = 55.0f;
	const float MIDDLE_MAX_DISTANCE = 37.0f;
	const float LOW_MAX_DISTANCE = 29.0f;
	
	
	/// <summary>
	/// Non-team objects hit during this charge; accumulated every frame and cleared only in
	/// OnEnter.
	/// </summary>
	private HashSet<StageObjectBase> _cameraTargets = new HashSet<StageObjectBase>();
	/// <summary>
	/// Objects touched on the previous frame. Enemies still in here are skipped, so an overlapped
	/// enemy is damaged once rather than every frame.
	/// </summary>
	private HashSet<StageObjectBase> _lastHitObjects = new HashSet<StageObjectBase>();

	/// <summary>
	/// Set after an ally rebound so it is not repeated while still touching; cleared on any frame
	/// that finds no ally.
	/// </summary>
	private bool lastHitIsFriend = false;
	
	public override void OnEnter()
	{
		this.RunningInitialSpeed = GetRunningInitialSpeed(WeaponSettings.WeaponLevel);
		this.RunningMaxDistance = GetRunningMaxDistance(WeaponSettings.WeaponLevel);
		this.IsChargeMode = true;
		this._cameraTargets.Clear();
		this.lastHitIsFriend = false;
		base.OnEnter();
	}

	protected override void Attack(StageObjectBase mainTarget, Vector3 hitNormal, System.Action completionHandler)
	{
		// NOP
	}
	
	protected override void OnHitWall()
	{
		// After a wall bounce the same enemy may be hit again on the way back.
		_lastHitObjects.Clear();
		base.OnHitWall();
	}
	/// <summary>
	/// Sweeps the last sphere along this frame's displacement, keeping only live hits on target.
	/// The hit point is pushed out by the sphere radius along the normal and flattened onto the
	/// plane with normal Vector3.up. Returns null when the sweep misses the target.
	/// </summary>
	private RaycastHit? GetAllyHitInfo(StageObjectBase target)
	{
		var delta = Owner.CacheTrans.position - Owner.Move.PreviousOrCurrentPosition;
		var hits = StageObjectUtils.CastToStageObjects(Owner.GetLastSphere(), delta.normalized, delta.magnitude);
		var enemy_hits = hits.Where( x => x.transform.GetComponent<StageObjectBase>().IsDead==false );
		var target_hits = enemy_hits.Where( x => x.transform.GetComponent<StageObjectBase> ()==target );
		
		if( target_hits.Count()>0 ) {
			var hit = target_hits.First();
			
			hit.point += hit.normal.normalized * Owner.GetLastSphere().radius;
			hit.point = hit.point.ProjectOnPlane(Vector3.up);
			
			return hit;
		}
		return null;
	}
	protected override void OnRunningUpdate()
	{
		var delta = this.Owner.CacheTrans.position - this.Owner.Move.PreviousOrCurrentPosition;

		BattleCharacterStats Stats = this.Owner.GetStats();
		// RoundToInt rounds halves to even, so 12.5 becomes 12 and 13.5 becomes 14.
		int damage = Mathf.RoundToInt(Stats.AttackPowers[0]);

		var hitObjects = this.Owner.GetLastSphere().CastToStageObjects(
			delta.normalized, delta.magnitude).Select(hit => hit.transform.gameObject).Components<StageObjectBase>().Alive().ToArray();
		
		if( hitObjects.Count( c=>c.PlayerType==Owner.PlayerType ) == 0) {
			// With no ally in the sweep, objects already overlapping the current sphere are added
			// too; Union drops duplicates.
			hitObjects = hitObjects.Union(this.Owner.GetSphere().StageObjectsIntersectsWith().Alive()).ToArray();
		}
		var allies = hitObjects.Where( c=>c.PlayerType==Owner.PlayerType );
		if( allies.Any() ) {
			if( !this.lastHitIsFriend ) {
				var target = allies.First();					
				var normal = target.DirectionForTarget(this.Owner);

				var deltaNormal = target.transform.position - Owner.Move.PreviousOrCurrentPosition;
				// Rebounds only off an ally in front of the owner's facing; an ally behind gives a
				// negative dot, and no rebound occurs.
				if( Vector3.Dot(deltaNormal.normalized, Owner.CacheTrans.forward) > 0 ) {
					this.lastHitIsFriend = true;

					var hit_info = this.GetAllyHitInfo(target);
					
					// When the sweep misses the ally, for example if it was found only by overlap,
					// the direction-based normal is kept and the position is left unchanged.
					if( hit_info != null) {
						normal = hit_info.Value.normal;
						Owner.transform.position = hit_info.Value.point;
					}
					
					SyncTransformOperation syncOp = new SyncTransformOperation(this.Owner.CacheTrans);
					var combo = target.GetComponent<ComboCounter>();

					// ランスでキャラを味方にした時はコンボ保持
					if ( combo!=null && combo.ComboCount>0 ){
						var afterBigAttackComboOp = new PlayerStartComboLinkOperation {
							NewDirection = Vector3.Reflect(this.Owner.Move.MoveDir,normal),
							NewSpeed = this.RunningReboundSpeed * this.AllyReboundBonus,
							Distance = this.RunningReboundDistance * this.AllyReboundBonus,
							HitCharaId = target.Id,
						};
						// The transform sync runs in the same call, before the rebound operation;
						// both branches reflect the move direction and scale speed and distance by
						// AllyReboundBonus.
						this.Owner.Operator.ExecuteOperations( syncOp, afterBigAttackComboOp );
					} else {
						PlayerStartRunningReboundOperation startReboundOp = new PlayerStartRunningReboundOperation {
							NewDirection = Vector3.Reflect(this.Owner.Move.MoveDir,normal),
							NewSpeed = this.RunningReboundSpeed * this.AllyReboundBonus,
							Distance = this.RunningReboundDistance * this.AllyReboundBonus,
						};
						this.Owner.Operator.ExecuteOperations( syncOp, startReboundOp );
					}
				}
			}
		} else {
			// A frame with no ally lets the next ally contact rebound again.
			this.lastHitIsFriend = false;
			var enemies = hitObjects.Except(allies);
			var is_hit = false;
			int prevComboCount = 0;
			
			if( ComboCounter ) {
				prevComboCount=ComboCounter.ComboCount;
			}
			foreach( var enemy in enemies ) {
				if( _lastHitObjects.Contains(enemy) ) {
					continue;
				}

				is_hit = true;
				//SE
				Sounds.I.PlayBattleSE(Sounds.I.SEParameter.Player_AttackLance);
				if( ComboCounter ) {
					ComboCounter.AddComboCount(1);
				}
				
				this.PlayAttackVoice();
				
				if( enemy is CharacterBase ) {
					CharacterBase target = (CharacterBase)enemy;
					var damageOp = this.Owner.CreateDamageOperation(
						target,
						damage,
						null
					);
					target.Operator.ExecuteOperations(damageOp);
				} else if( enemy is StageGimmickBase ) {
					StageGimmickBase target = (StageGimmickBase)enemy;
					// The final damage is first computed as a dry run and then applied through a
					// damage operation.
					int final_damage = target.DamageWithAttack(this.Owner,damage, dry_run:true);
					var damageOp = target.CreateaDamageOperation(this.Owner, final_damage);
					target.Operator.ExecuteOperations(damageOp);
				}
				if( EffectPlayer ) {
					//当たったエフェクト
					EffectPlayer.PlayEffectOneShot(WeaponAttackEffectID.LanceHit, enemy.CacheTrans.position);
					//文字エフェクト
					EffectPlayer.PlayEffectOneShot(WeaponAttackEffectID.GloveHitMoji, enemy.CacheTrans.position);
				}
			}
			// The hit-count effect plays only if at least one enemy was newly hit this frame.
			if( ComboCounter && is_hit ) {
				GUIManager.GetMenu<Menu_FaceInGame>().HitCountEffect( prevComboCount, ComboCounter.ComboCount );
			}
		}
		
		_lastHitObjects.Clear();
		// Allies are kept here too, replacing the previous frame's set.
		_lastHitObjects.UnionWith(hitObjects);
		
		_cameraTargets.UnionWith( hitObjects.Where(h => h.PlayerType != this.Owner.PlayerType).ToArray() );
		this.Owner.CameraController.UpdateCameraTargets(this._cameraTargets);
	}

	protected override void BeginRunEffects()
	{
		if(EffectPlayer){
			// 走り土
			EffectPlayer.GetLoopedEffect(WeaponAttackEffectID.RunningDust).Begin();
			EffectPlayer.GetLoopedEffect(WeaponAttackEffectID.LanceCharge).Begin();
			//ランス武器レベルに応じて色の変わる
			EffectPlayer.GetLoopedEffect(GetTrailEffectID(WeaponSettings.WeaponLevel)).Begin();
		}
	}
	protected override void EndRunEffects()
	{
		if(EffectPlayer){
			EffectPlayer.GetLoopedEffect( WeaponAttackEffectID.RunningDust ).End();
			EffectPlayer.GetLoopedEffect( WeaponAttackEffectID.LanceCharge ).End();
			//ランス武器レベルに応じて色の変わる
			EffectPlayer.GetLoopedEffect( GetTrailEffectID(WeaponSettings.WeaponLevel) ).End();
		}
	}
	
	/// <summary>
	/// WeaponLevel.Low and any unlisted level fall back to the lowest values, as in the two
	/// mappings below.
	/// </summary>
	private static float GetRunningInitialSpeed( WeaponLevel weaponLevel ) {
		switch( weaponLevel ){
		case WeaponLevel.High:
			return HIGH_RARITY_SPEED;
		case WeaponLevel.Middle:
			return MIDDLE_RARITY_SPEED;
		default:
			return LOW_RARITY_SPEED;
		}
	}

	private static float GetRunningMaxDistance( WeaponLevel weaponLevel ) {
		switch( weaponLevel ){
		case WeaponLevel.High:
			return HIGH_MAX_DISTANCE;
		case WeaponLevel.Middle:
			return MIDDLE_MAX_DISTANCE;
		default:
			return LOW_MAX_DISTANCE;
		}
	}
	
	private static WeaponAttackEffectID GetTrailEffectID( WeaponLevel weaponLevel ) {
		switch( weaponLevel ){
		case WeaponLevel.High:
			return WeaponAttackEffectID.LanceTrailLevel3;
		case WeaponLevel.Middle:
			return WeaponAttackEffectID.LanceTrailLevel2;
		default:
			return WeaponAttackEffectID.LanceTrailLevel1;
		}
	}

	
}
