/*
 * Follow response carrying a result string and updated user data.
 */
using System;

[Serializable]
public class FollowModel : BaseModel<FollowModel>
{
	public string result;
	public MyModel my;
}
