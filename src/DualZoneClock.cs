using System;
using System.Globalization;

/// <summary>
///     A time seen in the local time zone and in UTC.
/// </summary>
public class DualZoneClock
{
    private readonly DateTime time;

    public DualZoneClock(DateTime time)
    {
        this.time = time;
    }

    /// <summary>
    ///     True when the time falls in the local zone's daylight saving period.
    /// </summary>
    public bool IsInRange()
    {
        return TimeZone.CurrentTimeZone.IsDaylightSavingTime(this.time);
    }

    /// <summary>
    ///     The time in both zones.
    /// </summary>
    public string GetReport()
    {
        TimeZone zone = TimeZone.CurrentTimeZone;
        string name = this.IsInRange() ? zone.DaylightName : zone.StandardName;
        return this.time.ToString("G", DateTimeFormatInfo.InvariantInfo) + " " + name + " / "
            + this.time.ToUniversalTime().ToString("G", DateTimeFormatInfo.InvariantInfo) + " UTC";
    }
}
