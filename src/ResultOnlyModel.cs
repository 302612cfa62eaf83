/// <summary>
/// result だけのレスポンス用
/// </summary>
public class ResultOnlyModel : BaseModel<ResultOnlyModel>
{
	public string result;	// 処理結果
}
