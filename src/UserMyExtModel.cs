using System;

/// <summary>
/// My ext model.
/// </summary>
[Serializable]
public class UserMyExtModel : BaseModel<UserMyExtModel>
{
	public MyExtModel myExt;

	public UserMyExtModel ()
	{
	}

	// ローカルキャッシュへの設定用
	public UserMyExtModel ( MyExtModel myExt )
	{
		// Wraps an existing MyExtModel so it can be written to the local cache in the same shape
		// as a server response.
		this.myExt = myExt;
	}
}

[Serializable]
public class MyExtModel
{
	/// <summary>
	/// The fixed costs below are client-side constants and are not sent by the server.
	/// </summary>
	public int gold;
	public int friCnt;
	public string inviteCode;
	// 初期値は空文字。
	public string customInviteCode;
	// マルチパスの購入履歴があるかどうか
	public bool mpass;

	// ソーシャル連携したチケットを使ったか
	public bool isAgeAuthenticated;

	// 13歳越えの年齢認証を行ったかどうか
	public bool is13thOver;
	// 上位ユーザーか 1度でも上位ユーザー登録したらON
	public bool isAdvancedUser;
	// 上位ユーザーか 1度でも上位ユーザー登録したらON (GOOGLE)
	public bool isAdvancedUserGoogle;
	// Googleのパスワード設定済みか
	public bool isSetGooglePassword;
	// 上位ユーザー機能で登録したメールアドレス (上位ユーザー以外は空文字)
	public string advancedUserMail;

	//ジェム復活させるのに必要なジェムの数
	public static readonly int RECOVER_GOLD_NUM = 1;

    //キャラチェンジに必要なジェムの数
    public static readonly int COST_TO_CHANGEC_CHARACTER = 5;

	//ボックスを拡張するのに必要なジェムの数
	public static readonly int BOX_EXTEND_GEM_COUNT = 1;

	//拡張される、ボックスの容量。
	public static readonly int BOX_EXTEND_BOX_COUNT = 5;
}
