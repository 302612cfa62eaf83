/*
 * Shortening response: gold count used and a result string.
 */
using System;

[Serializable]
public class OutingTimeShorteningModel : BaseModel<OutingTimeShorteningModel>
{
	public int		useGoldCount;	// 使うクリスタルの数
    public string result; // 処理結果
}
