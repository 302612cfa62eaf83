/// <summary>
/// Effect ids numbered by declared order, from Dash at 0 to ComboLink_Hand at 31, so reordering
/// changes later values.
/// </summary>
public enum WeaponAttackEffectID
{
	Dash,
	RunningTrail,
	RunningDust,
	WeaponTrail,
	BladeHit,
	BladeHitMoji,
	BladeAttackLevel1,
	BladeAttackLevel2,
	BladeAttackLevel3,
	LanceHit,
	LanceCharge,
	LanceTrailLevel1,
	LanceTrailLevel2,
	LanceTrailLevel3,
	RodHit,
	RodHitMoji,
	RodAttackLevel1,
	RodAttackLevel2,
	RodAttackLevel3,
	GloveHit,
	GloveHitMoji,
	GloveAttackLevel1,
	GloveAttackLevel2,
	GloveAttackLevel3,
	/// <summary>
	/// Hammer lists its attack levels before its hit entries, so HammerAttackLevel1 is 24 and
	/// HammerHit is 27.
	/// </summary>
	HammerAttackLevel1,
	HammerAttackLevel2,
	HammerAttackLevel3,
	HammerHit,
	HammerHitMoji,
	WallRebound,
	ComboLink_Floor,
	ComboLink_Hand
}
