/*
 * Declares the program's shared enums, delegates, interfaces and log-level constants, with no
 * executable logic beyond constant values. ErrorCode groups server result numbers into blocks by
 * feature, with 0 meaning success and the 999xxx values marking connection or download failures.
 * HTTPLogicError is numbered implicitly from zero, so the digits in its member names are not its
 * values. In several enums the default value 0 is not a "none" member, because values are explicit
 * or negative. Reordering any implicitly numbered enum changes the numbers that stored or
 * transmitted values map to.
 */
using UnityEngine;

/// <summary>
/// エラーコード
/// </summary>
public enum ErrorCode : int {
    /// <summary>
    /// All eight success names share the value 0, so comparing a result with any of them gives the
    /// same answer. ToString on 0 may return any one of these names, so compare values rather than
    /// names.
    /// </summary>
    NON_ERROR = 0,
    OK = NON_ERROR,
    Ok = NON_ERROR,
    SUCCESS = NON_ERROR,
    NO_ERROR = NON_ERROR,
    NONE = NON_ERROR,
    ERR_NONE = NON_ERROR,
    ERR_OK = NON_ERROR,
    /// <summary>
    /// From here codes are grouped by their thousands: 1xxx general, 2xxx account state, 3xxx
    /// character, 4xxx gold and payment, 5xxx equipment, and so on up to 22xxx shop. For example,
    /// 5011 falls in the equipment block.
    /// </summary>
    ERR_UNKNOWN = 1001,	//!< 不明なエラーです。お問い合わせ下さい。
    ERR_MAINTENANCE = 1002,
    ERR_UPDATE_FORCE = 1003,//!< アップデートタイプが強制です。
    ERR_RESIGNED_USER	= 2002,// 退会したユーザーです
    ERR_CHARA_NAME_TOO_LONG = 3002,
    ERR_CHARA_INVALID_FACE_VALUE = 3003,
    ERR_CHARA_NOT_OWN_CHARA = 3004,
    ERR_CHARA_INVALID_EQUIPMENT_POSITION = 3005,
    ERR_CHARA_EQUIPMENT_COST_OVER = 3006,
    ERR_CHARA_NOT_OWN_EQUIPMENT = 3007,
    ERR_CHARA_EQUIPMENT_ALREADY_OTHER_CHARA_ATTACHED = 3008,
    ERR_CHARA_INVALID_EQUIPMENT_GENDER = 3009,
    ERR_GOLD_LACK_GOLD = 4001,
    ERR_GOLD_ALREADY_FULL_ACTION = 4002,		//!< ライフ回復量が満杯です。   (アクション全快時に回復しようとした場合)
    ERR_GOLD_BOX_IS_MAX = 4003,		//!< 所持数は上限に達しました。 (テスト)
    ERR_GOLD_CHARA_IS_MAX = 4004,		//!< 所持できるキャラクターは　　  上限に達しました
    ERR_GOLD_ALREADY_ENOUGH_ACTION = 4005,      //!<ライフが足りています              (アクションの回復を行おうとした場合)
	ERR_GOLD_SAFETY_LOCK_PASSWORD_IS_NOT_VALID = 4006,      //!<安全ロックのパスワードが不正です
	ERR_GOLD_CHARGE_IS_NOT_ENABLED = 4007,	//!< この加入者は決済を許可されていません。
	ERR_GOLD_OVER_LIMIT_OF_CHARGE = 4008,	//!< 半年間の限度額以上の決済を行おうとしました。
	ERR_GOLD_OVER_LIMITTER_OVERUSE = 4009,	//!< 過度の利用と判定され一定時間決済を受け付けられなくなった状態です。
    ERR_EQUIPMENT_NOT_EXIST = 5001,
    ERR_EQUIPMENT_NOT_OWN = 5002,
    ERR_EQUIPMENT_COMPO_OVER_COUNT = 5003,
    ERR_EQUIPMENT_COMPO_BASE_IS_NOT_FOUND = 5004,
    ERR_EQUIPMENT_COMPO_BASE_IS_NOT_OWN_BASE = 5005,
    ERR_EQUIPMENT_COMPO_MATERIAL_NOT_FOUND = 5006,
    ERR_EQUIPMENT_COMPO_MATERIAL_IS_NOT_OWN = 5007,
    ERR_EQUIPMENT_COMPO_NOT_SAME_MATERIAL = 5008,
    ERR_EQUIPMENT_COMPO_MATERIAL_IS_FAVORITE = 5009,
    ERR_EQUIPMENT_COMPO_OTHER_CHARA_ATTACHED = 5010,
    ERR_EQUIPMENT_COMPO_LACK_MONEY = 5011,
    ERR_EQUIPMENT_COMPO_NOT_MAX_LEVEL = 5012,
    ERR_EQUIPMENT_COMPO_MATERIAL_NOT_ENOUGH = 5013,
    ERR_EQUIPMENT_COMPO_CANNOT_EVOLVE_EQUIPMENT = 5014,
    ERR_EQUIPMENT_SELL_OVER_COUNT = 5015,
    ERR_EQUIPMENT_SELL_EQUIPMENT_IS_FAVORITE = 5016,
    ERR_EQUIPMENT_SELL_CHARA_ATTACHED = 5017,
    ERR_EQUIPMENT_SELL_ALREADY = 5018,
    ERR_EQUIPMENT_COMPO_ALREADY = 5019,
    ERR_EQUIPMENT_REDUCE_NOT_EXIST = 5020,
    ERR_EQUIPMENT_REDUCE_ALREADY = 5021,
    ERR_EQUIPMENT_REDUCE_CHARA_ATTACHED = 5022,
    ERR_FRIEND_CANNOT_FOLLOW_MYSELF = 6001,
    ERR_FRIEND_NOT_EXIST_USER = 6002,
    ERR_FRIEND_ALREADY_FOLLOW = 6003,
    ERR_FRIEND_OVER_FOLLOW_COUNT = 6004,
    ERR_FRIEND_NOT_FOLLOW = 6005,
    ERR_FRIEND_EMPTY_CODE = 6006,
    /// <summary>
    /// Some members, such as this one, lack the ERR_ prefix but still sit inside their block's
    /// number range. Match codes by number rather than by prefix.
    /// </summary>
    FRIEND_CANNOT_FOLLOW_OVER_FOLLOWER = 6007,
    ERR_FRIEND_NOT_EXIST_INVITE_CODE = 6008,	//!< 入力された招待コードを保持するユーザーは　　　　　　　　　　　　　(申請時の招待コードチェック)
    ERR_GACHA_INVALID_TOKEN = 7001,
    ERR_GACHA_DRAW_LACK_GOLD = 7002,
    ERR_GACHA_DRAW_LACK_MATE = 7003,
    ERR_GACHA_BOX_OVERFLOW = 7004,
    ERR_ITEM_NOT_ENOUGH = 8001,
    ERR_ITEM_NOT_EXIST = 8002,
    ERR_ITEM_SELL_ALREADY = 8003,
    ERR_MESSAGE_NOT_EXIST_MESSAGE = 9001,
    ERR_MESSAGE_NOT_MY_MESSAGE = 9002,
    ERR_MESSAGE_PROTECT = 9003,
    ERR_MESSAGE_ALREADY_DELETE = 9004,
    ERR_MESSAGE_BOX_OVERFLOW = 9005,
    ERR_MESSAGE_BODY_TOO_LONG = 9006,
    ERR_MESSAGE_NOT_TO_USER = 9007,
    ERR_MESSAGE_BAN_USER = 9008,
    /// <summary>
    /// 11xxx covers outings. Its last two members end in _MSG instead of starting with ERR_, but
    /// they are still nonzero and differ from NON_ERROR like every other code.
    /// </summary>
    ERR_OUTING_NOT_EXIST_EQUIPMENT = 11001,
    ERR_OUTING_NOT_OWN_EQUIPMENT = 11002,
    ERR_OUTING_FAVORITE_EQUIPMENT = 11003,
    ERR_OUTING_CHARA_ATTACHED = 11004,
    ERR_OUTING_NO_DATA = 11005,
    ERR_OUTING_NOT_YET_ARRIVED = 11006,
    ERR_OUTING_NO_MONSTER = 11007,
    ERR_OUTING_NOT_HAVE_MONSTER = 11008,
    OUTING_LACK_GOLD_MSG = 11009,
    OUTING_ALREADY_TIME_SHORTENING_MSG = 11010,
    /// <summary>
    /// 12xxx covers quests. 12012 has no member, so casting 12012 to ErrorCode gives an unnamed
    /// value whose ToString is just the number.
    /// </summary>
    ERR_QUEST_CANNOT_PLAY_QUEST = 12001,
    ERR_QUEST_NO_FRIEND_DATA = 12002,
    ERR_QUEST_NOT_OWN_CHARACTER = 12003,
    ERR_QUEST_LACK_ACTION = 12004,
    ERR_QUEST_LACK_GOLD = 12005,
    ERR_QUEST_NOT_EXIST_QUEST_DATA = 12006,
    ERR_QUEST_NO_RESULT_PARAM = 12007,
    ERR_QUEST_NOT_SUPPORT_RESULT = 12008,
    ERR_QUEST_ALREADY_CLOSE_QUEST = 12009,
    ERR_QUEST_NOT_SUPPORT_PARAM = 12010,
    ERR_QUEST_BOX_OVERFLOW = 12011,
	ERR_QUEST_APK_VERSION_OLD = 12013,
	ERR_QUEST_NOT_EXIST = 12014,
    /// <summary>
    /// 13xxx covers user registration and profile fields. 13009–13013 are about an entered code's
    /// length, characters, reuse or absence.
    /// </summary>
    ERR_USER_EMPTY_DEVICE_ID = 13001,
    ERR_USER_INVALID_NAME = 13002,
    ERR_USER_ALREADY_EXIST_INVITE_CODE = 13003,
    ERR_USER_ALREADY_REGISTRY = 13004,
    ERR_USER_OVER_APPEAL_COMMENT = 13005,
    ERR_USER_INVALID_FACE_VALUE = 13006,
    ERR_USER_INVALID_EYE_VALUE = 13007,
    ERR_USER_INVALID_INIT_WEAPON_VALUE = 13008,
	ERR_USER_CODE_IS_TOO_SHORT = 13009, //!<コードが短すぎる
	ERR_USER_CODE_IS_TOO_LONG = 13010,  //!<アプリに実装されているコードの文字数より長い
	ERR_USER_CODE_HAS_CANNOT_USE_CHARACTER = 13011, //!<コードに使用できない文字が使用されている
	ERR_USER_CODE_ALREADY_USED_CODE = 13012,//<!既に使われた招待コード
    ERR_USER_CODE_NOT_FOUND = 13013, // <! コードがない
    ERR_USER_APPEAL_COMMENT_HAS_INVALID_CHARACTERS = 13014,
    ERR_USER_AGE_INVALID_PARAMETER = 13015,
    ERR_USERSETTING_EMPTY_PASSWORD = 14001,
    ERR_USERSETTING_INVALID_PASSWORD = 14002,
    ERR_USERSETTING_NOT_SAME_PASSWORD = 14003,
    ERR_USERSETTING_INPUT_CURRENT_PASSWORD = 14004,
    ERR_USERSETTING_NOT_SAME_CURRENT_PASSWORD = 14005,
    ERR_USERSETTING_INPUT_PASSWORD = 14006,
	ERR_SERIAL_EMPTY_ID = 15001,        //パラメータが空
	ERR_SERIAL_EMPTY_CODE = 15002,      //パラメータが空
	/// <summary>
	/// The SERIAL_ members without ERR_ take 15003–15006, continuing the serial block after the two
	/// ERR_SERIAL codes.
	/// </summary>
	SERIAL_NOT_INPUT_PERIOD = 15003,	//入力期間ではない.
	SERIAL_INPUT_LOCK = 15004,	//入力制限をくらっています。
	SERIAL_CODE_IS_INVALID = 15005,		//不正なクドーです。シリアルユーザーの場合は入力シリアルの先頭を指定してください。
	SERIAL_CODE_IS_ALREADY_USED = 15006,//使用済み
	/// <summary>
	/// 16xxx covers account registration and login. The REGISTER_..._MSG and REGISTER_..._EMAIL
	/// members at 16012–16020 are ordinary values despite their different naming.
	/// </summary>
	ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_EMAIL = 16001,							//!< EMAILが未入力             （SLINGSHOT会員登録で、Emailを入力していない場合）
	ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_PASSWORD = 16002,						//!< パスワードが未入力         （SLINGSHOT会員登録で、PWを入力していない場合）
	ERR_REGISTER_BANNED_USER = 16003,												//!< 使用禁止されているユーザーからのリクエスト
	ERR_REGISTER_ALREADY_ADVANCED_USER = 16004,										//!< 既に会員登録を完了した引継ぎユーザー
	ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_LONG_EMAIL = 16005,							//!< メールアドレス規定（長すぎ）（SLINGSHOT会員登録で、メールアドレスが256文字より大きい場合）
	ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_CONFIRM_PASSWORD = 16006,				//!< 確認入力の未入力（確認入力がない場合）
	ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_SHORT_PASSWORD = 16007,						//!< パスワード規定（短すぎ）（SLINGSHOTアカウントの場合、パスワードが4文字未満の場合）
	ERR_REGISTER_SLINGSHOT_ACCOUNT_DIFFERENT_PASSWORD_CONFIRM_PASSWORD = 16008,		//!< 基本設定（パスワードと確認パスワードの不一致）（パスワードと確認パスワードの組み合わせが一致しない場合）
	ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_SELECTED_SECRET_QUESTION_TYPE = 16009,		//!< 秘密の質問の未指定（秘密の質問の指定をしていない場合）
	ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_SECRET_QUESTION_ANSWER = 16010,		//!< 秘密の質問の回答の未入力（秘密の質問の回答がない場合）
	ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_LONG_SECRET_QUESTION_ANSWER = 16011,			//!< 秘密の質問の回答の規定値を超過（秘密の質問の規定値を超過する場合）
	REGISTER_GOOGLE_ACCOUNT_CANNOT_CREATE_MSG = 16012,	//!<おおよそ規定値以上のレコードが存在するためGoogleアカウント引継ぎを認証できない(使用はカウント箇所などを精査してから選択する)
	REGISTER_GOOGLE_ACCOUNT_CANNOT_VALID_MSG = 16013,	//!<deviceIDの検査後、検証出来なかったとき
	REGISTER_GOOGLE_ACCOUNT_EMPTY_DEVICEID_MSG = 16014,//<!deviceIDが空の場合
	REGISTER_GOOGLE_ACCOUNT_LOGIN_NOT_REGISTERED_GOOGLE_ACCOUNT_MSG = 16015,	//!<Googleアカウント未登録ユーザーからのログイン。
	REGISTER_GOOGLE_ACCOUNT_LOGIN_GOOGLE_ACCOUNT_OR_PASSWORD_DIFFERENT_MSG = 16016,//<!request.GoogleアカウントとパスワードがDBと異なる
	REGISTER_GOOGLE_ACCOUNT_LOGIN_NOT_SETTING_PASSWORD_MSG = 16017,	//!<パスワード登録が完了していないユーザーからのGoogleアカウントを利用したログイン
	REGISTER_SLINGSHOT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD_MSG = 16018,			//!<SLINGSHOTログイン時、emailがない or passwordがない or passwordの数値差
	REGISTER_GOOGLE_ACCOUNT_CREATING_ALREADY_REGISTERED_MSG = 16019,			//!<作成したアカウントが既に登録されている
	REGISTER_SLINGSHOT_ACCOUNT_ALREADY_REGISTERED_EMAIL = 16020,
	/// <summary>
	/// 17xxx covers password and secret-question changes. 17008 and 17016–17019 are the
	/// GOOGLE_ACCOUNT variants of the generic checks in the same block.
	/// </summary>
	ERR_ADVANCED_CHANGE_PASSWORD_NON_CURRENT_PASSWORD = 17001,
	ERR_ADVANCED_CHANGE_PASSWORD_NON_NEW_PASSWORD = 17002,
	ERR_ADVANCED_CHANGE_PASSWORD_NON_NEW_PASSWORD_CONFIRM = 17003,
	ERR_ADVANCED_CHANGE_PASSWORD_TOO_SHORT = 17004,
	ERR_ADVANCED_PASSWORD_CHARACTER_TYPE = 17005,
	ERR_ADVANCED_CHANGE_PASSWORD_DIFFERENT_NEW_PASSWORD_CONFIRM = 17006, 
	ERR_ADVANCED_CHANGE_PASSWORD_EQUAL_CURRENT_PASSWORD = 17007,
	ERR_ADVANCED_GOOGLE_ACCOUNT_NON_PASSWORD = 17008,   //!パスワード設定前に操作した場合
	ERR_ADVANCED_ACCOUNT_NON_PASSWORD_CONFIRM = 17009,
	ERR_ADVANCED_ACCOUNT_CHANGE_PASSWORD_TOO_SHORT = 17010,
	ERR_ADVANCED_ACCOUNT__PASSWORD_CHARACTER_TYPE = 17011,
	ERR_ADVANCED_ACCOUNT__PASSWORD_CONFIRM_DIFFERENT = 17012, 
	ERR_ADVANCED_CHANGE_SECRET_QUESTION_NOT_INPUTED_SECRET_ANSWER = 17013,
	ERR_ADVANCED_CHANGE_SECRET_QUESTION_NOT_SELECTED = 17014,
	ERR_ADVANCED_CHANGE_SECRET_QUESTION_TOO_LONG = 17015,
	ERR_ADVANCED_GOOGLE_ACCOUNT_CHANGE_PASSWORD_TOO_SHORT = 17016,
	ERR_ADVANCED_GOOGLE_ACCOUNT_NON_PASSWORD_CONFIRM = 17017,
	ERR_ADVANCED_GOOGLE_ACCOUNT_PASSWORD_CHARACTER_TYPE = 17018,
	ERR_ADVANCED_GOOGLE_ACCOUNT_PASSWORD_CONFIRM_DIFFERENT = 17019,
	ERR_ADVANCED_CHANGE_PASSWORD_DIFFERENT_PASSWORD = 17020, 
    /// <summary>
    /// 18xxx is split again by its hundreds: 180xx search and play, 182xx apply, 183xx check, 184xx
    /// server maintenance, 185xx own lobby, 186xx tutorial and token, 187xx cancel, 188xx continue,
    /// and 189xx mostly find.
    /// </summary>
    ERR_COOP_SEARCH_NOT_FOUND_LOBBY = 18001,  //!< ロビーが見つかりませんでした
    ERR_COOP_PLAYING = 18002,  //!< ﾌﾟﾚｲ中です
    ERR_COOP_APPLY_ERR_MY = 18201,  //!< 参加申し込みエラー：募集中のロビーが２つ以上存在
    ERR_COOP_APPLY_ERR_ALREADY = 18202,  //!< 参加申し込みエラー：既に募集に参加済み
    ERR_COOP_APPLY_ERR_ALREADY_PLAYING = 18203,  //!< 参加申し込みエラー：既に相手がプレイ中
    ERR_COOP_CHECK_NOT_APPLIED = 18301,
    ERR_COOP_CHECK_LACK_ACTION = 18303,    //!< アクションが足りない
    ERR_COOP_CHECK_LACK_PARTNER_ACTION = 18304,    //!< 相手アクションが足りない
    ERR_COOP_SERVERS_MAINTENANCE = 18404,    //!< サーバーメンテナンス中です。
    ERR_COOP_FIND_MY_LOBBY = 18501,    //!< ﾛﾋﾞｰ発見しました（自分のロビー）
    ERR_COOP_NOT_CLEARED_ENOUGH_TUTORIAL = 18601,    //!< チュートリアルをクリアしていません
    ERR_COOP_INVALID_TOKEN_TIME_OUT = 18602,    //!< パスワード入力から5分経過
    ERR_COOP_CANCEL_CAN_NOT_CANCEL_OWNER = 18701, //!< キャンセルエラー：ロビーのオーナーはキャンセルできません
    ERR_COOP_CONTINUE_CAN_NOT_CONTINUE_IN_NOT_BATTLE = 18801,
    ERR_COOP_CONTINUE_NOT_OWNER = 18802, //!< ﾎｽﾄでないと継続募集できません
    ERR_COOP_FIND_ALREADY_CANCELED = 18901,    //!< 既に相手はキャンセルしています
    ERR_COOP_FIND_ALREADY_BATTLE_WITH_OTHER = 18902,    //!< 既に相手は別の人と戦闘中です
    ERR_COOP_FIND_ALREADY_BATTLE_WITH_YOU = 18903,    //!< 既に相手はあなたと戦闘中です
    ERR_COOP_FIND_NOT_MATCHING_APV = 18904,    //!< アプリバージョンが異なります
    ERR_COOP_FIND_NOT_WITH_FRIEND_LOBBY = 18905,    //!< フレンド用のロビーとは参戦できません
    ERR_COOP_CREATE_WITH_FRIEND_NOT_LATEST_VERSION = 18906,    //!< フレンド募集の作成に対するアプリバージョンエラー
    /// <summary>
    /// 19xxx covers receiving presents: a missing present, one addressed to someone else, or one
    /// already received.
    /// </summary>
    ERR_PRESENT_NOT_EXIST_PRESENT = 19001,    //!< 受け取ろうとしたプレゼントが存在しない場合
    ERR_PRESENT_NOT_MY_PRESENT = 19002,    //!< 自分の宛のプレゼントではない場合
    ERR_PRESENT_ALREADY_PRESENT = 19003,    //!< 既に受け取っている状態
	ERR_ACHIEVEMENT_EMPTY_PARAM = 20001,	//!<パラメータが空の場合
	ERR_ACHIEVEMENT_EMPTY_DATA = 20002,		//!<アップロードしたい実績情報がない場合
	ERR_ACHIEVEMENT_ALREADY_UPLOADED = 20003,	//!<既にアップロード済みの実績だった場合
	ERR_ACHIEVEMENT_UPLOAD_FAILED = 20004,		//!<アップロードが失敗した場合、下記ログに原因を保存する
	ERR_ACHIEVEMENT_REWARD_DATA = 20005,		//!<報酬データが壊れていた場合
	/// <summary>
	/// 21005 sits in its own 21xxx block, apart from the achievement code 20005, even though both
	/// describe broken reward data.
	/// </summary>
	ERR_SERIAL_REWARD_DATA = 21005,		//!<報酬データが壊れていた場合
	ERR_SHOP_NO_ITEMS_AVAILABLE=22001,		//!<購入可能なアイテムがない場合
	ERR_SHOP_ALREADY_ENDED=22005,			//!<シリアル期間終了済み
	/// <summary>
	/// The 999xxx block lies far above every server block, so any value of 999001 or more can be
	/// told apart by range alone.
	/// </summary>
	ERR_API_REQUEST_CONNECTION_TIMEOUT=999001,//!< APIコールのタイムアウト        protoモジュールで使用
	ERR_UNCONNECTED=999002,//!< ネットワークに接続されていません protoモジュールで使用
	ERR_UNCONNECTED_ANDROID_EOF_EXCEPTION = 999003,	//!<ネットワークに接続されていません。3G通信圏外、Wi-Fiの接続の悪い状況で通信すると発生する。
    ERR_UNCONNECTED_ANDROID_FILE_NOT_FOUND_EXCEPTION = 999004, //!< プロキシ設定されているなどの理由で接続情報が正しく読み込めなかったとき。
	ERR_ASSET_DOWNLOAD_CONNECTION_TIMEOUT = 999005, //!< アセットDLのタイムアウト
}

