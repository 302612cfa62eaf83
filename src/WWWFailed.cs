/// <summary>
/// Callback receiving a failure message as a string.
/// </summary>
public delegate void WWWFailed(string errorMessage);
