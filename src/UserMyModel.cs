using System;

/// <summary>
/// User my model.
/// </summary>
[Serializable]
public class UserMyModel : BaseModel<UserMyModel>
{
	public MyModel my;

	/// <summary>
	/// ローカルキャッシュに登録するとき用のコンストラクタ
	/// </summary>
	/// <param name="my">My.</param>
	public UserMyModel ( MyModel my )
	{
		// Wraps an existing MyModel so it can be stored in the local cache.
		this.my = my;
	}
	public UserMyModel(){}
}
