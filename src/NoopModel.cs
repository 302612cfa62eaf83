/// <summary>
/// 特に何も処理していないレスポンス用モデル
/// </summary>
public class NoopModel : BaseModel<NoopModel>
{
}
