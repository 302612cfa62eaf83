using UnityEngine;

/// <summary>
/// Resources から読むデータクラスの基底
/// </summary>
public abstract class DataClassBase : ScriptableObject
{
}
