// 箱の拡張リクエスト Model
public class ExtendBoxModel : BaseModel<ExtendBoxModel>
{
	// my変動
	public MyModel my;		// 現在のユーザ数量
	public MyExtModel myext;
}
