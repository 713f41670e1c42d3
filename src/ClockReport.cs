using System;
using System.Globalization;

/// <summary>
///     Retrieves time zone information.
/// </summary>
public class ClockReport
{
    DateTime time;
    DateTime timeUTC;

    string localTime;
    string localTimeCurrent;
    string localTimeInvariant;
    string utcTimeCurrent;
    string utcTimeInvariant;
    DaytimeClock section;
    TimeZone zone;

    /// <summary>
    ///     Includes the daytime clock in the collected information when set.
    /// </summary>
    public bool Enabled = true;

    /// <summary>
    ///     Handles a log entry.
    /// </summary>
    public delegate void ChangeHandler(object sender, LogEntry entry);

    /// <summary>
    ///     Notifies event handlers of a new log entry.
    /// </summary>
    public static event ChangeHandler Changed;

    /// <summary>
    ///     Constructor.
    /// </summary>
    public ClockReport()
    {
        this.LocalTime = "";
        this.LocalTimeCurrent = "";
        this.LocalTimeInvariant = "";
        this.UtcTimeCurrent = "";
        this.UtcTimeInvariant = "";
        this.Section = null;
        this.Zone = null;
    }

    /// <summary>
    ///     Local time information.
    /// </summary>
    public string LocalTime { get { return this.localTime; } private set { this.localTime = value; } }

    /// <summary>
    ///     Local time current culture information.
    /// </summary>
    public string LocalTimeCurrent {
        get { return this.localTimeCurrent; } private set { this.localTimeCurrent = value; }
    }

    /// <summary>
    ///     Local time invariant culture information.
    /// </summary>
    public string LocalTimeInvariant {
        get { return this.localTimeInvariant; } private set { this.localTimeInvariant = value; }
    }

    /// <summary>
    ///     Local UTC time information.
    /// </summary>
    public string UtcTimeCurrent { get { return this.utcTimeCurrent; } private set { this.utcTimeCurrent = value; } }

    /// <summary>
    ///     Local UTC time invariant culture information.
    /// </summary>
    public string UtcTimeInvariant {
        get { return this.utcTimeInvariant; } private set { this.utcTimeInvariant = value; }
    }

    /// <summary>
    ///     Daytime clock information.
    /// </summary>
    public DaytimeClock Section { get { return this.section; } private set { this.section = value; } }

    /// <summary>
    ///     Time zone information.
    /// </summary>
    public TimeZone Zone { get { return this.zone; } private set { this.zone = value; } }

    /// <summary>
    ///     Set the local time zone information.
    /// </summary>
    public void Capture()
    {
        this.Section = new DaytimeClock();
        try
        {
            this.time = DateTime.Now;
            this.timeUTC = this.time.ToUniversalTime();

            this.LocalTime = this.time.ToString();
            this.LocalTimeCurrent = this.time.ToString("G", DateTimeFormatInfo.CurrentInfo);
            this.LocalTimeInvariant = this.time.ToString("G", DateTimeFormatInfo.InvariantInfo);

            this.UtcTimeCurrent = this.timeUTC.ToString("G", DateTimeFormatInfo.CurrentInfo);
            this.UtcTimeInvariant = this.timeUTC.ToString("G", DateTimeFormatInfo.InvariantInfo);

            this.Zone = System.TimeZone.CurrentTimeZone;

            if (this.Enabled)
                this.Section.Refresh();
        }
        catch
        { return; }
    }

    /// <summary>
    ///     Write the time zone information to the log.
    /// </summary>
    /// <param name="zoneInfo">Prefix for every written line.</param>
    public void WriteReport(string zoneInfo)
    {
        #region Set default value

        if (zoneInfo == null)
            zoneInfo = "";
        #endregion 

        try
        {
            #region Set time zone information

            this.LogInfo(zoneInfo + "");
            this.LogInfo(zoneInfo + "Local Time:  " + this.LocalTime + "");
            this.LogInfo(zoneInfo + "Local Time CurrentCulture:  " + this.LocalTimeCurrent);
            this.LogInfo(zoneInfo + "Local Time UTC:  " + this.UtcTimeCurrent);
            this.LogInfo(zoneInfo + "");
            this.LogInfo(zoneInfo + "Local Time InvariantCulture:  " + this.LocalTimeInvariant);
            this.LogInfo(zoneInfo + "Local Time UTC InvariantCulture:  " + this.UtcTimeInvariant);

            if (this.Enabled)
            {
                this.LogInfo(zoneInfo + "");
                if (!string.IsNullOrEmpty(this.Section.GetErrorText()))
                {
                    int id = SessionStore.Register(new ConfirmCheck(DaytimeClock.Marker, DaytimeClock.Label));
                    this.LogObject(id, zoneInfo + "" + this.Section.GetErrorText());
                }
                else
                {
                    this.LogDetail(zoneInfo + "" + this.Section.GetTimeText());
                    this.LogInfo(zoneInfo + "" + this.Section.GetUtcText());
                }
            }

            this.LogHeader();
            this.LogInfo(zoneInfo + "");
            this.LogInfo(zoneInfo + "Time Zone CurrentName:  " + this.Zone.StandardName);
            this.LogInfo(zoneInfo + "Time Zone DaylightName:  " + this.Zone.DaylightName);

            TimeSpan timeData;
            string timeZoneOffset;

            timeData = this.Zone.GetUtcOffset(DateTime.Now);
            timeZoneOffset = timeData.ToString();
            if (!timeZoneOffset.StartsWith("") && !timeZoneOffset.StartsWith(""))
                timeZoneOffset = "" + timeZoneOffset;
            this.LogInfo(zoneInfo + "Time Zone Offset:  " + timeZoneOffset);
            #endregion
        }
        catch
        { return; }
    }

    /// <summary>
    ///     Raises the Changed event.
    /// </summary>
    /// <param name="entry">The log entry.</param>
    protected void OnLogged(LogEntry entry)
    {
        try
        {
            ChangeHandler handler = Changed;
            if (handler != null && entry != null)
            {
                handler(this, entry);
            }
        }
        catch
        { }
    }

    /// <summary>
    ///     Send a log entry to the output.
    /// </summary>
    protected void Emit(LogEntry entry)
    {
        this.OnLogged(entry);
    }

    /// <summary>
    ///     Append a header line to the output.
    /// </summary>
    protected void LogHeader()
    {
        this.Emit(new LogEntry(Level.Info, ""));
    }

    /// <summary>
    ///     Append an information line to the output.
    /// </summary>
    protected void LogInfo(string message)
    {
        this.Emit(new LogEntry(Level.Info, message));
    }

    /// <summary>
    ///     Append a line with an attached object to the output.
    /// </summary>
    protected void LogObject(object value, string message)
    {
        this.Emit(new LogEntry(value, Level.Error, message));
    }

    /// <summary>
    ///     Append a detail line to the output.
    /// </summary>
    protected void LogDetail(string message)
    {
        this.Emit(new LogEntry(Level.Detail, message));
    }
}
