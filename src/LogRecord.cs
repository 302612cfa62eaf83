/*
 * Holds one log event: logger name, level, message template, arguments, optional stack trace and
 * exception, with the local time taken when the record is built.
 */
using System;
using System.Diagnostics;


public class LogRecord
{
  public string loggerName   {get; private set;}
  public int level           {get; private set;}
  public string levelName    {get {return Logging.GetLevelName(level);}}
  public string message      {get {return _message;}}
  public object[] args       {get {return _args;}}
  public StackTrace stackTrace{get; private set;}
  public Exception exception {get; private set;}
  public DateTime time       {get {return _time;}}


  public LogRecord(string loggerName, int level, string message, object[] args, StackTrace stackTrace, Exception exception)
  {
    this.loggerName = loggerName;
    this.level = level;
    this._message = message;
    this._args = args;
    this.stackTrace = stackTrace;
    this.exception = exception;
    this._time = DateTime.Now;
  }


  public string formattedMessage
  {
    get
    {
      // With no arguments the message is returned as is, so a message such as "{0}" stays literal
      // instead of being passed to string.Format.
      if (_args != null && _args.Length > 0)
        return string.Format(_message, _args);
      else
        return _message;
    }
  }


  string _message;
  object[] _args;
  DateTime _time;
}
