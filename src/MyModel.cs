using System;

/// <summary>
/// My model.
/// </summary>
[Serializable]
public class MyModel
{
	/// <summary>
	/// Unix time data epoch.
	/// </summary>
	static readonly DateTime m_UnixEpoch = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// ユーザーID
	/// </summary>
	public int id;

	/// <summary>
	/// ユーザー名
	/// </summary>
	public string name;

	/// <summary>
	/// ユーザーのレベル
	/// </summary>
	public int lv;

	/// <summary>
	/// レベル累積経験値
	/// </summary>
	public int experience;

	/// <summary>
	/// 行動P
	/// </summary>
	public int action;

	/// <summary>
	/// 行動P最大値
	/// </summary>
	public int maxAction;

	/// <summary>
	/// 行動Pが回復開始状態の時に、行動回復機能の回復開始時間 Unixtime 適正値+5m
	/// </summary>
	public int refActionAt;

	/// <summary>
	/// ユーザーが持っているアイテムの種類　適正値+1
	/// </summary>
	public int boxCount;

	/// <summary>
	/// ユーザーの持っているティケット。クエスト受注決済に利用される
	/// </summary>
	public int ticket;

	/// <summary>
	/// ユーザーの最大ティケットペア
	/// </summary>
	public int maxTicket;

	/// <summary>
	/// 回復が完了して、maxTicketに達してから次のインターバルを測定しはじめる時間
	/// </summary>
	public int refTicketAt;

	/// <summary>
	/// 次のレベルになるために必要な経験値
	/// </summary>
	public int requiredExperience;

	/// <summary>
	/// ユーザーの所持ルドラの単位
	/// </summary>
	public int money;

	/// <summary>
	/// OMEN特別ルドラの数
	/// </summary>
	public int friendPoint;

	/// <summary>
	/// 決闘獲得ルドラ
	/// </summary>
	public int duelPoint;

	/// <summary>
	/// フォロー出来る上限数
	/// </summary>
	public int maxFollowCnt;

	/// <summary>
	/// フォロワー上限
	/// </summary>
	public int maxFollowerCnt;

	/// <summary>
	/// ユーザー設定された、自己アピール文
	/// </summary>
	public string appeal;

	/// <summary>
	/// プレイヤーの規定言語。現在ja,enが設定される
	/// </summary>
	public string language;

	/// <summary>
	/// プレイヤーのロケール。プレイヤーが日本人的な何らかの属性を持っていればjaになる
	/// </summary>
	public string locale;

	/// <summary>
	/// 定期的な通信で使われる更新間隔を復帰させた場合に、どの位の時間が未通信で経過していたか
	/// </summary>
	public int updatingLastPlayInterval;

	/// <summary>
	/// 行動Pの回復予定時間
	/// </summary>
	public int recoveryMin;

	/// <summary>
	/// 行動Pの単位制限数。単項の行動Pの最大取得上限
	/// </summary>
	public int maxCost;

	/// <summary>
	/// Gets the Language.
	/// </summary>
	/// <returns>The Language.</returns>
	public Language GetLanguage() {
		// Any value other than "ja", including null, falls back to English.
		switch( language ) {
		case "ja": return Language.JA;
		case "en": return Language.EN;
		default : return Language.EN;
		}
	}

	/// <summary>
	/// Gets the Locale
	/// </summary>
	/// <returns>The Locale</returns>
	public Locale GetLocale() {
		// Same fallback as GetLanguage: anything other than "ja" becomes EN.
		switch( locale ) {
		case "ja": return Locale.JA;
		case "en": return Locale.EN;
		default : return Locale.EN;
		}
	}

	/// <summary>
	/// 経過時間による回復分を加えた現在の行動P（最大値まで）
	/// </summary>
	public int CurrentAction
	{
		get 
		{
			// Adds one action point for each full RecoverySec elapsed since refActionAt and caps
			// the sum at maxAction. Example: action 3, recoveryMin 5, and 700 s elapsed give 3 +
			// 700/300 = 5.
			int a = this.action;

			int b = Singleton<LocalCacheManager>.I.ServerDate.CurrentUnixTime();
			int c = b - this.refActionAt;
			// Integer division drops any partial interval. If recoveryMin is 0, RecoverySec is 0
			// and this line throws DivideByZeroException.
			a += c/this.RecoverySec;

			// Once the elapsed time reaches the cap, the result stays fixed at maxAction.
			if (this.maxAction <= a)
			{
				return this.maxAction;
			}
			else 
			{
				return a;
			}
		}
	}

	/// <summary>
	/// Recoverys the sec.
	/// </summary>
	/// <value>The recovery sec.</value>
	public int RecoverySec { get {return this.recoveryMin * 60; } }

	/// <summary>
	/// Unix time data epoch.
	/// </summary>
	/// <value>The unix epoch.</value>
	public static DateTime UnixEpoch {
		get {
			return m_UnixEpoch;
		}
	}
}
