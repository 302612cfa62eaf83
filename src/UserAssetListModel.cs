using System.Collections.Generic;

/// <summary>
/// User asset list model。
/// バンドルの一覧を取得する。
/// 取得したバンドルのリストから、PMでダウンロードリストを作成する
/// </summary>
public class UserAssetListModel : BaseModel<UserAssetListModel>
{
	/// <summary>
	///サーバーから取得したダウンロードするアセットバンドルのリスト
	/// </summary>
	public List<AssetBundleModel> downloadAssetList;
	/// <summary>
	/// Parameterless constructor kept so the deserializer can create the model.
	/// </summary>
	public UserAssetListModel ()
	{
	}

}
