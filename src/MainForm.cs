/*
 * Builds the main window and gathers every log line of the program into one list view. The
 * constructor subscribes AddEntry to the logger, reporter, clock, trace-route and service-client
 * events. Toolbar buttons run the slow checks on background threads through Start, so these events
 * fire off the UI thread and AddEntry re-posts itself there. A line whose source is an int
 * SessionStore id is drawn as a fix link, and activating it runs that ValidityCheck.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

/// <summary>
///     The main window: starts every check and shows the lines that the parts publish.
/// </summary>
public class MainForm : Form
{
    /// <summary>
    /// Put before every line of an entry whose Source is an int, marking it as one the user can
    /// activate.
    /// </summary>
    private static readonly string FixPrefix = "[Fix: double-click to apply] ";

    private ListView lines;
    private TextBox hostBox;
    private TextBox urlBox;
    private Font headingFont;
    private Font fixFont;

    public MainForm()
    {
        InitializeComponent();

        Logger.AddHandler(AddEntry);
        DiagnosticReporter.AddReportedHandler(AddEntry);
        ClockReport.Changed += AddEntry;
        TraceRouteTracer.AddProgressHandler(AddEntry);
        ServiceClientBase.StatusChanged += AddEntry;
    }

    /// <summary>
    ///     The connectivity report; its lines arrive through the parts' log events.
    /// </summary>
    internal static void RunReport()
    {
        DiagnosticReporter reporter = new DiagnosticReporter();
        reporter.WriteReport();
        reporter.LogSystemInfo();
        reporter.LogProxySettings();
        reporter.UploadReport();
    }

    /// <summary>
    ///     Connects to the licensing service, pings it and closes the channel.
    /// </summary>
    internal static ErrorCode2 TestService(string address)
    {
        // A missing ServiceMode gives Http; a value that is not an Option name makes Enum.Parse
        // throw on the worker thread.
        Option mode = (Option)Enum.Parse(typeof(Option), ClientOptions.Read("ServiceMode", "Http"));
        LenientServiceClient client = new LenientServiceClient(mode, new ClientOptions(), address);
        client.Connect();
        ErrorCode2 result = client.GetState();
        client.CloseChannel();
        return result;
    }

    /// <summary>
    /// The Ping and Trace route handlers copy hostBox.Text on the UI thread before starting the
    /// worker, because the control must not be read from another thread; Open page and About run on
    /// the UI thread itself.
    /// </summary>
    private void InitializeComponent()
    {
        this.headingFont = new Font(this.Font, FontStyle.Bold);
        this.fixFont = new Font(this.Font, FontStyle.Underline);
        this.hostBox = new TextBox { Width = 160, Text = "127.0.0.1" };
        this.urlBox = new TextBox { Width = 200, Text = "http://127.0.0.1/" };

        FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        bar.Controls.Add(NewButton("Report", delegate { Start(RunReport); }));
        bar.Controls.Add(new Label { Text = "Host:", AutoSize = true, Anchor = AnchorStyles.Left });
        bar.Controls.Add(this.hostBox);
        bar.Controls.Add(NewButton("Ping", delegate { string host = this.hostBox.Text; Start(delegate { PingHost(host); }); }));
        bar.Controls.Add(NewButton("Trace route", delegate { string host = this.hostBox.Text; Start(delegate { TraceHost(host); }); }));
        bar.Controls.Add(NewButton("Test service", delegate { Start(delegate { Show(Level.Info, "Service test: " + TestService(ClientOptions.Read("ServiceAddress", null))); }); }));
        bar.Controls.Add(new Label { Text = "URL:", AutoSize = true, Anchor = AnchorStyles.Left });
        bar.Controls.Add(this.urlBox);
        bar.Controls.Add(NewButton("Open page", delegate { Show(Level.Info, "Open page " + this.urlBox.Text + ": " + WebPagePreview.TryShowPage(this.urlBox.Text)); }));
        bar.Controls.Add(NewButton("About", delegate { new AboutDialog().ShowDialog(this); }));

        this.lines = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.None };
        this.lines.Columns.Add("", 1200);
        this.lines.ItemActivate += OnLineActivated;

        this.Controls.Add(this.lines);
        this.Controls.Add(bar);
        this.ClientSize = new Size(1000, 640);
        this.Text = "ConnectionTester";
    }

    private static Button NewButton(string text, EventHandler click)
    {
        Button button = new Button { Text = text, AutoSize = true };
        button.Click += click;
        return button;
    }

    private static void Start(ThreadStart job)
    {
        // A background thread does not keep the process alive once the window has closed.
        new Thread(job) { IsBackground = true }.Start();
    }

    private void PingHost(string host)
    {
        HostPinger pinger = new HostPinger();
        pinger.Ping(host);
        if (pinger.IsReachable)
        {
            Show(Level.Info, "Ping " + host + ": reachable");
            return;
        }
        Show(Level.Error, "Ping " + host + ": not reachable. " + pinger.ErrorMessage);
        if (pinger.Details != null)
            Show(Level.Detail, pinger.Details);
    }

    private void TraceHost(string host)
    {
        TraceRouteTracer tracer = new TraceRouteTracer();
        if (tracer.TraceRoute(host))
            Show(Level.Info, "Trace route to " + host + ": finished");
        else
            Show(Level.Error, "Trace route to " + host + ": not finished. " + tracer.GetStatus());
    }

    private void Show(Level level, string message)
    {
        // No source is given, so a line shown this way is never drawn as a fix.
        AddEntry(this, new LogEntry(level, message));
    }

    private void AddEntry(object sender, LogEntry entry)
    {
        if (this.InvokeRequired)
        {
            // Queues the same call on the UI thread and returns at once, without waiting for the
            // item to be added.
            this.BeginInvoke(new Action<object, LogEntry>(AddEntry), sender, entry);
            return;
        }
        // Only an int Source marks a fix; its blue underline replaces the level colour, but a
        // heading flag still swaps the font to bold afterwards.
        bool fix = entry.Source is int;
        // Each line of a multi-line message becomes its own item with the same tag and styling:
        // "a\r\nb" gives two items, and a null message gives one empty item.
        foreach (string text in (entry.Message ?? "").Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None))
        {
            ListViewItem item = this.lines.Items.Add(fix ? FixPrefix + text : text);
            item.Tag = entry.Source;
            if (fix)
            {
                item.ForeColor = Color.Blue;
                item.Font = this.fixFont;
            }
            else if (entry.Level == Level.Error)
                item.ForeColor = Color.Red;
            else if (entry.Level == Level.Warning)
                item.ForeColor = Color.DarkOrange;
            else if (entry.Level == Level.Detail || entry.Level == Level.Trace)
                item.ForeColor = Color.Gray;
            if (entry.IsHeading)
                item.Font = this.headingFont;
        }
        // Split always returns at least one string, so at least one item exists here and the index
        // is never -1.
        this.lines.EnsureVisible(this.lines.Items.Count - 1);
    }

    private void OnLineActivated(object sender, EventArgs e)
    {
        foreach (ListViewItem item in this.lines.SelectedItems)
        {
            // A Tag that is not an int, or an id that SessionStore does not know, is skipped; the
            // result of IsValid is not used.
            ValidityCheck check = item.Tag is int ? SessionStore.Find((int)item.Tag) : null;
            if (check != null)
                check.IsValid();
        }
    }
}
