/// <summary>
/// Callback receiving a single float progress value.
/// </summary>
public delegate void WWWProgressChanged(float progress);
