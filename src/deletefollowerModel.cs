/*
 * Carries a result string together with a MyModel payload.
 */
using System;

[Serializable]
public class DeletefollowerModel : BaseModel<DeletefollowerModel>
{
	public string result;

	public MyModel my;
}
