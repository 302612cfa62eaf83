/// <summary>
/// レスポンスモデル汎用クラス
/// </summary>
public class ResponseModel : BaseModel<ResponseModel>
{
	public MyExtModel myExt;
}
