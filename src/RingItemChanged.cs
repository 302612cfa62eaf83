/// <summary>
/// Callback invoked with the int index of a ring item.
/// </summary>
public delegate void RingItemChanged(int index);
