/*
 * Starts a Windows Forms application and handles failures at three levels. UI-thread exceptions go
 * to OnThreadException, exceptions on other threads reach OnUnhandledException through the
 * AppDomain event, and anything that escapes Application.Run is caught in Main and shown in a
 * message box. Main and OnThreadException both stay silent for ValidationException. All texts come
 * from PingClient.UnscrambleLiteral, each method with its own key.
 */
using System;
using System.Windows.Forms;

static class Program
{
    [STAThread]
    static void Main()
    {
        // Main uses this key with PingClient.label for its caption and every message piece; the
        // handlers use 18 and 15.
        int literalKey = 11;
        string caption = PingClient.UnscrambleLiteral(PingClient.label, literalKey);
        try
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(OnThreadException);
            // CatchException sends UI-thread exceptions to ThreadException. The mode must be set
            // before the first form is created, which is why it comes before Application.Run.
            Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.CatchException);
            // ThreadException does not cover other threads, so this AppDomain event reports those
            // exceptions; it cannot stop the process from ending.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);

            // Blocks until the main form closes; exceptions that escape the message loop fall to
            // the catches below.
            Application.Run(new MainForm());
        }
        catch (System.OperationCanceledException)
        {
        }
        catch (System.FieldAccessException)
        {
            // Field-access and invalid-operation failures show the same warning, formatted with
            // AppConstants.FallbackMarker.
            MessageBox.Show(string.Format(PingClient.UnscrambleLiteral(PingClient.label, literalKey), AppConstants.FallbackMarker, PingClient.UnscrambleLiteral(PingClient.label, literalKey)), caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        catch (System.InvalidOperationException)
        {
            MessageBox.Show(string.Format(PingClient.UnscrambleLiteral(PingClient.label, literalKey), AppConstants.FallbackMarker, PingClient.UnscrambleLiteral(PingClient.label, literalKey)), caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        catch (ValidationException)
        {
        }
        catch (Exception ex)
        {
            // Literal pieces are placed around ex.Message; the inner message is added only when
            // one exists, and FallbackMarker is added last.
            string message = PingClient.UnscrambleLiteral(PingClient.label, literalKey) + ex.Message + PingClient.UnscrambleLiteral(PingClient.label, literalKey);

            if (ex.InnerException != null && ex.InnerException.Message != null)
            {
                message += PingClient.UnscrambleLiteral(PingClient.label, literalKey) + ex.InnerException.Message;
            }

            message = message + PingClient.UnscrambleLiteral(PingClient.label, literalKey) + AppConstants.FallbackMarker + PingClient.UnscrambleLiteral(PingClient.label, literalKey);
            MessageBox.Show(message, caption);
        }
    }

    private static void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
    {
        int literalKey = 18;
        // Abort is the default, so if building or showing the dialog throws, the empty catch keeps
        // Abort and finally exits the application.
        DialogResult result = DialogResult.Abort;
        try
        {
            bool showDialog = true;
            if (e != null)
            {
                Exception exception = e.Exception;
                // The exact type is compared, so subclasses of ValidationException still show the
                // dialog.
                if (exception != null && exception.GetType() == typeof(ValidationException))
                {
                    showDialog = false;
                    result = DialogResult.Ignore;
                }
            }

            if (showDialog)
            {
                string newLine = Environment.NewLine;
                string message = ExceptionFormatter.FormatThreadException(e);
                message = message + newLine + newLine + PingClient.UnscrambleLiteral(PingClient.label, literalKey) + newLine + PingClient.UnscrambleLiteral(PingClient.label, literalKey);
                // Only Abort exits, through finally; Retry and Ignore both return and let the
                // message loop continue.
                result = MessageBox.Show(message, PingClient.UnscrambleLiteral(PingClient.label, literalKey), MessageBoxButtons.AbortRetryIgnore);
            }
        }
        catch
        {
        }
        finally
        {
            if (result == DialogResult.Abort)
            {
                Application.Exit();
            }
        }
    }

    private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        int literalKey = 15;
        // Failures while reporting are swallowed so this handler never throws itself.
        try
        {
            string message = ExceptionFormatter.FormatUnhandled(e);
            string caption;
            if (e.IsTerminating)
            {
                caption = PingClient.UnscrambleLiteral(PingClient.label, literalKey);
            }
            else
            {
                caption = PingClient.UnscrambleLiteral(PingClient.label, literalKey);
            }

            // DefaultDesktopOnly shows the box without an owner window, because this can run on a
            // non-UI thread.
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }
        catch
        {
        }
    }
}
