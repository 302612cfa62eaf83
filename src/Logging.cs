using System.Collections.Generic;


/// <summary>
/// Registry of the named loggers. Names are dotted paths: "root.battlemanager.turn-end" has the
/// parents "root.battlemanager" and "root".
/// </summary>
public static class Logging
{
  /// <summary>
  /// Records at or below this level are dropped by every logger.
  /// </summary>
  public static int disabledLevel = LogLevel.NotSet;


  public static Logger GetLogger(string name)
  {
    lock (_loggers)
    {
      Logger logger;
      if (!_loggers.TryGetValue(name, out logger))
      {
        logger = new Logger(name);
        _loggers.Add(name, logger);
      }
      return logger;
    }
  }


  /// <summary>
  /// The nearest parent comes first.
  /// </summary>
  public static IEnumerable<Logger> GetParentLoggers(string name)
  {
    for (int i = name.LastIndexOf('.'); i > 0; i = name.LastIndexOf('.', i - 1))
      yield return GetLogger(name.Substring(0, i));
  }


  public static string GetLevelName(int level)
  {
    string levelName;
    if (_levelNames.TryGetValue(level, out levelName))
      return levelName;
    return "Level " + level;
  }


  /// <summary>
  /// Logs to the root logger.
  /// </summary>
  public static void LogDebug(string message, params object[] args)
  {
    GetLogger("root").LogDebug(message, args);
  }


  static Dictionary<string, Logger> _loggers = new Dictionary<string, Logger>();
  static Dictionary<int, string> _levelNames = new Dictionary<int, string>
  {
    {LogLevel.NotSet, "NOTSET"},
    {LogLevel.Debug, "DEBUG"},
    {LogLevel.Info, "INFO"},
    {LogLevel.Warning, "WARNING"},
    {LogLevel.Error, "ERROR"},
    {LogLevel.Critical, "CRITICAL"},
  };
}
