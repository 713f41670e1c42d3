/*
 * Tries to open a URL through a hidden WebBrowser, reporting failure in a message box and, when
 * VerboseLogging is set, as log entries. showDialogMsg turns the exception chain into text and
 * hands it, then an empty Trace entry, through writeLog to writeLogThread, which calls the static
 * listener if one is set. Logging swallows its own exceptions.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Media;
using System.Drawing;

public class WebPagePreview : Form
{
    public static bool VerboseLogging;

    private static ListenerHolder listener;

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Returns true only when Navigate returns without throwing; passing true to Navigate asks for
    /// a new window, so success means the request was issued, not that the page loaded.
    /// </summary>
    public static bool TryShowPage(string pwebApiServiceUrl)
    {
        bool busable = false;
        string mResult = "";
        {
            try
            {
                int swidth = 150, sheight = 150;
                // mResult holds a marker of the last step reached, so the failure message and log
                // show how far the setup got before throwing.
                mResult = "111111";
                System.Windows.Forms.WebBrowser wb = new System.Windows.Forms.WebBrowser();
                mResult = "111114q4";
                wb.Visible = false;
                mResult = "111114q5";
                wb.MinimumSize = new Size(swidth, sheight);
                mResult = "111114q6";
                wb.Navigate(pwebApiServiceUrl, true);
                busable = true;
            }
            catch (System.InvalidCastException Ice)
            {
                // InvalidCastException is caught before the general handler, which would otherwise
                // take it, and its message box leaves out the marker and exception text.
                showDialogMsg(pwebApiServiceUrl, mResult, Ice);
                System.Windows.Forms.MessageBox.Show("WCF address is wrong. Web : " + pwebApiServiceUrl, "daeeglicd");
                busable = false;
            }
            catch (Exception Ex)
            {
                showDialogMsg(pwebApiServiceUrl, mResult, Ex);
                System.Windows.Forms.MessageBox.Show("WCF address is wrong. Web : " + pwebApiServiceUrl + ' ' + "Adding serrefernce fail: "
                    + mResult + ' ' + Ex.Message, "daeeglicd");
                busable = false;
            }
        }
        return busable;
    }

    //形成日志文本.
    static void showDialogMsg(string url, string ss, Exception e)
    {
        try
        {
            // Nothing is built or sent unless VerboseLogging is true, while the message boxes in
            // TryShowPage appear either way.
            if (!VerboseLogging) return;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("　url :　" + url);
            sb.AppendLine("　location :　" + ss);
            sb.AppendLine("　　");
            sb.AppendLine("　　");

            Exception Ex = e;

            // Walks the inner exceptions outermost first; a type name is added only for an
            // exception with a non-empty message, but every message is appended.
            while (Ex != null)
            {
                if (!string.IsNullOrEmpty(Ex.Message))
                {
                    Type thisType = Ex.GetType();
                    if (thisType != null && thisType.FullName != null)
                    {
                        sb.AppendLine("　異常の種類　： " + thisType.FullName);
                    }
                }

                sb.AppendLine("　　");
                sb.Append(Ex.Message);

                Ex = Ex.InnerException;
            }

            writeEventLog(sb.ToString());

            WriteLogFile();
        }
        catch
        {
        }
    }

    static void writeEventLog(string s)
    {
        writeLog(new LogEntry(Level.Error, s));
    }

    static void writeLog(LogEntry entry)
    {
        writeLogThread(entry);
    }

    private static void writeLogThread(LogEntry entry)
    {
        try
        {
            // Reads the field once into a local so a change to listener between the null check and
            // the call cannot invoke null; the sender passed is always null.
            ListenerHolder handler = listener;
            if (handler != null && entry != null)
            {
                handler.Invoke(null, entry);
            }
        }
        catch { }
    }

    private static void WriteLogFile()
    {
        writeLog(new LogEntry(Level.Trace, ""));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    public delegate void ListenerHolder(object sender, LogEntry entry);
}
