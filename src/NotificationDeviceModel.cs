/// <summary>
/// 特に何も処理していないレスポンス用モデル<br>
/// リクエスト用モデルでもあります。
/// </summary>
public class NotificationDeviceModel : BaseModel<NotificationDeviceModel>
{
}
