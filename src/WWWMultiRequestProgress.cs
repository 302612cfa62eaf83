/// <summary>
/// Callback receiving a single float progress value for a group of requests.
/// </summary>
public delegate void WWWMultiRequestProgress(float progress);
