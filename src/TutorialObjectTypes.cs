/// <summary>
/// Tutorial target identifiers numbered in declared order, from None at 0 to Sprite_SkillCounter at
/// 13, so inserting an entry shifts every later value.
/// </summary>
public enum TutorialObjectTypes
{
	None,
	Button_SkillButton1,
	Button_SkillButton2,
	Button_ReserveButton1,
	Button_ReserveButton2,
	Button_AllSkillButton,
	Button_SlingSkillButton,
	Button_RetireButton,
	Button_CharaChangeOK,
	Button_DialogOK,
	Button_LibraClose,
	Button_ResultOK,
	Button_ShopClose,
	Sprite_SkillCounter
}
