/*
 * Exercises the tester's jobs end to end on the real machine: the diagnostic report, exception
 * text, ping, trace route, the service test, the page preview and the about dialog. Most tests
 * subscribe to a static event (Logger, DiagnosticReporter, TraceRouteTracer or
 * ServiceClientBase.StatusChanged), collect what it raises while one call runs, and unsubscribe in
 * a finally block. Because those handlers and the registry key are shared by the whole process and
 * machine, the assembly attribute turns off parallel test runs. The service tests host
 * LicenceServer on a loopback port that FreePort reports as unused.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// Runs MainForm.RunReport once and returns every entry logged through Logger or reported
    /// through DiagnosticReporter, in arrival order; both handlers write into the same list, so log
    /// and report lines interleave.
    /// </summary>
    private static List<LogEntry> RunReport()
    {
        List<LogEntry> entries = new List<LogEntry>();
        Logger.LogHandler onLog = (sender, entry) => entries.Add(entry);
        DiagnosticReporter.ReportHandler onReport = (sender, entry) => entries.Add(entry);
        Logger.AddHandler(onLog);
        DiagnosticReporter.AddReportedHandler(onReport);
        // The handlers are removed even if the report throws, since both registries are static and
        // a leftover handler would keep filling a dead list in later tests.
        try
        {
            MainForm.RunReport();
        }
        finally
        {
            Logger.RemoveHandler(onLog);
            DiagnosticReporter.RemoveReportedHandler(onReport);
        }
        return entries;
    }

    [Fact]
    public void ReportHoldsMachineHostAndIPv4Support()
    {
        // Only the message text is compared; Source and Level are dropped here.
        List<string> lines = RunReport().ConvertAll(entry => entry.Message);

        Assert.Contains(Environment.MachineName, lines);
        Assert.Contains(HostResolver2.HostName, lines);
        // Ties HostResolver2.HostName to the DNS host name, which can differ from the NetBIOS
        // MachineName checked above.
        Assert.Equal(Dns.GetHostName(), HostResolver2.HostName);
        // The prefix and the bool's text are joined with no separator, e.g.
        // WIN_SET_IPV4_SUPPORTTrue.
        Assert.Contains("WIN_SET_IPV4_SUPPORT" + Socket.OSSupportsIPv4, lines);
        Assert.Contains(lines, line => line.StartsWith("GEOIP_RESOURCE_EXTENDED"));

        // A module's registry key adds its entry to the report.
        string moduleKey = "Software\\ALTATEC\\Modules\\ALTATEC_CLIENT";
        // The key goes under the 32-bit view of HKLM, which on 64-bit Windows is the WOW6432Node
        // branch.
        using (RegistryKey machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
        {
            machine.CreateSubKey(moduleKey + "\\Project").SetValue("", "1");
            try
            {
                // Only counts are compared: the second run must yield at least one entry more than
                // the first.
                Assert.True(RunReport().Count > lines.Count);
            }
            finally
            {
                // Deletes the whole module key, parent included, so the machine is left as it was
                // and reruns start clean.
                machine.DeleteSubKeyTree(moduleKey);
            }
        }
    }

    [Fact]
    public void ReportOffersTheInstallFolderFixAsARegisteredCheck()
    {
        // The offer is picked out as the first entry whose Source is a boxed int, the id under
        // which SessionStore must hold a RegistryValueWriter; Find gives null if none exists.
        LogEntry offer = RunReport().Find(entry => entry.Source is int);

        Assert.NotNull(offer);
        Assert.IsType<RegistryValueWriter>(SessionStore.Find((int)offer.Source));
    }

    [Fact]
    public void ThreadExceptionTextCarriesTheMessage()
    {
        string text = ExceptionFormatter.FormatThreadException(new ThreadExceptionEventArgs(new InvalidOperationException("window failed")));

        Assert.Contains("window failed", text);
    }

    [Fact]
    public void PingOfLoopbackIsAnswered()
    {
        // Ping returns only when done, so IsPinging must already be false; ErrorMessage is shown
        // if loopback goes unanswered.
        HostPinger pinger = new HostPinger();
        pinger.Ping("127.0.0.1");

        Assert.True(pinger.IsReachable, pinger.ErrorMessage);
        Assert.False(pinger.IsPinging);
    }

    [Fact]
    public void PingOfAnUnknownNameGivesTheResolverError()
    {
        HostPinger pinger = new HostPinger();
        // The .invalid top-level domain is reserved and never resolves, so the failure comes from
        // name resolution and Details must contain the same message.
        pinger.Ping("no-such-host.invalid");

        Assert.False(pinger.IsReachable);
        Assert.False(string.IsNullOrEmpty(pinger.ErrorMessage));
        Assert.Contains(pinger.ErrorMessage, pinger.Details);
    }

    [Fact]
    public void TraceToLoopbackEndsAtHopOne()
    {
        List<string> lines = new List<string>();
        // Progress lines arrive through a static handler, which is removed in the finally block
        // like the report handlers.
        TraceRouteTracer.ProgressHandler onProgress = (sender, entry) => lines.Add(entry.Message);
        TraceRouteTracer.AddProgressHandler(onProgress);
        TraceRouteTracer tracer = new TraceRouteTracer();
        bool finished;
        try
        {
            finished = tracer.TraceRoute("127.0.0.1");
        }
        finally
        {
            TraceRouteTracer.RemoveProgressHandler(onProgress);
        }

        Assert.True(finished, tracer.GetStatus());
        Assert.Single(tracer.GetHops());
        Assert.Contains(lines, line => line.StartsWith("1127.0.0.1"));
    }

    [Fact]
    public void TraceOfAnEmptyHostFails()
    {
        TraceRouteTracer tracer = new TraceRouteTracer();

        Assert.False(tracer.TraceRoute(""));
        Assert.Empty(tracer.GetHops());
    }

    /// <summary>
    /// Calls MainForm.TestService on the address, returns its ErrorCode2 through result, and
    /// returns the status entries published while it ran.
    /// </summary>
    private static List<LogEntry> TestService(string address, out ErrorCode2 result)
    {
        List<LogEntry> entries = new List<LogEntry>();
        ServiceClientBase.StatusChangedCallback onStatus = (sender, entry) => entries.Add(entry);
        ServiceClientBase.StatusChanged += onStatus;
        try
        {
            result = MainForm.TestService(address);
        }
        finally
        {
            ServiceClientBase.StatusChanged -= onStatus;
        }
        return entries;
    }

    [Fact]
    public void ServiceTestIsRefusedByTheLicenceServer()
    {
        string address = "http://127.0.0.1:" + FreePort() + "/Licensing/PingService";
        ServiceHost host = LicenceServer.Open(address);
        try
        {
            // A separate client connects first, showing the host accepts connections before the
            // refused test runs.
            LenientServiceClient client = new LenientServiceClient(Option.Http, new ClientOptions(), address);
            Assert.Equal(ErrorCode2.Success, client.Connect());

            ErrorCode2 result;
            List<LogEntry> entries = TestService(address, out result);

            Assert.NotEqual(ErrorCode2.Success, result);
            // The refusal text reaches the client only because LicenceServer includes exception
            // detail in its faults.
            Assert.Contains(entries, entry => entry.Level == Level.Error && entry.Message.Contains(LicenceServer.Refusal));
            // Closing the other client's channel leaves this one's in place.
            Assert.Equal(result, client.GetState());
        }
        finally
        {
            // Closing the host frees the port for later tests.
            host.Close();
        }
    }

    [Fact]
    public void ServiceTestWithNothingListeningReportsTheEndpointError()
    {
        ErrorCode2 result;
        // A port just released has nothing listening, so connecting fails and an error entry must
        // name EndpointNotFoundException in full.
        List<LogEntry> entries = TestService("http://127.0.0.1:" + FreePort() + "/Licensing/PingService", out result);

        Assert.NotEqual(ErrorCode2.Success, result);
        Assert.Contains(entries, entry => entry.Level == Level.Error && entry.Message.Contains(typeof(EndpointNotFoundException).FullName));
    }

    [Fact]
    public void OpenPageOfAUrlSucceeds()
    {
        bool opened = false;
        // TryShowPage runs on an STA thread as Windows Forms requires; IsBackground keeps a hung
        // thread from holding the test process open.
        Thread window = new Thread(() => opened = WebPagePreview.TryShowPage("http://127.0.0.1/")) { IsBackground = true };
        window.SetApartmentState(ApartmentState.STA);
        window.Start();

        // The 30-second join bounds the wait, since on failure TryShowPage would block on a modal
        // dialog.
        Assert.True(window.Join(TimeSpan.FromSeconds(30)), "TryShowPage is waiting on its failure dialog");
        Assert.True(opened);
    }

    [Fact]
    public void AboutDialogShowsAndClosesOnOk()
    {
        // Show rather than ShowDialog keeps the test thread running; clicking the CancelButton
        // must then close and dispose the dialog.
        AboutDialog dialog = new AboutDialog();
        dialog.Show();
        Assert.True(dialog.Visible);

        ((Button)dialog.CancelButton).PerformClick();

        Assert.True(dialog.IsDisposed);
    }

    /// <summary>
    /// Binding to port 0 lets the system choose an unused loopback port, which is read back and
    /// released for the caller.
    /// </summary>
    private static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
