/// <summary>
/// Handle drops records below minLevel and any record the filter delegate rejects, and sends the
/// rest to the subclass's Emit; Format applies the formatter, which by default returns the raw
/// message.
/// </summary>
public abstract class LogHandler
{
  public LogFormatter formatter {get; set;}
  public int minLevel {get; set;}


  public LogHandler()
  {
    this.formatter = (record) => record.message;
    this.minLevel = LogLevel.NotSet;
  }


  public void AddFilter(LogFilter filter)
  {
    _filter += filter;
  }


  public void RemoveFilter(LogFilter filter)
  {
    _filter -= filter;
  }


  public void Handle(LogRecord record)
  {
    if (record.level < minLevel)
      return;

    if (_filter != null && !_filter(record))
      return;

    Emit(record);
  }


  protected string Format(LogRecord record)
  {
    return formatter(record);
  }


  protected abstract void Emit(LogRecord record);


  LogFilter _filter;
}
