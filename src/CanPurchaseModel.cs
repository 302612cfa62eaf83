using System;

/// <summary>
///決済をしていいか問い合わせプロトコルモデルクラスです
/// </summary>
[Serializable]
public class CanPurchaseModel : BaseModel <CanPurchaseModel>
{
}