/// <summary>
/// Female faces are 0–2 and male faces 3–5. With integer division, value / 3 is 0 for the female
/// faces and 1 for the male ones; for example, MALE2 (4) / 3 = 1.
/// </summary>
public enum FACE_TYPE
{
	FEMALE1 = 0,
	FEMALE2 = 1,
	FEMALE3 = 2,
	MALE1 = 3,
	MALE2 = 4,
	MALE3 = 5,
}
/// <summary>
/// COLOR_MAX takes the next implicit value, 2. This equals the number of real colours, so it can
/// size an array indexed by FADE_COLOR.
/// </summary>
public enum FADE_COLOR
{
    BLACK = 0,
    WHITE = 1,
    COLOR_MAX,
}
/// <summary>
/// TYPE_MAX follows OUT and is 3. NONE, at 0, is also what an unassigned field holds.
/// </summary>
public enum FADE_TYPE : int
{
    NONE = 0,
    IN = 1,
    OUT = 2,
    TYPE_MAX,
}
/// <summary>
/// Members are numbered implicitly 0, 1 and 2, so NONE_FOLLOW is the default for an unset value.
/// </summary>
public enum FOLLOW_STATUS : int
{
	NONE_FOLLOW,			//フォローしておらず、相手にフォローされておらず
	SINGLE_FOLLOW,			//相手をフォローしているが、相手からフォロー返しされていない
	RERATION_FOLLOW,		//相手と相互フォロー
}
/// <summary>
/// MAX_NUM is 3, the count of the TOP, MIDDLE and BOTTOM positions before it.
/// </summary>
public enum FROG_BUBBLE_HOLE_TYPE
{
	TOP,
	MIDDLE,
	BOTTOM,
	MAX_NUM,
}
/// <summary>
/// GACHA_ID is internal, so only its own assembly sees it. Both it and GACHA_TYPE start at 1, which
/// leaves 0, the default value, without a name.
/// </summary>
internal enum GACHA_ID
{
	GEM = 1,
	MATE = 2
}
/// <summary>
/// Values jump from ZOOM_2 (1) to AROUND (4), so 2 and 3 have no member. Stepping the phase by
/// adding 1 past ZOOM_2 would leave the named set. INIT (-1) is not the default; an unset field
/// reads as ZOOM_1.
/// </summary>
public enum GACHA_PHASE
{
	INIT = -1,			//初期化中		
	ZOOM_1 = 0,			//1回目カメラズーム
	ZOOM_2 = 1,			//2回目カメラズーム
	AROUND = 4,			//回転&キャラが変わります
}
public enum GACHA_TYPE
{
	GOLD = 1,
	MATE = 2
}
/// <summary>
/// These values start at 1000001, above every ErrorCode value including the 999xxx block, so
/// numbers from the two enums never coincide.
/// </summary>
public enum GAErrorCode
{
	PHASE_NOT_FOUND = 1000001,      //フェイズが見つからなかった場合
	MONSTER_PARAM_NOT_FOUND = 1000002,       //パラメータが不正
	AVATAR_NOT_FOUND = 1000003,       //アバターが見つからなかった場合
}
/// <summary>
/// MAN is an alias of MALE (1), and MAX (3) is one past FEMALE. ERROR (-1) is separate from UNKNOWN
/// (0), which is what an unset field holds.
/// </summary>
public enum GENDER : int {
	ERROR = -1,
	UNKNOWN = 0,
	MALE = 1,
	MAN = MALE,
	FEMALE = 2,
	MAX = 3,
}
/// <summary>
/// Values are implicit 0–2. NONE, MAN and WOMEN are aliases, so NONE is the same value as ALL (0)
/// and WOMEN the same as FEMALE (2).
/// </summary>
public enum GENDER_FILTER_TYPE : int {
	ALL,
	MALE,
	FEMALE,
	NONE = ALL,
	MAN = MALE,
	WOMEN = FEMALE,
}


