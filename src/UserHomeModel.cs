using System;
using System.Collections.Generic;

/// <summary>
/// User home model.
/// </summary>
[Serializable]
public class UserHomeModel : BaseModel<UserHomeModel>
{
	public int count;
	public int tutorialFlag;
	public MyModel my;
	/// <summary>
	/// ローカルストレージに書き出す item, frd, gachaの処理をここに移動
	/// </summary>
	public MyExtModel myExt;
	/// <summary>
	/// 表示するキャラ。
	/// </summary>
	public List<CharaModel> charas;
	/// <summary>
	/// HOMEバナーのパス。
	/// </summary>
	public string bannerPath;
	/// <summary>
	/// サーバー側から送られてくるリンクタイプ。
	/// </summary>
	public int linkType;
	/// <summary>
	/// 協力クエストがプレイ可能かどうか
	/// </summary>
	public bool canMultiPlay;
	/// <summary>
	/// バナーの期限
	/// </summary>
	public int bannerExpire;

	/// <summary>
	/// サーバーから送られてきたリンクタイプを変換。
	/// </summary>
	/// <value>The type of the banner link.</value>
	public HomeBannerLinkType bannerLinkType {
		// Plain cast with no range check; a linkType the enum does not define still yields a
		// HomeBannerLinkType value.
		get{ return (HomeBannerLinkType)linkType; }
	}
}
