/*
 * Invite code response: the code and a result string.
 */
using System;

[Serializable]
public class InviteCodeModel : BaseModel<InviteCodeModel>
{
    public string code;

	public string result;	// 招待コードの使いすぎ
}