/// <summary>
/// BASE is 0 and ELEMENT is 1. No member marks "none", so a default value always reads as BASE.
/// </summary>
public enum GOUSEI_ITEM
{
	BASE,
	ELEMENT
}

/// <summary>
/// POWERUP is 0 and therefore the default; EVOLVE is 1.
/// </summary>
public enum GOUSEI_MODE
{
	POWERUP,
	EVOLVE
}

/// <summary>
/// Members come in In/Out pairs from 1 upward. Every In value is odd and its matching Out is one
/// higher; for example, LeftIn is 3 and LeftOut is 4, and DownIn is 9 and DownOut is 10.
/// </summary>
public enum GUI_TRANSITION
{
    None = 0,
    FadeIn = 1,
    FadeOut = 2,
    LeftIn = 3,
    LeftOut = 4,
    RightIn = 5,
    RightOut = 6,
    UpIn = 7,
    UpOut = 8,
    DownIn = 9,
    DownOut = 10,
}
/// <summary>
/// Any is 0 in each of these three enums, so an unset value of any of them defaults to Any.
/// </summary>
public enum GetCharactersLifeState {
 Any,
 Alive,
 Dead,
}
/// <summary>
/// Values run from 0 to 5 and are not flags, so one value selects exactly one category. Or-ing two
/// members, such as Player (1) | ReservePlayer (2), gives 3, which is NonReservePlayer.
/// </summary>
public enum GetCharactersPlayerType {
 Any,
 Player,
 ReservePlayer,
 NonReservePlayer,
 NonPlayer,
 NonReserveCharacter,
}
public enum GetCharactersTeamType {
 Any,
 Friend,
 Enemy,
}
/// <summary>
/// ONE, TWO and THREE are 0, 1 and 2, one less than the level they name.
/// </summary>
public enum HEALING_EFFECT_LEVEL
{
    ONE, //小回復
    TWO, //中回復
    THREE //大回復
}
/// <summary>
/// Members are numbered implicitly from 0 in declaration order, so the digits in a name are not its
/// value. ERROR_001001 is 0, ERROR_002001 is 1 and ERROR_003002 is 3. Inserting a member shifts
/// every later value, and casting an ErrorCode to this type does not match by name.
/// </summary>
public enum HTTPLogicError
{
    ERROR_001001, //!< 不明なエラー
    ERROR_002001, //!< メンテナンス中
    ERROR_002002, //!<　強制アップデート判定
    ERROR_003002, //!< キャラ名が長すぎる
    ERROR_003003, //!< 使える顔でない

