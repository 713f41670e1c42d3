/*
 * Sends ICMP echo requests to one host and keeps the outcome in read-only properties: whether the
 * host answered, an error message, and formatted details. Ping clears every result first, raises a
 * short timeout, times the echo with a stopwatch, and turns each caught exception into a message
 * and detail text. The finally block clears IsPinging on every path, so one instance reports only
 * its latest call.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using ComponentPro.Net;

public class HostPinger {
    // Variables
    private string vIP;
    private bool pinging;
    private bool successful;
    private double time;
    private string vstatus;
    private string vdetails;
    [NonSerialized] internal string debugNote;

    // Properties
    public string Host {
        get { return vIP; }
        private set { vIP = value; }
    }

    public bool IsPinging {
        get { return pinging; }
        private set { pinging = value; }
    }

    public bool IsReachable {
        get { return successful; }
        private set { successful = value; }
    }

    /// <summary>
    /// Write-only: Ping stores -10.0 here before each attempt and overwrites it with the averaged
    /// time only on success.
    /// </summary>
    private double Time {
        set { time = value; }
    }

    public string ErrorMessage {
        get { return vstatus; }
        private set { vstatus = value; }
    }

    public string Details {
        get { return vdetails; }
        private set { vdetails = value; }
    }

    // Constructors
    public HostPinger() {
        Host = "";
        IsPinging = false;
        IsReachable = false;
        ErrorMessage = null;
        Details = null;
    }

    // Methods
    public void Ping(string host) {
        Ping(host, 3000);
    }

    public void Ping(string host, int timeout) {
        Stopwatch stopwatch = null;
        EchoReplyMessage echoReplyMessage = null;
        // Results from the previous call are cleared before anything can throw, so an early return
        // or exception leaves no stale values; ErrorMessage becomes an empty string, not null.
        Host = host;
        IsReachable = false;
        Time = -10.0;
        ErrorMessage = "";
        Details = null;
        // Shorter timeouts are raised to the floor, e.g. 1000 becomes 3000; longer ones pass
        // through unchanged.
        if (timeout < 3000) {
            timeout = 3000;
        }
        stopwatch = null;
        try {
            if (string.IsNullOrEmpty(host)) {
                // A null or empty host returns with no error message, and the finally block still
                // resets IsPinging.
                return;
            }
            IsPinging = true;
            IcmpClient client = new IcmpClient(host);
            client.Timeout = timeout;
            stopwatch = new Stopwatch();
            stopwatch.Start();
            echoReplyMessage = client.Echo(5);
            if (echoReplyMessage == null) {
                // A null reply leaves IsReachable false with the stopwatch still running, which
                // the finally block then stops.
                return;
            }
            IsReachable = true;
            stopwatch.Stop();
            // Elapsed time is divided by the same 5 passed to Echo, e.g. 1000 ms gives 200.
            Time = stopwatch.ElapsedMilliseconds / 5.0;
            stopwatch = null;
        } catch (IcmpException ex) {
            ErrorMessage = ex.Message;
            Details = ExceptionFormatter.FormatIcmpError(ex, null);
        } catch (ProxySocketException ex2) {
            ErrorMessage = ex2.Message;
            Details = ExceptionFormatter.FormatProxyError(ex2, null);
        } catch (WebException ex3) {
            ErrorMessage = ex3.Message;
            Details = ExceptionFormatter.DescribeWebException(ex3, null);
        } catch (SocketException ex4) {
            ErrorMessage = ex4.Message;
            Details = ExceptionFormatter.FormatException((Exception)ex4, null);
        } catch (Exception ex5) {
            ErrorMessage = ex5.Message;
            Details = ExceptionFormatter.FormatException(ex5, null);
        } finally {
            if (stopwatch != null && stopwatch.IsRunning) {
                stopwatch.Stop();
            }
            IsPinging = false;
        }
    }
}
