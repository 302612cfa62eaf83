/*
 * Classifies server error codes against the request model type that produced them. A static
 * dictionary maps each model type to a predicate over ErrorCode. IsKnownError first rejects any
 * type that is not a key, then accepts a code if it is in the small shared set checked by
 * CommonErrorDefinition or if that type's own predicate matches. IsHarmlessError ignores the type
 * and tests one flat list, so the two answers are independent: a code can be harmless yet unknown
 * for a type, or known yet not harmless. Nothing here changes the table after static
 * initialization, so every call only reads shared data.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Static holder only, so there are no instances and no per-caller state. Callers must pass the
/// exact model type used as a key. Dictionary lookup compares Type objects by equality, not by
/// inheritance, so a subclass or base class of a listed model is treated as unregistered.
/// </summary>
public static class APIModelErrorDefinition
{
	/// <summary>
	/// Each key is a model type and each value decides, code by code, whether that code is expected
	/// for requests of that type. The initializer calls Add once per entry, so listing the same
	/// type twice throws ArgumentException while the class initializes. That would surface as a
	/// TypeInitializationException on first use of any member, IsHarmlessError included. The
	/// readonly modifier only stops the field from being reassigned; it does not stop the
	/// dictionary's contents from changing. No member shown here adds or removes entries after
	/// startup.
	/// </summary>
	private static readonly Dictionary<Type, Predicate<ErrorCode>> errorDefinitionDictionary = new Dictionary<Type, Predicate<ErrorCode>>
	{
		{
			typeof(ChangeAvaterModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_CHARA_NAME_TOO_LONG || errorCode == ErrorCode.ERR_CHARA_INVALID_FACE_VALUE || errorCode == ErrorCode.ERR_CHARA_NOT_OWN_CHARA || errorCode == ErrorCode.ERR_CHARA_INVALID_EQUIPMENT_POSITION || errorCode == ErrorCode.ERR_CHARA_EQUIPMENT_COST_OVER || errorCode == ErrorCode.ERR_CHARA_NOT_OWN_EQUIPMENT || errorCode == ErrorCode.ERR_CHARA_INVALID_EQUIPMENT_GENDER || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_GOLD_LACK_GOLD || errorCode == ErrorCode.ERR_USER_INVALID_EYE_VALUE
		},
		{
			typeof(CompoModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_EQUIPMENT_COMPO_LACK_MONEY || errorCode == ErrorCode.ERR_EQUIPMENT_COMPO_MATERIAL_NOT_ENOUGH || errorCode == ErrorCode.ERR_EQUIPMENT_COMPO_CANNOT_EVOLVE_EQUIPMENT || errorCode == ErrorCode.ERR_EQUIPMENT_COMPO_BASE_IS_NOT_FOUND || errorCode == ErrorCode.ERR_EQUIPMENT_COMPO_BASE_IS_NOT_OWN_BASE || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_EQUIPMENT_COMPO_ALREADY
		},
		{
			typeof(ContinueResultModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_QUEST_LACK_GOLD || errorCode == ErrorCode.ERR_QUEST_NOT_EXIST_QUEST_DATA || errorCode == ErrorCode.ERR_COOP_CONTINUE_CAN_NOT_CONTINUE_IN_NOT_BATTLE || errorCode == ErrorCode.ERR_COOP_CONTINUE_NOT_OWNER || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_COOP_SEARCH_NOT_FOUND_LOBBY
		},
		{
			typeof(CoopFindModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_COOP_FIND_ALREADY_CANCELED || errorCode == ErrorCode.ERR_COOP_FIND_ALREADY_BATTLE_WITH_OTHER || errorCode == ErrorCode.ERR_COOP_FIND_ALREADY_BATTLE_WITH_YOU || errorCode == ErrorCode.ERR_COOP_FIND_NOT_MATCHING_APV || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_COOP_SEARCH_NOT_FOUND_LOBBY || errorCode == ErrorCode.ERR_COOP_FIND_MY_LOBBY || errorCode == ErrorCode.ERR_COOP_NOT_CLEARED_ENOUGH_TUTORIAL
		},
		{
			typeof(CoopNodeGetModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_COOP_SEARCH_NOT_FOUND_LOBBY
		},
		{
			typeof(EquipmentReduceModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_EQUIPMENT_REDUCE_NOT_EXIST || errorCode == ErrorCode.ERR_EQUIPMENT_REDUCE_ALREADY || errorCode == ErrorCode.ERR_EQUIPMENT_REDUCE_CHARA_ATTACHED || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_EQUIPMENT_NOT_OWN
		},
		{
			typeof(EvolveModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_EQUIPMENT_COMPO_BASE_IS_NOT_FOUND || errorCode == ErrorCode.ERR_EQUIPMENT_COMPO_BASE_IS_NOT_OWN_BASE || errorCode == ErrorCode.ERR_EQUIPMENT_COMPO_LACK_MONEY || errorCode == ErrorCode.ERR_EQUIPMENT_COMPO_NOT_MAX_LEVEL || errorCode == ErrorCode.ERR_EQUIPMENT_COMPO_MATERIAL_NOT_ENOUGH || errorCode == ErrorCode.ERR_EQUIPMENT_COMPO_CANNOT_EVOLVE_EQUIPMENT || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED
		},
		{
			typeof(ExtendBoxModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_GOLD_LACK_GOLD || errorCode == ErrorCode.ERR_GOLD_ALREADY_FULL_ACTION || errorCode == ErrorCode.ERR_GOLD_BOX_IS_MAX || errorCode == ErrorCode.ERR_GOLD_ALREADY_ENOUGH_ACTION || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED
		},
		{
			typeof(FriendSearchModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_FRIEND_EMPTY_CODE || errorCode == ErrorCode.ERR_FRIEND_NOT_EXIST_INVITE_CODE || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_FRIEND_CANNOT_FOLLOW_MYSELF
		},
		{
			typeof(FriendsModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_FRIEND_CANNOT_FOLLOW_MYSELF || errorCode == ErrorCode.ERR_FRIEND_NOT_EXIST_USER || errorCode == ErrorCode.ERR_FRIEND_ALREADY_FOLLOW || errorCode == ErrorCode.ERR_FRIEND_OVER_FOLLOW_COUNT || errorCode == ErrorCode.FRIEND_CANNOT_FOLLOW_OVER_FOLLOWER || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED
		},
		{
			typeof(GachaDrawModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_GACHA_INVALID_TOKEN || errorCode == ErrorCode.ERR_GACHA_DRAW_LACK_GOLD || errorCode == ErrorCode.ERR_GACHA_DRAW_LACK_MATE || errorCode == ErrorCode.ERR_GACHA_BOX_OVERFLOW || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED
		},
		{
			typeof(GoldUseModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_GOLD_LACK_GOLD || errorCode == ErrorCode.ERR_GOLD_ALREADY_FULL_ACTION || errorCode == ErrorCode.ERR_GOLD_BOX_IS_MAX || errorCode == ErrorCode.ERR_GOLD_ALREADY_ENOUGH_ACTION || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED
		},
		{
			typeof(InviteCodeModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_USER_ALREADY_EXIST_INVITE_CODE || errorCode == ErrorCode.ERR_USER_CODE_IS_TOO_SHORT || errorCode == ErrorCode.ERR_USER_CODE_IS_TOO_LONG || errorCode == ErrorCode.ERR_USER_CODE_HAS_CANNOT_USE_CHARACTER || errorCode == ErrorCode.ERR_USER_CODE_ALREADY_USED_CODE || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED
		},
		{
			typeof(ItemSellModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_ITEM_NOT_ENOUGH || errorCode == ErrorCode.ERR_ITEM_NOT_EXIST || errorCode == ErrorCode.ERR_ITEM_SELL_ALREADY || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED
		},
		{
			typeof(LoginModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_MAINTENANCE || errorCode == ErrorCode.ERR_UPDATE_FORCE || errorCode == ErrorCode.ERR_REGISTER_BANNED_USER || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED
		},
		{
			typeof(MessageListModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_MESSAGE_BODY_TOO_LONG || errorCode == ErrorCode.ERR_MESSAGE_NOT_TO_USER || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_USER_INVALID_NAME
		},
		{
			typeof(PresentAcceptResultModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_PRESENT_NOT_EXIST_PRESENT || errorCode == ErrorCode.ERR_PRESENT_NOT_MY_PRESENT || errorCode == ErrorCode.ERR_PRESENT_ALREADY_PRESENT || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED
		},
		{
			typeof(QuestResultModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_QUEST_NOT_EXIST_QUEST_DATA || errorCode == ErrorCode.ERR_QUEST_NO_RESULT_PARAM || errorCode == ErrorCode.ERR_QUEST_NOT_SUPPORT_PARAM || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_COOP_SEARCH_NOT_FOUND_LOBBY
		},
		{
			typeof(ResponseModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_EMAIL || errorCode == ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_PASSWORD || errorCode == ErrorCode.ERR_REGISTER_BANNED_USER || errorCode == ErrorCode.ERR_REGISTER_ALREADY_ADVANCED_USER || errorCode == ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_LONG_EMAIL || errorCode == ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_CONFIRM_PASSWORD || errorCode == ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_SHORT_PASSWORD || errorCode == ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_DIFFERENT_PASSWORD_CONFIRM_PASSWORD || errorCode == ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_SELECTED_SECRET_QUESTION_TYPE || errorCode == ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_SECRET_QUESTION_ANSWER || errorCode == ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_LONG_SECRET_QUESTION_ANSWER || errorCode == ErrorCode.REGISTER_GOOGLE_ACCOUNT_CANNOT_CREATE_MSG || errorCode == ErrorCode.REGISTER_GOOGLE_ACCOUNT_CANNOT_VALID_MSG || errorCode == ErrorCode.REGISTER_GOOGLE_ACCOUNT_EMPTY_DEVICEID_MSG || errorCode == ErrorCode.REGISTER_GOOGLE_ACCOUNT_LOGIN_NOT_REGISTERED_GOOGLE_ACCOUNT_MSG || errorCode == ErrorCode.REGISTER_SLINGSHOT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD_MSG || errorCode == ErrorCode.REGISTER_SLINGSHOT_ACCOUNT_ALREADY_REGISTERED_EMAIL || errorCode == ErrorCode.ERR_ADVANCED_CHANGE_PASSWORD_NON_CURRENT_PASSWORD || errorCode == ErrorCode.ERR_ADVANCED_CHANGE_PASSWORD_NON_NEW_PASSWORD || errorCode == ErrorCode.ERR_ADVANCED_CHANGE_PASSWORD_NON_NEW_PASSWORD_CONFIRM || errorCode == ErrorCode.ERR_ADVANCED_CHANGE_PASSWORD_TOO_SHORT || errorCode == ErrorCode.ERR_ADVANCED_PASSWORD_CHARACTER_TYPE || errorCode == ErrorCode.ERR_ADVANCED_CHANGE_PASSWORD_DIFFERENT_NEW_PASSWORD_CONFIRM || errorCode == ErrorCode.ERR_ADVANCED_CHANGE_PASSWORD_EQUAL_CURRENT_PASSWORD || errorCode == ErrorCode.ERR_ADVANCED_GOOGLE_ACCOUNT_NON_PASSWORD || errorCode == ErrorCode.ERR_ADVANCED_CHANGE_SECRET_QUESTION_NOT_INPUTED_SECRET_ANSWER || errorCode == ErrorCode.ERR_ADVANCED_CHANGE_SECRET_QUESTION_NOT_SELECTED || errorCode == ErrorCode.ERR_ADVANCED_CHANGE_SECRET_QUESTION_TOO_LONG || errorCode == ErrorCode.ERR_ADVANCED_GOOGLE_ACCOUNT_CHANGE_PASSWORD_TOO_SHORT || errorCode == ErrorCode.ERR_ADVANCED_GOOGLE_ACCOUNT_NON_PASSWORD_CONFIRM || errorCode == ErrorCode.ERR_ADVANCED_GOOGLE_ACCOUNT_PASSWORD_CHARACTER_TYPE || errorCode == ErrorCode.ERR_ADVANCED_GOOGLE_ACCOUNT_PASSWORD_CONFIRM_DIFFERENT || errorCode == ErrorCode.ERR_ADVANCED_CHANGE_PASSWORD_DIFFERENT_PASSWORD || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_USER_AGE_INVALID_PARAMETER
		},
		{
			typeof(ResultOnlyModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_FRIEND_CANNOT_FOLLOW_MYSELF || errorCode == ErrorCode.ERR_FRIEND_NOT_EXIST_USER || errorCode == ErrorCode.ERR_FRIEND_ALREADY_FOLLOW || errorCode == ErrorCode.ERR_FRIEND_OVER_FOLLOW_COUNT || errorCode == ErrorCode.ERR_FRIEND_NOT_FOLLOW || errorCode == ErrorCode.FRIEND_CANNOT_FOLLOW_OVER_FOLLOWER || errorCode == ErrorCode.ERR_ACHIEVEMENT_EMPTY_PARAM || errorCode == ErrorCode.ERR_ACHIEVEMENT_EMPTY_DATA || errorCode == ErrorCode.ERR_ACHIEVEMENT_ALREADY_UPLOADED || errorCode == ErrorCode.ERR_ACHIEVEMENT_REWARD_DATA || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED
		},
		{
			typeof(SerialsModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_SERIAL_EMPTY_ID || errorCode == ErrorCode.ERR_SERIAL_EMPTY_CODE || errorCode == ErrorCode.SERIAL_NOT_INPUT_PERIOD || errorCode == ErrorCode.SERIAL_INPUT_LOCK || errorCode == ErrorCode.SERIAL_CODE_IS_INVALID || errorCode == ErrorCode.SERIAL_CODE_IS_ALREADY_USED || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_SERIAL_REWARD_DATA
		},
		{
			typeof(UserBattleModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_QUEST_ALREADY_CLOSE_QUEST || errorCode == ErrorCode.ERR_QUEST_BOX_OVERFLOW || errorCode == ErrorCode.ERR_QUEST_APK_VERSION_OLD || errorCode == ErrorCode.ERR_QUEST_NOT_EXIST || errorCode == ErrorCode.ERR_QUEST_CANNOT_PLAY_QUEST || errorCode == ErrorCode.ERR_QUEST_LACK_ACTION || errorCode == ErrorCode.ERR_COOP_CHECK_NOT_APPLIED || errorCode == ErrorCode.ERR_COOP_CHECK_LACK_ACTION || errorCode == ErrorCode.ERR_COOP_SEARCH_NOT_FOUND_LOBBY || errorCode == ErrorCode.ERR_COOP_PLAYING || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED
		},
		{
			typeof(UserLobbyApplyModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_COOP_APPLY_ERR_MY || errorCode == ErrorCode.ERR_COOP_APPLY_ERR_ALREADY_PLAYING || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_QUEST_LACK_ACTION || errorCode == ErrorCode.ERR_COOP_SEARCH_NOT_FOUND_LOBBY || errorCode == ErrorCode.ERR_COOP_CHECK_LACK_ACTION
		},
		{
			typeof(UserLobbyCharasModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_COOP_SEARCH_NOT_FOUND_LOBBY
		},
		{
			typeof(UserLobbyGuestCancelModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_COOP_SEARCH_NOT_FOUND_LOBBY || errorCode == ErrorCode.ERR_COOP_CANCEL_CAN_NOT_CANCEL_OWNER
		},
		{
			typeof(UserLobbyListModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_COOP_SEARCH_NOT_FOUND_LOBBY || errorCode == ErrorCode.ERR_COOP_CHECK_LACK_ACTION
		},
		{
			typeof(UserLobbyModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_COOP_APPLY_ERR_MY || errorCode == ErrorCode.ERR_COOP_APPLY_ERR_ALREADY_PLAYING || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED || errorCode == ErrorCode.ERR_COOP_SEARCH_NOT_FOUND_LOBBY || errorCode == ErrorCode.ERR_COOP_CHECK_LACK_ACTION || errorCode == ErrorCode.ERR_COOP_CREATE_WITH_FRIEND_NOT_LATEST_VERSION
		},
		{
			typeof(UserMyModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_USER_EMPTY_DEVICE_ID || errorCode == ErrorCode.ERR_USER_INVALID_NAME || errorCode == ErrorCode.ERR_USER_ALREADY_REGISTRY || errorCode == ErrorCode.ERR_USER_OVER_APPEAL_COMMENT || errorCode == ErrorCode.ERR_USER_INVALID_FACE_VALUE || errorCode == ErrorCode.ERR_USER_INVALID_INIT_WEAPON_VALUE || errorCode == ErrorCode.ERR_USER_CODE_ALREADY_USED_CODE || errorCode == ErrorCode.ERR_USER_CODE_NOT_FOUND || errorCode == ErrorCode.ERR_USER_APPEAL_COMMENT_HAS_INVALID_CHARACTERS || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED
		},
		{
			typeof(UserSettingModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_USERSETTING_EMPTY_PASSWORD || errorCode == ErrorCode.ERR_USERSETTING_INVALID_PASSWORD || errorCode == ErrorCode.ERR_USERSETTING_NOT_SAME_PASSWORD || errorCode == ErrorCode.ERR_USERSETTING_INPUT_CURRENT_PASSWORD || errorCode == ErrorCode.ERR_USERSETTING_NOT_SAME_CURRENT_PASSWORD || errorCode == ErrorCode.ERR_USERSETTING_INPUT_PASSWORD || errorCode == ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT || errorCode == ErrorCode.ERR_UNCONNECTED
		},
		{
			typeof(ChangeEquipment),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_CHARA_NOT_OWN_CHARA || errorCode == ErrorCode.ERR_CHARA_INVALID_EQUIPMENT_POSITION || errorCode == ErrorCode.ERR_CHARA_EQUIPMENT_COST_OVER || errorCode == ErrorCode.ERR_CHARA_NOT_OWN_EQUIPMENT || errorCode == ErrorCode.ERR_CHARA_INVALID_EQUIPMENT_GENDER
		},
		{
			typeof(CanPurchaseModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_GOLD_SAFETY_LOCK_PASSWORD_IS_NOT_VALID || errorCode == ErrorCode.ERR_GOLD_CHARGE_IS_NOT_ENABLED || errorCode == ErrorCode.ERR_GOLD_OVER_LIMIT_OF_CHARGE || errorCode == ErrorCode.ERR_GOLD_OVER_LIMITTER_OVERUSE
		},
		{
			typeof(FollowModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_FRIEND_CANNOT_FOLLOW_MYSELF || errorCode == ErrorCode.ERR_FRIEND_NOT_EXIST_USER || errorCode == ErrorCode.ERR_FRIEND_ALREADY_FOLLOW || errorCode == ErrorCode.ERR_FRIEND_OVER_FOLLOW_COUNT || errorCode == ErrorCode.FRIEND_CANNOT_FOLLOW_OVER_FOLLOWER
		},
		{
			typeof(UnfollowModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_FRIEND_NOT_EXIST_USER || errorCode == ErrorCode.ERR_FRIEND_NOT_FOLLOW
		},
		{
			typeof(ShopItemsModel),
			(ErrorCode errorCode) => errorCode == ErrorCode.ERR_SHOP_NO_ITEMS_AVAILABLE
		}
	};

	/// <summary>
	/// Returns true only when t is a registered key and the code is either shared by all registered
	/// types or accepted by that type's predicate. For example, t = ShopItemsModel with
	/// ERR_MAINTENANCE passes the key check, and CommonErrorDefinition returns true. The same type
	/// with ERR_GOLD_LACK_GOLD fails the common check, and the predicate only accepts
	/// ERR_SHOP_NO_ITEMS_AVAILABLE, so the result is false. A null t makes Dictionary.ContainsKey
	/// throw ArgumentNullException.
	/// </summary>
	public static bool IsKnownError(Type t, ErrorCode errorCode)
	{
		// This gate runs before the common check, so an unregistered type gets false even for
		// codes in the shared set, such as ERR_UNCONNECTED. Without the gate, the indexer below
		// would throw KeyNotFoundException for an unregistered type.
		if (!errorDefinitionDictionary.ContainsKey(t))
		{
			return false;
		}
		// Because || short-circuits, the type's predicate runs only when the shared set does not
		// match. The indexer is safe here because ContainsKey has just confirmed the key. For
		// example, ChangeEquipment's predicate lists neither connection code, yet
		// ERR_API_REQUEST_CONNECTION_TIMEOUT is still known for that type through the first
		// operand.
		return CommonErrorDefinition(errorCode) || errorDefinitionDictionary[t](errorCode);
	}

	/// <summary>
	/// Holds the six codes that count as known for every registered type, on top of that type's own
	/// list. Its only caller shown is IsKnownError, which consults it only after the key check
	/// succeeds.
	/// </summary>
	private static bool CommonErrorDefinition(ErrorCode errorCode)
	{
		switch (errorCode)
		{
		// The timeout and plain unconnected codes also appear in most per-type predicates. Types
		// whose predicates omit them, such as CanPurchaseModel, FollowModel, UnfollowModel and
		// ShopItemsModel, still get true for them from here.
		case ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT:
		case ErrorCode.ERR_UNCONNECTED:
		// The two Android variants of the unconnected code appear in no per-type predicate, so
		// this switch is the only way IsKnownError can return true for them. Removing these cases
		// would make them unknown for every type.
		case ErrorCode.ERR_UNCONNECTED_ANDROID_EOF_EXCEPTION:
		case ErrorCode.ERR_UNCONNECTED_ANDROID_FILE_NOT_FOUND_EXCEPTION:
		// Because ERR_MAINTENANCE and ERR_UPDATE_FORCE are listed here, every registered type
		// treats them as known. This holds even for types like UnfollowModel whose predicate
		// mentions neither code; LoginModel's own list repeats them without changing its result.
		case ErrorCode.ERR_MAINTENANCE:
		case ErrorCode.ERR_UPDATE_FORCE:
			return true;
		// Any other value returns false, including an integer cast to ErrorCode that matches no
		// named member. The decision then falls to the type's predicate in IsKnownError.
		default:
			return false;
		}
	}

	/// <summary>
	/// Takes no type, so the answer for a code is the same whichever request failed, and it does
	/// not consult the dictionary or the common set. ERR_UPDATE_FORCE is both harmless here and
	/// known for every registered type. ERR_MAINTENANCE is known for every registered type but
	/// returns false here. ERR_COOP_SERVERS_MAINTENANCE returns true here, but it is in no
	/// predicate and not in the shared set, so IsKnownError returns false for it with any type.
	/// </summary>
	public static bool IsHarmlessError(ErrorCode errorCode)
	{
		switch (errorCode)
		{
		// Many of these registration and account codes also sit in ResponseModel's predicate, but
		// the two lists differ. REGISTER_GOOGLE_ACCOUNT_CANNOT_CREATE_MSG,
		// REGISTER_GOOGLE_ACCOUNT_CANNOT_VALID_MSG and REGISTER_GOOGLE_ACCOUNT_EMPTY_DEVICEID_MSG
		// are known for ResponseModel but return false here. Editing one list does not update the
		// other.
		case ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_EMAIL:
		case ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_PASSWORD:
		case ErrorCode.ERR_REGISTER_BANNED_USER:
		case ErrorCode.ERR_REGISTER_ALREADY_ADVANCED_USER:
		case ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_LONG_EMAIL:
		case ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_CONFIRM_PASSWORD:
		case ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_SHORT_PASSWORD:
		case ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_DIFFERENT_PASSWORD_CONFIRM_PASSWORD:
		case ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_SELECTED_SECRET_QUESTION_TYPE:
		case ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_SECRET_QUESTION_ANSWER:
		case ErrorCode.ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_LONG_SECRET_QUESTION_ANSWER:
		case ErrorCode.REGISTER_GOOGLE_ACCOUNT_LOGIN_NOT_REGISTERED_GOOGLE_ACCOUNT_MSG:
		// These two login codes and the already-registered code a few lines down are harmless
		// here, yet no per-type predicate lists them. For any type, IsKnownError returns false for
		// them.
		case ErrorCode.REGISTER_GOOGLE_ACCOUNT_LOGIN_GOOGLE_ACCOUNT_OR_PASSWORD_DIFFERENT_MSG:
		case ErrorCode.REGISTER_GOOGLE_ACCOUNT_LOGIN_NOT_SETTING_PASSWORD_MSG:
		case ErrorCode.REGISTER_SLINGSHOT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD_MSG:
		case ErrorCode.REGISTER_GOOGLE_ACCOUNT_CREATING_ALREADY_REGISTERED_MSG:
		case ErrorCode.REGISTER_SLINGSHOT_ACCOUNT_ALREADY_REGISTERED_EMAIL:
		case ErrorCode.ERR_ADVANCED_CHANGE_PASSWORD_NON_CURRENT_PASSWORD:
		case ErrorCode.ERR_ADVANCED_CHANGE_PASSWORD_NON_NEW_PASSWORD:
		case ErrorCode.ERR_ADVANCED_CHANGE_PASSWORD_NON_NEW_PASSWORD_CONFIRM:
		case ErrorCode.ERR_ADVANCED_CHANGE_PASSWORD_TOO_SHORT:
		case ErrorCode.ERR_ADVANCED_PASSWORD_CHARACTER_TYPE:
		case ErrorCode.ERR_ADVANCED_CHANGE_PASSWORD_DIFFERENT_NEW_PASSWORD_CONFIRM:
		case ErrorCode.ERR_ADVANCED_CHANGE_PASSWORD_EQUAL_CURRENT_PASSWORD:
		case ErrorCode.ERR_ADVANCED_GOOGLE_ACCOUNT_NON_PASSWORD:
		// The ERR_ADVANCED_ACCOUNT members on these four lines are distinct enum members from the
		// ERR_ADVANCED_GOOGLE_ACCOUNT ones further down, and both groups return true here.
		// ResponseModel's predicate lists only the GOOGLE_ACCOUNT group, so these four are
		// harmless but not known for ResponseModel.
		case ErrorCode.ERR_ADVANCED_ACCOUNT_NON_PASSWORD_CONFIRM:
		case ErrorCode.ERR_ADVANCED_ACCOUNT_CHANGE_PASSWORD_TOO_SHORT:
		case ErrorCode.ERR_ADVANCED_ACCOUNT__PASSWORD_CHARACTER_TYPE:
		case ErrorCode.ERR_ADVANCED_ACCOUNT__PASSWORD_CONFIRM_DIFFERENT:
		case ErrorCode.ERR_ADVANCED_CHANGE_SECRET_QUESTION_NOT_INPUTED_SECRET_ANSWER:
		case ErrorCode.ERR_ADVANCED_CHANGE_SECRET_QUESTION_NOT_SELECTED:
		case ErrorCode.ERR_ADVANCED_CHANGE_SECRET_QUESTION_TOO_LONG:
		case ErrorCode.ERR_ADVANCED_GOOGLE_ACCOUNT_CHANGE_PASSWORD_TOO_SHORT:
		case ErrorCode.ERR_ADVANCED_GOOGLE_ACCOUNT_NON_PASSWORD_CONFIRM:
		case ErrorCode.ERR_ADVANCED_GOOGLE_ACCOUNT_PASSWORD_CHARACTER_TYPE:
		case ErrorCode.ERR_ADVANCED_GOOGLE_ACCOUNT_PASSWORD_CONFIRM_DIFFERENT:
		case ErrorCode.ERR_ADVANCED_CHANGE_PASSWORD_DIFFERENT_PASSWORD:
		case ErrorCode.ERR_USER_OVER_APPEAL_COMMENT:
		case ErrorCode.ERR_USER_CODE_IS_TOO_SHORT:
		case ErrorCode.ERR_USER_CODE_IS_TOO_LONG:
		case ErrorCode.ERR_USER_CODE_ALREADY_USED_CODE:
		case ErrorCode.ERR_USER_CODE_NOT_FOUND:
		case ErrorCode.ERR_USER_APPEAL_COMMENT_HAS_INVALID_CHARACTERS:
		case ErrorCode.ERR_USER_AGE_INVALID_PARAMETER:
		case ErrorCode.ERR_USERSETTING_EMPTY_PASSWORD:
		case ErrorCode.ERR_USERSETTING_INVALID_PASSWORD:
		case ErrorCode.ERR_USERSETTING_NOT_SAME_PASSWORD:
		case ErrorCode.ERR_USERSETTING_INPUT_CURRENT_PASSWORD:
		case ErrorCode.ERR_USERSETTING_NOT_SAME_CURRENT_PASSWORD:
		case ErrorCode.ERR_USERSETTING_INPUT_PASSWORD:
		// The first four coop find codes here are also in CoopFindModel's predicate.
		// ERR_COOP_FIND_NOT_WITH_FRIEND_LOBBY is harmless but appears in no predicate, so it is
		// never known for any type.
		case ErrorCode.ERR_COOP_FIND_ALREADY_CANCELED:
		case ErrorCode.ERR_COOP_FIND_ALREADY_BATTLE_WITH_OTHER:
		case ErrorCode.ERR_COOP_FIND_ALREADY_BATTLE_WITH_YOU:
		case ErrorCode.ERR_COOP_FIND_NOT_MATCHING_APV:
		case ErrorCode.ERR_COOP_FIND_NOT_WITH_FRIEND_LOBBY:
		case ErrorCode.ERR_COOP_CREATE_WITH_FRIEND_NOT_LATEST_VERSION:
		// ERR_FRIEND_OVER_FOLLOW_COUNT and FRIEND_CANNOT_FOLLOW_OVER_FOLLOWER are in the
		// predicates of FriendsModel, ResultOnlyModel and FollowModel. This list returns true for
		// them no matter which of those types reported the code.
		case ErrorCode.ERR_FRIEND_OVER_FOLLOW_COUNT:
		case ErrorCode.FRIEND_CANNOT_FOLLOW_OVER_FOLLOWER:
		case ErrorCode.ERR_FRIEND_NOT_EXIST_INVITE_CODE:
		case ErrorCode.ERR_SERIAL_EMPTY_CODE:
		case ErrorCode.SERIAL_NOT_INPUT_PERIOD:
		case ErrorCode.SERIAL_CODE_IS_INVALID:
		case ErrorCode.SERIAL_CODE_IS_ALREADY_USED:
		case ErrorCode.ERR_GOLD_OVER_LIMIT_OF_CHARGE:
		case ErrorCode.ERR_GOLD_OVER_LIMITTER_OVERUSE:
		// ERR_COOP_SEARCH_NOT_FOUND_LOBBY is known for many lobby and quest types, such as
		// UserLobbyListModel and QuestResultModel. Here it is harmless regardless of the reporting
		// type.
		case ErrorCode.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
		case ErrorCode.ERR_COOP_PLAYING:
		case ErrorCode.ERR_COOP_NOT_CLEARED_ENOUGH_TUTORIAL:
		// ERR_COOP_INVALID_TOKEN_TIME_OUT is in no per-type predicate and not in the shared set.
		// It is therefore harmless but never known for any type.
		case ErrorCode.ERR_COOP_INVALID_TOKEN_TIME_OUT:
		// This is the only code in both the shared known set and this list. ERR_MAINTENANCE, its
		// neighbour in the shared set, is deliberately left out of this list.
		case ErrorCode.ERR_UPDATE_FORCE:
		case ErrorCode.ERR_CHARA_NAME_TOO_LONG:
		case ErrorCode.ERR_MESSAGE_BODY_TOO_LONG:
		case ErrorCode.ERR_COOP_APPLY_ERR_ALREADY_PLAYING:
		case ErrorCode.ERR_COOP_CHECK_LACK_ACTION:
		// ERR_COOP_SERVERS_MAINTENANCE is unrelated to ERR_MAINTENANCE for both methods. It
		// returns true here, while ERR_MAINTENANCE returns false here and true in the shared set.
		case ErrorCode.ERR_COOP_SERVERS_MAINTENANCE:
		case ErrorCode.ERR_COOP_FIND_MY_LOBBY:
		case ErrorCode.ERR_COOP_CONTINUE_NOT_OWNER:
		// ShopItemsModel's predicate accepts only ERR_SHOP_NO_ITEMS_AVAILABLE. So
		// IsKnownError(typeof(ShopItemsModel), ERR_SHOP_ALREADY_ENDED) is false while this method
		// returns true for that code.
		case ErrorCode.ERR_SHOP_ALREADY_ENDED:
			return true;
		// Every code not listed above returns false, including the connection, timeout and gold
		// shortage codes and any unnamed integer value cast to ErrorCode.
		default:
			return false;
		}
	}
}