    ERROR_003004, //!< 持っていないキャラクター
    ERROR_003005, //!< 不正な装備ポジションを指定しているキャラクター
    ERROR_003006, //!< COSTが足りない
    ERROR_003007, //!< 当てられた装備を持っていない
    ERROR_003008, //!< 他のキャラクターが装備しているため装備不可
    ERROR_003009, //!< 装備可能でない性別

    ERROR_004001, //!< 購入に必要なGOLDが足りない
    ERROR_004002, //!< アクション回復量が満杯
    ERROR_004003, //!< 所持数上限用GOLD拡張(テスト用)
    ERROR_004004, //!< 所持キャラクター数上限

    ERROR_005001, //!< 存在しない装備
    ERROR_005002, //!< 持っていない装備
    ERROR_005003, //!< 合成出来る上限数
    ERROR_005004, //!< 合成ベースが指定されていない
    ERROR_005005, //!< 合成ベースの装備がユーザの物ではない
    ERROR_005006, //!< 1個以上の合成数があるのに素材の情報が渡されていない
    ERROR_005007, //!< 素材の装備がユーザの物では無い
    ERROR_005008, //!< 合成ベースと素材の装備の種類が異なる
    ERROR_005009, //!< お気に入りの武器が指定された
    ERROR_005010, //!< キャラが装備している武器が指定された
    ERROR_005011, //!< お金が足りない
    ERROR_005012, //!< 進化ベース装備のレベルが最大レベルでない
    ERROR_005013, //!< 進化に必要な素材が足りない
    ERROR_005014, //!< 進化できない
    ERROR_005015,
    ERROR_005016,
    ERROR_005017,

