/*
 * Turns logging calls into LogRecords and passes each one through this logger's level check and
 * filter before handing it to every attached handler. After that it forwards the record to the
 * loggers that Logging.GetParentLoggers returns for this name. The convenience methods all pass a
 * null stack trace. LogException logs at Error level with the exception attached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;


public class Logger
{
  public string name {get; private set;}
  public int minLevel {get; set;}


  public Logger(string name)
  {
    this.name = name;
    this.minLevel = LogLevel.NotSet;
  }


  public bool IsEnabledForLevel(int level)
  {
    // The level must be strictly above Logging.disabledLevel, but being equal to minLevel is
    // enough. For example, with minLevel at Warning, a Warning record passes.
    return level > Logging.disabledLevel && level >= minLevel;
  }


  public void AddHandler(LogHandler handler)
  {
    _handlers.Add(handler);
  }


  public void RemoveHandler(LogHandler handler)
  {
    _handlers.Remove(handler);
  }


  public void AddFilter(LogFilter filter)
  {
    _filter += filter;
  }


  public void RemoveFilter(LogFilter filter)
  {
    _filter -= filter;
  }


  public void Log(int level, string message, params object[] args)
  {
    StackTrace st = null;
    Log(level, message, args, st, null);
  }


  public void LogDebug(string message, params object[] args)
  {
    StackTrace st = null;
    Log(LogLevel.Debug, message, args, st, null);
  }


  public void LogInfo(string message, params object[] args)
  {
    StackTrace st = null;
    Log(LogLevel.Info, message, args, st, null);
  }


  public void LogWarning(string message, params object[] args)
  {
    StackTrace st = null;
    Log(LogLevel.Warning, message, args, st, null);
  }


  public void LogError(string message, params object[] args)
  {
    StackTrace st = null;
    Log(LogLevel.Error, message, args, st, null);
  }


  public void LogCritical(string message, params object[] args)
  {
    StackTrace st = null;
    Log(LogLevel.Critical, message, args, st, null);
  }


  public void LogException(Exception exception, string message, params object[] args)
  {
    StackTrace st = null;
    Log(LogLevel.Error, message, args, st, exception);
  }


  public void Log(int level, string message, object[] args, StackTrace stackTrace, Exception exception)
  {
    Log(new LogRecord(name, level, message, args, stackTrace, exception), true);
  }


  void Log(LogRecord record, bool notifyParents)
  {
    if (!IsEnabledForLevel(record.level))
      return;

    // A rejected record reaches neither this logger's handlers nor any parent logger.
    if (_filter != null && !_filter(record))
      return;

    foreach (var handler in _handlers)
    {
      handler.Handle(record);
    }

    // Parents are called with notifyParents false, so each one applies its own level check, filter
    // and handlers but does not forward the record any further.
    if (notifyParents)
    {
      // The parent list is looked up by name on every call, so loggers registered later are
      // included.
      var parentLoggers = Logging.GetParentLoggers(name);
      foreach (var parentLogger in parentLoggers)
        parentLogger.Log(record, false);
    }
  }


  LogFilter _filter;
  List<LogHandler> _handlers = new List<LogHandler>();
}
