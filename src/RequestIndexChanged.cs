/// <summary>
/// Callback taking the int index that has changed.
/// </summary>
public delegate void WWWRequestIndexChanged(int index);