    ERROR_006001, //!< 自己フォロー
    ERROR_006002, //!< 存在しないユーザを指定
    ERROR_006003, //!< 既にフォローしているユーザを指定
    ERROR_006004, //!< 個数のしようの上限
    ERROR_006005, //!< フォローしていないユーザの指定
    ERROR_006006,

    ERROR_007001, //!< 不正なガチャタイプを指定
    ERROR_007002, //!< ゴールドが足りない
    ERROR_007003, //!< クリスタルが足りない
    ERROR_007004, //!< BOXが上限に達している

    ERROR_008001, //!< 所持数が少ない
    ERROR_008002, //!< 対象のアイテムが存在しない

    ERROR_009001, //!< 存在しないメッセージ番号を指定
    ERROR_009002, //!< 自分向けでないメッセージ
    ERROR_009003, //!< 保護されているため削除できない
    ERROR_009004, //!< 既に削除されている
    ERROR_009005, //!< BOXが上限に達している

	/// <summary>
	/// This is the only 10xxx entry; ErrorCode declares no 10xxx block.
	/// </summary>
	ERROR_010001, //!< <!不正なアプリバージョンを指定
	
	ERROR_011001, //!< 送り出しに存在しない装備を指定
	ERROR_011002, //!< 持っていない装備
	ERROR_011003, //!< 持っている装備がお気に入りに登録されている
	ERROR_011004, //!< 持っている装備がキャラにつけられている
	ERROR_011005, //!< EQUIPMENTS-01 しゅつじんデータがありません

