using System;

/// <summary>
/// 一覧と一緒に届くバナー。画像のパス、タップ先、表示期限
/// </summary>
[Serializable]
public class BannerModel
{
	public string path;
	/// <summary>
	/// A HomeBannerLinkType value.
	/// </summary>
	public int linkType;
	/// <summary>
	/// Unix time after which the banner is not shown.
	/// </summary>
	public int expire;
}
