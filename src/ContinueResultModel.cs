/*
 * Continue response: result string plus updated extended user data.
 */
using System;

[Serializable]
public class ContinueResultModel : BaseModel<ContinueResultModel>
{
	public string result;   // コンティニュー結果（"NG"以外は OK）
	public MyExtModel myExt;
}
