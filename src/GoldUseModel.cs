/*
 * Response after spending gold: user data and extended user data.
 */
using System;

[Serializable]
public class GoldUseModel : BaseModel<GoldUseModel>
{
	public MyModel my;
	public MyExtModel myext;
}
