/*
 * Fetches the time from a daytime-protocol server over TCP and keeps the server's reading next to
 * a sample of the local clock. Refresh runs QueryServer, which retries the connection, parses the
 * reply and fills the server time and display texts, then samples the local clock. After a failed
 * query the texts keep the values from the last successful one, and the error text holds the
 * latest failure.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

public class DaytimeClock
{
    public static readonly string Label = "(NTP) time.nist.gov";
    private static readonly string DaytimeServer = "time.nist.gov";
    private static readonly string DateTimeFormat = "dd-MMM-yy HH:mm:ss";
    private static readonly string ShortDateTimeFormat = "yy-MM-dd HH:mm:ss";
    public static readonly string Marker = "(HTTP) http://www2.terrain.com/";
    private DateTime datetime;
    private DateTime datetimeUtc;
    private DateTime serverDatetimeUtc;
    private string timeText;
    private string utcText;
    private string errorText;
    private bool success;

    public DateTime GetLocalTime()
    {
        return datetime;
    }

    private void SetLocalTime(DateTime value)
    {
        datetime = value;
    }

    private void SetLocalTimeUtc(DateTime value)
    {
        datetimeUtc = value;
    }

    public DateTime GetServerTime()
    {
        return serverDatetimeUtc;
    }

    private void SetServerTime(DateTime value)
    {
        serverDatetimeUtc = value;
    }

    public string GetTimeText()
    {
        return timeText;
    }

    private void SetTimeText(string value)
    {
        timeText = value;
    }

    public string GetUtcText()
    {
        return utcText;
    }

    private void SetUtcText(string value)
    {
        utcText = value;
    }

    public string GetErrorText()
    {
        return errorText;
    }

    private void SetErrorText(string value)
    {
        errorText = value;
    }

    private void SetSuccess(bool value)
    {
        success = value;
    }

    public DaytimeClock()
    {
        SetTimeText("");
        SetUtcText("");
        SetErrorText("");
        SetSuccess(false);
    }

    public void Refresh()
    {
        // The local clock is read only after the query returns, so the sample comes after all
        // network and retry delay.
        SetSuccess(QueryServer());
        refreshLocalDateTimeUtc();
    }

    private void refreshLocalDateTimeUtc()
    {
        SetLocalTime(DateTime.Now);
        SetLocalTimeUtc(GetLocalTime().ToUniversalTime());
    }

    private bool QueryServer()
    {
        // v counts connection attempts. The loop makes at most five, waits 250 ms before each
        // retry and stops as soon as a reply that is not blank arrives.
        int v = 0;
        string text = null;
        string lastError = "";
        if (!NetworkInterface.GetIsNetworkAvailable())
        {
            SetErrorText("Network unavailable");
            return false;
        }

        while (v < 5 && text == null)
        {
            if (v > 0)
            {
                Thread.Sleep(250);
            }

            TcpClient tcp = null;
            StreamReader sr = null;
            try
            {
                // Port 13 is the daytime port. The server sends one reply and closes the
                // connection, so ReadToEnd returns at close, or the one-second receive timeout
                // throws.
                tcp = new TcpClient(DaytimeServer, 13)
                {
                    SendTimeout = 1000, ReceiveTimeout = 1000, NoDelay = true
                };
                sr = new StreamReader(tcp.GetStream());
                string s = sr.ReadToEnd();
                // A blank reply leaves text null, so the loop tries again.
                if (!string.IsNullOrWhiteSpace(s)) text = s;
            }
            catch (Exception e)
            {
                SetErrorText(e.Message);
                // Two failures in a row with the same message, compared case-insensitively, end
                // the query at once instead of using the remaining attempts.
                if (!string.IsNullOrEmpty(lastError) && string.Compare(lastError, e.Message, true) == 0) return false;
                lastError = e.Message;
            }
            finally
            {
                sr?.Dispose();
                tcp?.Close();
            }
            v++;
        }

        if (string.IsNullOrWhiteSpace(text))
        {
            SetErrorText("No response from time server");
            return false;
        }

        try
        {
            // The 17 characters from index 7 must match yy-MM-dd HH:mm:ss, which is also 17 long.
            // A shorter reply makes Substring throw, and the catch below handles it.
            // AssumeUniversal reads the value as UTC and returns it converted to local time.
            DateTime parsed = DateTime.ParseExact(text.Substring(7, 17), ShortDateTimeFormat,
                CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
            SetServerTime(parsed.ToUniversalTime());
            // TimeText shows that local-time value with the app version appended, while UtcText
            // shows the same instant in UTC.
            SetTimeText(parsed.ToString(DateTimeFormat,
                DateTimeFormatInfo.InvariantInfo) + $" (ver. {Application.ProductVersion})");
            var parsed1 = GetServerTime();
            SetUtcText(parsed1.ToString(DateTimeFormat, DateTimeFormatInfo.InvariantInfo));
            return true;
        }
        catch (Exception ex)
        {
            SetErrorText(ex.Message);
            return false;
        }
    }
}
