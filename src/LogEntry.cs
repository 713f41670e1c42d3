/// <summary>
///     Kind of a log line.
/// </summary>
public enum Level
{
    Info,
    Error,
    Warning,
    Detail,
    Trace
}

/// <summary>
///     Marker of a stage in a report.
/// </summary>
public enum Stage
{
    e
}

/// <summary>
///     A line published by the parts of the program to the main window.
/// </summary>
public class LogEntry
{
    /// <summary>
    ///     Constructor.
    /// </summary>
    public LogEntry(Level level, string message) : this(null, level, message)
    {
    }

    /// <summary>
    ///     Constructor; a true flag marks a section heading.
    /// </summary>
    public LogEntry(Level level, string message, bool heading) : this(null, level, message)
    {
        this.IsHeading = heading;
    }

    /// <summary>
    ///     Constructor; the source is an id from SessionStore.Register, or null.
    /// </summary>
    public LogEntry(object source, Level level, string message)
    {
        this.Source = source;
        this.Level = level;
        this.Message = message;
    }

    /// <summary>
    ///     Constructor of a stage marker.
    /// </summary>
    public LogEntry(Stage stage) : this(null, Level.Info, "")
    {
    }

    /// <summary>
    ///     SessionStore id of the check that this line offers, or null.
    /// </summary>
    public object Source { get; private set; }

    /// <summary>
    ///     Kind of the line.
    /// </summary>
    public Level Level { get; private set; }

    /// <summary>
    ///     Text of the line.
    /// </summary>
    public string Message { get; private set; }

    /// <summary>
    ///     True for a section heading.
    /// </summary>
    public bool IsHeading { get; private set; }
}
