public delegate void APISuccess<T>(T model);
public enum ARROW_ANCHOR
{
	/// <summary>
	/// TOP_CENTER is 0, the default: the arrow sits above the target, unturned.
	/// </summary>
	TOP_CENTER,
	Sprite,
	RightTo,
	BottomTo,
	LeftTo,
}
public enum AStarNodeState
{
	Unknown,
	Open,
	Closed,
}
public enum AURA_EFFECT_TYPE
{
	A,
	B,
	C,
}
public enum AllSlingLowerUIMode
{
	None,
	StartButton,
}
public enum AnchorSide
{
	Center,
	Left,
	Right,
	Top,
	Bottom,
	TopLeft,
	TopRight,
	BottomLeft,
	BottomRight,
}
[System.Flags]
public enum AttackAttributes
{
	NONE = 0,
	Fire = 1,
}
public enum AttackReflectionType
{
	GoingThrough,
	Stop,
	Reflection,
}
public enum BATTLE_STATE
{
	SET_UP,
	LOBBY,
	PARAM_SETUP,
	SET_UP_PLAYER,
	ENEMY_SETUP,
	PHASE_START,
	TURN_SETUP,
	TURN_START,
	TURN_MAIN,
	TURN_END,
	MANUAL_EXCHANGE_PLAYERS,
	PHASE_END,
	BATTLE_END,
	SUSPEND,
	WAIT,
}
public enum BGMClips
{
	/// <summary>
	/// The names are the clip names under BGM/ and in the asset bundles. From BGM_Battle on, the
	/// value indexes BGMClipPair.TABLE, so keep the two in the same order; ERROR (-1) has no row.
	/// </summary>
	ERROR = -1,
	BGM_Battle,
	BGM_MainTitle,
	BGM_Menu,
	BGM_Boss,
	BGM_Battle_DL,
	BGM_Result_DL,
	BGM_MainTitle_DL,
	BGM_Menu_DL,
	BGM_Gacha_DL,
	BGM_Quest_DL,
	BGM_Boss_DL,
	BGM_Dragon_DL,
	BGM_Frog_DL,
	BGM_Mushroom_DL,
	BGM_Golem_DL,
	BGM_Skill_DL,
	BGM_Evolve_DL,
	BGM_GachaOp_DL,
	BGM_DualSkill_DL,
}
public enum BUBBLE_TYPE
{
	BUMPER,
	POISON,
	BOMB,
}
public enum BUFF_EFFECT_LEVEL
{
	ONE,
	TWO,
}
public enum BUFF_EFFECT_TYPE
{
	ATTACK_BUFF,
	ATTACK_DEBUFF,
	DEFENSE_BUFF,
	DEFENSE_DEBUFF,
	SPEED_BUFF,
	SPEED_DEBUFF,
}
public enum BUFF_ICON_TYPE
{
	/// <summary>
	/// Looked up by name as the BUFF_TYPE name plus "_BUFF" or "_DEBUFF", so every BUFF_TYPE
	/// needs both.
	/// </summary>
	ATTACK_BUFF,
	ATTACK_DEBUFF,
	DEFENSE_BUFF,
	DEFENSE_DEBUFF,
	SPEED_BUFF,
	SPEED_DEBUFF,
	MOVE_BUFF,
	MOVE_DEBUFF,
	COMBO_RATE_BUFF,
	COMBO_RATE_DEBUFF,
	SLING_SKILL_BUFF,
	SLING_SKILL_DEBUFF,
}
public enum BUFF_TYPE
{
	ATTACK,
	DEFENSE,
	SPEED,
	MOVE,
	COMBO_RATE,
	SLING_SKILL,
}
public enum BUMPER_EFFECT_LEVEL
{
	ONE,
	TWO,
	THREE,
}
public enum CHARA_TYPE
{
	/// <summary>
	/// The value indexes CharacterParameter's prefab list: 0-14 one type per prefab, 15-30 the
	/// colour and event variants, each at a row holding its base prefab. ALLY and OTHER have no
	/// prefab. Stage data and the server give these numbers, so only add at the end.
	/// </summary>
	PLAYER,
	ENEMY,		// Human
	BULL,
	SLIME,
	UNDEAD_KNIGHT,
	GOLEM,
	MINI_DRAGON,
	MUSHROOM,
	DRAGON,
	SMALL_MUSHROOM,
	PLANT,
	FROG,
	BEE,
	DARK_LIGHT_DEMON,
	LIGHTNING_ROD,
	KING_SLIME,
	GOLD_SLIME,
	KING_GOLD_SLIME,
	POISON_SLIME,
	KING_POISON_SLIME,
	ORANGE_SLIME,
	RED_SLIME,
	HORNLESS_BULL,
	YELLOW_SLIME,
	SLIVER_UNDEAD_KNIGHT,
	GOLD_UNDEAD_KNIGHT,
	COPPER_UNDEAD_KNIGHT,
	POISON_PLANT,
	STONE_PLANT,
	SILVER_SLIME,
	KING_SILVER_SLIME,
	ALLY,
	OTHER,
}
public enum COOP_ACTION_TYPE
{
	/// <summary>
	/// Sent as the packet kind, so the values are those of PACKET_TYPE.
	/// </summary>
	ULTIMATE_START = (int)PACKET_TYPE.ULTIMATE_SKILL_START,
	ULTIMATE_END = (int)PACKET_TYPE.ULTIMATE_SKILL_END,
}
public enum COOP_NETWORK_MODE
{
	OFFLINE,
	SENDER,
	RECEIVER,
	INTERCOMMUNICATION,
	OWNER = SENDER,
	PARTNER = RECEIVER,
}
public enum COOP_STATE
{
	NONE,
	INIT,
	PLAYER_SELECT,
	BATTLE,
}
public enum ChaserTransformType
{
	Local,
	World,
}
public enum CoopUserEntryType
{
	Host,
	Guest,
}
public enum CutInCameraMoitonType
{
	/// <summary>
	/// The name picks Model/CutIn/&lt;name&gt;CutInCameraAnimatorController.
	/// </summary>
	Blade,
	Hammer,
	Lance,
	Rod,
	Glove,
}
public enum CutInCameraType
{
	UpperCamera,
	LowerCamera,
}
[System.Flags]
public enum DAMAGE_FLAGS
{
	/// <summary>
	/// Bits, combined with |, and sent to the co-op partner as an int.
	/// </summary>
	NONE = 0,
	CHANGE_INTO_DAMAGE_STATE = 1,
	DONT_DIE = 2,
	NO_RANDOM = 4,
	DONT_SHOW_DAMAGE = 8,
	SHOW_AS_CRITICAL = 16,
	DRY_RUN = 32,		// ダメージは適用しない
}
public enum DISP_PANEL_TYPE
{
	/// <summary>
	/// The server's dispPanel number in a quest result; 0 asks for no panel.
	/// </summary>
	NONE = 0,
	QUEST_MENU = 1,
	TALK_EVENT = 2,
}
public enum EQUIPMENT_FILTER_TYPE
{
	/// <summary>
	/// WEAPON to ACCESSORY equal EQUIPMENT_TYPE, as an equipment position is cast to this type.
	/// MAX means no filter set.
	/// </summary>
	ALL = 0,
	WEAPON = 1,
	HEAD = 2,
	BODY = 3,
	ACCESSORY = 4,
	CAN_EVOLVE,
	MAX,
}
public enum EQUIPMENT_SORT_TYPE
{
	ATK,
	DEF,
	HP,
	LEVEL,
	RARITY,
	GENDER,
	COST,
	PRICE,
}
public enum EQUIPMENT_TYPE
{
	/// <summary>
	/// The server's equipment position codes.
	/// </summary>
	UNKNOWN = 0,
	WEAPON = 1,
	HEAD = 2,
	BODY = 3,
	ACCESSORY = 4,
}
public enum EX2D_DialogButtonType
{
	NONE,
	OK,
	YES,
	NO,
}
public delegate void EX2D_DialogCallback(EX2D_DialogButtonType buttonType);
public delegate void EX2D_DialogSelectionCallback(EX2D_DialogButtonType buttonType, string selectedString, int selectedIndex);
public interface IComponentInterface
{
}
