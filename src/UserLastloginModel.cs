using System;

/// <summary>
/// User lastlogin model.
/// </summary>
[Serializable]
public class UserLastloginModel : BaseModel<UserLastloginModel>
{

}