	ERROR_011006, //!<EQUIPMENTS-02 まだしゅっぱつできません。残り時間を表示
	ERROR_011007, //!<EQUIPMENTS-03 ていばんモンスターがありません。
	ERROR_011008, //!<EQUIPMENTS-04 ていばんモンスターを持っていません。捕まえてください

	ERROR_012001, //!< クエストを実行できないランダムキャラを指定
	ERROR_012002, //!< フレンドのユーザーデータが存在しない(フレンド機能未実装時のハードコード)
	ERROR_012003, //!< 持っていないキャラ
	ERROR_012004, //!< アクションが足りない
	ERROR_012005, //!< GOLDが足りない
	ERROR_012006, //!< 存在しないクエストデータ
	ERROR_012007, //!< リザルトの内容が足りない
	ERROR_012008, //!< リザルト種別未対応
	ERROR_012009, //!< クロージングされたクエストの実行指示
	ERROR_012010, //!< クエスト種別未対応
	ERROR_012011, //!< 宝箱BOXが満杯

	ERROR_013001, //!< AndroidIDが空
	ERROR_013002, //!< 不正な名前が使用されている
	ERROR_013003, //!< 既に存在する招待コードを指定
	ERROR_013004, //!< 既にユーザー情報が登録されている
	ERROR_013005, //!< 自己紹介文が長すぎます。
	ERROR_013006, //!< 存在しない顔IDが指定されました
	ERROR_013007, //!< 存在しない眼IDが指定されました
	ERROR_013008, //!< 存在しない初期武器IDが指定されました

    ERROR_014001, //!<空のパスワードを入力
	ERROR_014002, //!<不正なパスワード使用
	ERROR_014003, //!<新しいパスワードと確認のパスワードが異なります。もう一度入力しなおして下さい。
	ERROR_014004, //!<現在のパスワードの入力を忘れている
	ERROR_014005, //!<現在のパスワードが異なります。
	ERROR_014006, //!<新しいパスワードを入力してください。

	ERROR_015001,	//ID がリクエストされなかったとき
	ERROR_015002,	//シリアルコードがリクエストされなかったとき

	ERROR_016001,	//EMAILが未入力             （SLINGSHOT会員登録で、Emailを入力していない場合）
	ERROR_016002,	//パスワードが未入力         （SLINGSHOT会員登録で、PWを入力していない場合）
	ERROR_016003,	//使用禁止されているユーザーからのリクエスト （BANされたユーザーからのリクエスト）
	ERROR_016004,	//既に会員登録を完了した引継ぎユーザー（既に会員登録を完了しているユーザーから会員登録の申請）
	ERROR_016005,	//メールアドレス規定（長すぎ）（SLINGSHOT会員登録で、メールアドレスが256文字より大きい場合）
	ERROR_016006,	//未入力              （確認入力がない場合）
	ERROR_016007,	//パスワード規定（短すぎ）（SLINGSHOTアカウントの場合、パスワードが4文字未満の場合）
	ERROR_016008,	//基本設定（パスワードと確認パスワードの不一致）（パスワードと確認パスワードの組み合わせが一致しない場合）
	ERROR_016009,	//秘密の質問の未指定（秘密の質問の指定をしていない場合）
	ERROR_016010,	//秘密の質問の回答の未入力（秘密の質問の回答がない場合）
	ERROR_016011,	//秘密の質問の回答の規定値を超過（秘密の質問の規定値を超過する場合）
					//仕様外のパラメータ
	ERROR_017001,	//!< 仕様外のパラメータ （現在のPW未入力）
	ERROR_017002,	//!< 仕様外のパラメータ （新PW未入力）
	ERROR_017003,	//!< 仕様外のパラメータ （新PW確認未入力）
	ERROR_017004,	//!< 仕様外のパラメータ （パスワード規定値（短すぎ）PW4文字未満）
	ERROR_017005,	//!< 文字種エラー
	ERROR_017006,	//!< （新パスワードと確認パスワードが異なる場合）
	ERROR_017007,	//!< 仕様外のパラメータ （現在のパスワードとパスワードが同じ場合）
	ERROR_017008,	//!< 仕様外のパラメータ （Google引継ぎ時のパスワード未入力）
	ERROR_017009,	//!< 仕様外のパラメータ （アカウント引継ぎ時パスワード確認未入力）
	ERROR_017010,	//!< 仕様外のパラメータ （アカウント引継ぎ時パスワード規定値（短すぎ）PW4文字未満）
	ERROR_017011,	//!< 文字種エラー    （アカウント引継ぎ時の文字種エラー）
	ERROR_017012,	//!< 文字種エラー    （アカウント引継ぎ時（パスワードと確認パスワードの不一致）場合）
	ERROR_017013,	//!< 仕様外のパラメータ （秘密の質問の回答未入力）
	ERROR_017014,	//!< 仕様外のパラメータ （秘密の質問指定なし）
	ERROR_017015,	//!< 仕様外のパラメータ （秘密の質問の回答の規定値を超過（秘密の質問の規定値を超過する場合））
	ERROR_017016,	//!< 仕様外のパラメータ （Google引継ぎ時、パスワード規定値（短すぎ）四文字未満）
	ERROR_017017,	//!< 文字種エラー    （Google引継ぎ時文字種エラー）
	ERROR_017018,	//!< 文字種エラー    （Google引継ぎ時（パスワードと確認パスワードの不一致）場合）
	/// <summary>
	/// This is the last member, so its value is the member count minus one.
	/// </summary>
	ERROR_017019,	//!< 仕様外のパラメータ （Google引継ぎ時、パスワードが同じ場合）
}

/// <summary>
/// Values run from LOCAL (0) to US_PRODUCTION (6). The three US_ hosts are 4–6, so a value of 4 or
/// more separates them from the first four.
/// </summary>
public enum HTTP_HOST : int
{
	LOCAL,
	DEV,
	STAGING,
	PRODUCTION,
	US_LOCAL,
	US_STAGING,
	US_PRODUCTION,
}

/// <summary>
/// Explicit values 0–3 keep each link type's number fixed even if members are reordered.
/// </summary>
public enum HomeBannerLinkType : int
{
	GACHA = 0,
	SHOP = 1,
	MULTIQUEST = 2,
	EVENTQUEST = 3,
}

public interface IAttackAttributeEffectivenessProvider {
  float GetEffectiveness(AttackAttributes attributes);
}
public interface IBattleCharacter {
 BattleCharacterStats GetStats();
}
public interface ICachableModel {
    void UpdateCache();
}
public interface ICharacterAI {
	void Play() ;
 }
public interface ICharacterDamageState {
 KnockBackParameter KnockBackParameter { get ;set ; }
}
//HPが0になった時にディレクターから呼ばれる
public interface ICharacterDeathHandler {
 /// <summary>
 /// Unlike the observer interfaces below, this one has no IComponentInterface base.
 /// </summary>
 void OnCharacterDie(CharacterBase target);//死亡したキャラクター
}
/// <summary>
/// This interface declares OnCharacterDie with the same signature as ICharacterDeathHandler, so one
/// class implementing both can satisfy them with a single public method.
/// </summary>
public interface ICharacterStatusObserver:IComponentInterface {
	void OnCharacterAttacked(CharacterBase attacker, int attackNumber); //攻撃をした場合の通知
	void OnCharacterDamage(CharacterBase target, int damage);//キャラクターがダメージを受けた場合
	void OnCharacterDie(CharacterBase target);
}
public interface ICollisionDetectorObserver:IComponentInterface {
	void OnCollisionDetected(CollisionDetector detector , CharacterCollisionInfo info );
}
public interface ICurve {
 UnityEngine.Vector3 Evaluate ( float t); //0.0 - 1.0の変数が入る
}
/// <summary>
/// The IComparable constraint lets IDs returned by GetID be compared and ordered.
/// </summary>
public interface IDMapValue<T_ID> where T_ID : System.IComparable {
 T_ID GetID();
}
//レスポンスで返っるエラーのモデル
public interface IErrorResponseModel {
    /// <summary>
    /// An error is exposed both as a typed ErrorCode and as a string number and message. IsError
    /// and IsErrorHarmless are separate checks.
    /// </summary>
    ErrorCode GetErrorCode();
    string GetErrorNumber();
    string GetErrorMessage();
    bool IsError();
    bool IsErrorHarmless();
}
public interface IExhaustionHandler:IComponentInterface {
	void OnCharacterExhausted ( CharacterBase target); //ダメージレートが0になった場合
	void OnCharacterUnexhausted ( CharacterBase target);//ダメージレートが0以上になった場合
}
public interface IGlobalTurnEndHandler {
 void OnGlobalTurnEnd();
}
public interface IGlobalTurnStartHandler {
 void OnGlobalTurnStart();
}
public interface IJSONFieldValue {
 string Serialize() ;
}
public interface IJumpAttacker {
 JumpAttackThrowable FirstJumpAttack { get;}
 JumpAttackThrowable SecondJumpAttack { get; }
}
public interface IKnockBackObserver:IComponentInterface {
	void OnCharacterCollisionEnter ( CharacterCollisionInfo info);
}
/// <summary>
/// HP and MaxHP are read-only here. Their changes are announced through the two EventHandler
/// events, so observers can subscribe instead of polling.
/// </summary>
public interface ILived {
 event System.EventHandler MaxHPChanged;
 event System.EventHandler HPChanged;
 int MaxHP { get ; }
 int HP { get ; }
}
//数値から割合を計算し、その割合で抽選する抽選リストに加えられる。
public interface ILotteryCandidate {
  double PercentChance { get ;}
}
/// <summary>
/// ToOperation and ToPacket convert in opposite directions between Operation and
/// Coop_Model_OperationPacket.
/// </summary>
public interface IOperationPacketConverter {
 Operation ToOperation(Coop_Model_OperationPacket packet);
 Coop_Model_OperationPacket ToPacket(Operation operation);
}
public interface IOperationPacketFilter {
	bool FilterPacket( Coop_Model_OperationPacket packet);
}
public interface IPhaseEndHandler {
 void OnPhaseEnd();
}
public interface IRestorable {
	void Restore(System.Collections.Generic.List<RestorationStruct> dict);
	System.Collections.IDictionary Dump();
}
public interface IRestorationHandler {
 void OnRestored();
}
/// <summary>
/// ALL (0) is the only member, so every value of this type is ALL unless another number is cast in.
/// </summary>
public enum ITEM_FILTER_TYPE {
    ALL,
}
/// <summary>
/// NONE is 0 and the default; RARITY is 1.
/// </summary>
public enum ITEM_SORT_TYPE {
    NONE,
    RARITY,
}
public interface ITurnChangeHandler:IComponentInterface {
 /// <summary>
 /// Both methods return IEnumerator, so implementers can spread turn start and end over several
 /// frames when these run as Unity coroutines.
 /// </summary>
 System.Collections.IEnumerator OnTurnStart();
 System.Collections.IEnumerator OnTurnEnd();
}
public interface ITurnEndHandler {
 void OnTurnEnd();
}
public interface ITurnMainHandler {
 void OnTurnMain();
}
public interface ITurnStartHandler {
 void OnTurnStart();
}
/// <summary>
/// The handler receives the WWW request itself, so it can read details from the failed request,
/// such as its error text.
/// </summary>
public delegate void ImageFail(WWW www);
/// <summary>
/// image_path defaults to null, so a call through this delegate may pass only the texture.
/// </summary>
public delegate void ImageSuccess(Texture2D texture, string image_path = null);
//ターン終了フラグ
public enum JUDGE
{
	/// <summary>
	/// NONE is 0, so an unset value reads as continuing the operation.
	/// </summary>
	NONE = 0,//操作継続
	PHASE_END = 1,//フェイズ終了
	CONTINUE = 2,//ターン次へ
}
//! ライトマップセットのID
public enum LIGHT_MAP {
	/// <summary>
	/// NONE is -1, so a default 0 is CAVE1, not NONE; an unset field names the first cave light
	/// map.
	/// </summary>
	NONE = -1,
	CAVE1 = 0,
    CAVE2 = 1,
    CAVE3 = 2,
    MOUNTAIN1 = 3,
    MOUNTAIN2 = 4,
    OP = 5
}
/// <summary>
/// The default 0 is ERROR rather than NON_SELECT (1). MAX_NUM, at 4, counts all four states
/// including ERROR.
/// </summary>
public enum LOBBY_CHARACTER_SELECT_STATUS
{
    ERROR = 0,
    NON_SELECT = 1,
    MAIN = 2,
    SUB = 3,
	MAX_NUM=4
}
/// <summary>
/// Language and Locale declare the same members with the same values, JA 0 through MAX_NUM 4, so
/// casting one to the other through int keeps the same member name.
/// </summary>
public enum Language : int {
    JA,
    EN,
	KR,
	CH,
    MAX_NUM
}
//Unity.LayerMask.json参照
public enum LayerMaskDef {
	/// <summary>
	/// These values are layer indices, not bit masks. The mask for a layer is 1 &lt;&lt; value; for
	/// example, Floor (8) gives 256 and GUI (9) gives 512.
	/// </summary>
	Default = 0,
	TransparentFX = 1,
	IgnoreRaycast = 2,
	Water = 4,
	Floor = 8,
	GUI = 9,
    Wall = 10,
    Player = 11,
    GUIBG = 13,
    GUIClip = 14,
	GUIOverClip = 15,
    GUIModel = 16,
	GUIRecipe = 17,
    DamageCollison = 18,
    OtherCollision = 19,
	IgnoreAll = 20,
	/// <summary>
	/// 30 and 31 are the two highest layer indices, since Unity has 32 layers numbered 0–31.
	/// </summary>
	EvolveEventBaseObj = 30,
	EvolveEventEvolveObj= 31,
	/// <summary>
	/// Not a layer: a model given NONE stays on its layer (UIPlayer.PlayMotion).
	/// </summary>
	NONE = -1,
}
public delegate void LocalCacheListCallback<T>(System.Collections.Generic.List<T> m);
public delegate void LocalCacheOneCallback<T>(T m);
public enum Locale : int {
    JA,
    EN,
    KR,
    CH,
    MAX_NUM
}
public delegate bool LogFilter(LogRecord record);
public delegate string LogFormatter(LogRecord record);
public static class LogLevel
{
  /// <summary>
  /// Higher is more severe. The gaps of 10 leave room for levels in between; NotSet is 0, below
  /// Debug.
  /// </summary>
  public const int NotSet = 0;
  /// <summary>
  /// For example, if levels are compared with &gt;=, a threshold of Warning (30) admits Warning,
  /// Error (40) and Critical (50) but not Info (20).
  /// </summary>
  public const int Debug = 10;
  public const int Info = 20;
  public const int Warning = 30;
  public const int Error = 40;
  public const int Critical = 50;
}
public delegate void LogoAnimationDestroyCallBack();
/// <summary>
/// UNKNOWN is explicitly 0; ATK, DEF and HP follow as 1, 2 and 3.
/// </summary>
public enum MAIN_STATUS_TYPE {
	UNKNOWN = 0,
	ATK,
	DEF,
	HP
}
/// <summary>
/// Values run implicitly from PLAIN (0) to OP (13). They differ from LIGHT_MAP: CAVE is 5 here
/// while CAVE1 is 0 there, so a cast between the two enums does not carry the meaning across.
/// </summary>
public enum MAP {
    PLAIN,
    PLAIN2,
    PLAIN3,
    COLOSSEUM,
    COLOSSEUM2,
    CAVE,
    CAVE2,
    CAVE3,
    MOUNTAIN,
    MOUNTAIN2,
    TOWN,
    TOWN2,
    LAVA,
    OP
}
/// <summary>
/// NONE aliases UNKNOWN at 0, and WOOD through ORB take 1–7. NO_MATERIAL is a separate value, 99,
/// and not equal to NONE.
/// </summary>
public enum MATERIAL_TYPE
{
    UNKNOWN = 0,
    NONE = UNKNOWN,
    WOOD,
    BONE,
    IRON,
    CRYSTAL,
    DARKSTONE,
	INGOT,
	ORB,
	NO_MATERIAL = 99,
}
public enum MOTION_CHANGE_TYPE : int{
	CHANGE_FROM = 0,
	CHANGE_TO = 1,
}
public enum MOTION_HASH_TYPE {
	NAME,
	TAG,
}
public delegate void MailDetailWindowProtectionModifiedDelegate(bool protect);
/// <summary>
/// These three button delegates share one signature, so the same method can be attached to any of
/// them.
/// </summary>
public delegate void OnButtonLongPressedDelegate(EX2D_Button btn);
public delegate void OnButtonPressedDelegate(EX2D_Button btn);
public delegate void OnButtonTouchedDelegate(EX2D_Button btn);
public delegate void OnCloseCallBackDelegate();
public delegate void OnListItemDisplayed( GameObject ListItem);
public delegate void OnListItemEquipmentSelected( bool selected ,EquipmentModel equpiment);
public delegate void OnTyped(TextMesh textMesh);
/// <summary>
/// READY, OUTING and ARRIVE are 0, 1 and 2, so an unset status reads as READY.
/// </summary>
public enum OutingStatus : int {
    READY,
    OUTING,
	ARRIVE,
}
