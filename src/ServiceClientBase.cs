/*
 * Builds a WCF client connection from a ClientOptions instance and hands it to a subclass. It
 * resolves the endpoint address, builds a WSHttpBinding or NetTcpBinding with timeouts, quotas,
 * security and proxy settings, and passes both to the abstract CreateChannel. OpenChannel always
 * closes any previous channel first and reports Success only when the subclass returns a channel.
 * CloseChannel aborts a faulted channel or closes a live one, then calls ResetState. All progress
 * and error text goes out as LogEntry objects through the static StatusChanged event, which every
 * instance shares.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;

public abstract class ServiceClientBase
{
    protected readonly string[] ConfigKeys = new string[]
    {
        "Channel"
    };

    /// <summary>
    /// Host part of the last address accepted by SetEndpoint. OpenChannel uses it as the endpoint's
    /// DNS identity when Settings.IsReady() is true.
    /// </summary>
    private string dnsIdentity = "";

    private string endpointName = "";

    protected double TimeoutSeconds = 60d;

    /// <summary>
    /// Static, so shared by every instance. ResetValuesEx is the only method here that restores
    /// both defaults.
    /// </summary>
    protected static Option DefaultMode = Option.None;

    protected static DateTime DefaultDate = DateTime.MinValue;

    /// <summary>
    /// Records which binding the last OpenChannel built. It stays unchanged when ConfiguredMode is
    /// neither Http nor NetTcp.
    /// </summary>
    protected Option ActiveMode = Option.None;

    protected Option ConfiguredMode = Option.Http;

    /// <summary>
    /// Address template. Any "DefaultString" token in it is replaced by ServiceAlias in
    /// ResolveAddress before the endpoint is built.
    /// </summary>
    protected string EndpointPrefix;

    protected string ServiceAlias;

    /// <summary>
    /// When true, both binding builders log the resulting quota and security settings before
    /// returning.
    /// </summary>
    public bool UseSecurity;

    /// <summary>
    /// In the code here this flag only gates informational log messages in OpenChannel and the
    /// binding builders.
    /// </summary>
    public bool UseSecureChannel = true;

    /// <summary>
    /// Only controls whether CloseChannel writes its extra log messages.
    /// </summary>
    public bool IsClosing;

    protected ICommunicationObject Channel;

    protected ClientOptions Settings;

    /// <summary>
    /// Lower bound applied to ReaderQuotas.MaxArrayLength in both bindings. It only raises the
    /// binding's value, never lowers it.
    /// </summary>
    private int bufferSize = 16384;

    protected static string ErrorPrefix = "Error: ";

    protected static string MessagePrefix = "Setting: ";

    public delegate void StatusChangedCallback(object sender, LogEntry entry);

    /// <summary>
    /// One static event for all instances. OnStatusChanged always raises it with a null sender.
    /// </summary>
    public static event StatusChangedCallback StatusChanged;

    [NonSerialized]
    internal string cachedValue;

    /// <summary>
    /// Subclasses build the actual channel here. Returning null makes OpenChannel report Failed.
    /// </summary>
    public abstract ICommunicationObject CreateChannel(Binding endpointBinding, EndpointAddress endpointAddress);

    /// <summary>
    /// Called at the end of CloseChannel once a channel has been aborted or closed. It is also
    /// called after a failed Close, but not when there was no channel.
    /// </summary>
    public abstract void ResetState();

    public abstract ErrorCode2 GetState();

    public string EndpointName
    {
        get { return this.endpointName; }
        private set { this.endpointName = value; }
    }

    // setting the EndpointAddress
    public void SetEndpoint(string address)
    {
        if (string.IsNullOrEmpty(address))
            return;

        if (!address.StartsWith("net.tcp://"))
            return;

        if (address.Length <= 6)
            return;

        this.EndpointName = address;
        this.dnsIdentity = new Uri(this.EndpointName).Host;
    }

    public int BufferSize
    {
        get { return this.bufferSize; }
    }

    public static void ResetValuesEx()
    {
        DefaultMode = Option.None;
        DefaultDate = DateTime.MinValue;
    }

    public ServiceClientBase(ClientOptions options)
    {
        this.ConfiguredMode = Option.Http;
        this.ServiceAlias = null;
        this.UseSecurity = false;
        // The options are stored as given. A null value makes the Settings calls in OpenChannel
        // throw, which its final catch turns into Failed.
        this.Settings = options;
    }

    /// <summary>
    /// Both settings are process-wide on ServicePointManager. Each call adds this instance's
    /// handler again, and revocation checking is turned off for every HTTP connection in the
    /// process.
    /// </summary>
    public void ConfigureCertificateValidation()
    {
        ServicePointManager.CheckCertificateRevocationList = false;
        ServicePointManager.ServerCertificateValidationCallback += this.ValidateServerCertificate;
    }

    public bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        // Accepts a server certificate only when the SSL layer reported no policy errors at all.
        return sslPolicyErrors == SslPolicyErrors.None;
    }

    public ErrorCode2 Connect()
    {
        return this.OpenChannel(0);
    }

    /// <summary>
    /// The result starts as Failed. It becomes Success only when CreateChannel returns non-null, or
    /// Timeout in one InvalidOperationException case. Every caught exception is logged and the
    /// channel is closed again.
    /// </summary>
    public ErrorCode2 OpenChannel(int testID)
    {
        ErrorCode2 result = ErrorCode2.Failed;

        try
        {
            // Closes any previous channel before building a new one, so reconnecting never leaves
            // the old channel open. Close errors are swallowed inside LocalStrings.
            this.LocalStrings();

            if (this.UseSecureChannel)
                LogMessage("");

            // Throws ArgumentNullException when the prefix holds the token but ServiceAlias is
            // empty. The general Exception catch handles it, so the result is Failed.
            string address = ResolveAddress(this.EndpointPrefix, this.ServiceAlias);
            EndpointAddress endpointAddress = null;

            // The same IsReady flag also switches both bindings to Message security. The
            // identity-bearing address is built only in that case.
            if (this.Settings.IsReady())
            {
                EndpointIdentity identity = EndpointIdentity.CreateDnsIdentity(this.dnsIdentity);
                AddressHeader[] headers = new AddressHeader[0];
                endpointAddress = new EndpointAddress(new Uri(address), identity, headers);
            }
            else
            {
                endpointAddress = new EndpointAddress(address);
            }

            if (this.UseSecureChannel)
                LogMessage("" + address);

            Binding endpointBinding = null;

            // If ConfiguredMode matches neither case, the binding stays null and CreateChannel
            // receives a null binding.
            if (this.ConfiguredMode == Option.Http)
            {
                endpointBinding = this.CreateHttpBinding();
                this.ActiveMode = Option.Http;
            }
            else if (this.ConfiguredMode == Option.NetTcp)
            {
                endpointBinding = this.CreateTcpBinding();
                this.ActiveMode = Option.NetTcp;
            }

            this.Channel = this.CreateChannel(endpointBinding, endpointAddress);

            if (this.Channel != null)
                result = ErrorCode2.Success;
        }
        catch (FaultException ex)
        {
            // FaultException and EndpointNotFoundException derive from CommunicationException, so
            // their catches must stay above it or they would never be reached. Each handler logs,
            // then closes the channel.
            LogWithSender(null, ErrorPrefix + "");
            LogWithSender(null, ExceptionFormatter.FormatException(ex, null));
            this.LocalStrings();
        }
        catch (EndpointNotFoundException ex)
        {
            LogWithSender(null, ErrorPrefix + "");
            LogWithSender(null, ExceptionFormatter.FormatException(ex, null));
            this.LocalStrings();
        }
        catch (CommunicationException ex)
        {
            LogWithSender(null, ErrorPrefix + "");
            LogWithSender(null, ExceptionFormatter.FormatException(ex, null));
            this.LocalStrings();
        }
        catch (InvalidOperationException ex)
        {
            LogWithSender(null, ErrorPrefix + "");
            LogWithSender(null, ExceptionFormatter.FormatInvalidOperationError(ex, null));
            this.LocalStrings();
            // The message is lowercased, and Timeout is chosen only when it contains both "server
            // correctly" and "timeout". For example, "...the server correctly ... timeout..."
            // yields Timeout, while any other InvalidOperationException stays Failed.
            if (ex.Message != null)
            {
                String exmessage = ex.Message.ToLower();
                if (exmessage.Contains("server correctly"))
                {
                    if (exmessage.Contains("timeout"))
                        result = ErrorCode2.Timeout;
                }
            }
        }
        catch (Exception ex)
        {
            LogWithSender(null, ErrorPrefix + "");
            LogWithSender(null, ExceptionFormatter.FormatException(ex, null));
            this.LocalStrings();
        }

        return result;
    }

    public void CloseChannel()
    {
        // With no channel there is nothing to close, and ResetState is deliberately not reached on
        // this path.
        if (this.Channel == null)
        {
            if (this.IsClosing)
                LogMessage("");
            return;
        }

        if (this.IsClosing)
            LogMessage("");

        // A faulted channel cannot be closed gracefully because Close would throw, so it is
        // aborted instead.
        if (this.Channel.State == CommunicationState.Faulted)
        {
            try
            {
                LogMessage("");
                this.Channel.Abort();
            }
            catch (Exception ex)
            {
                LogWithSender(null, "<<Not Saved>>");
                LogWithSender(null, ExceptionFormatter.FormatException(ex, null));
            }
        }
        else if (this.Channel.State != CommunicationState.Closed)
        {
            // Covers Created, Opening, Opened and Closing channels. A failing Close is logged but
            // not rethrown, so ResetState still runs.
            try
            {
                this.Channel.Close();
            }
            catch (Exception ex)
            {
                LogWithSender(null, "<<Not Saved>>");
                LogWithSender(null, ErrorPrefix + ex.Message);
            }
        }

        this.ResetState();
    }

    /// <summary>
    /// Wraps CloseChannel and swallows anything it throws. This lets OpenChannel's catch blocks
    /// call it without raising a second exception.
    /// </summary>
    public void LocalStrings()
    {
        try
        {
            this.CloseChannel();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Create a WSHttpBinding with the configured parameters.
    /// </summary>
    protected Binding CreateHttpBinding()
    {
        // Expect100Continue is a process-wide ServicePointManager setting, so each HTTP binding
        // build changes it for all HTTP requests.
        if (this.Settings.IsVerbose())
            ServicePointManager.Expect100Continue = true;
        else
            ServicePointManager.Expect100Continue = false;

        WSHttpBinding endpointBinding = new WSHttpBinding();

        // Timeouts come from the Settings getters in this fixed pairing. CreateTcpBinding uses the
        // same pairing.
        endpointBinding.OpenTimeout = this.Settings.GetConnectTimeout();
        endpointBinding.CloseTimeout = this.Settings.GetSendTimeout();
        endpointBinding.SendTimeout = this.Settings.GetReceiveTimeout();
        endpointBinding.ReceiveTimeout = this.Settings.GetIdleTimeout();

        try
        {
            // Quotas are only raised. For example, a value of 1000000 against the default of 8192
            // becomes 1000000, while a smaller value leaves the default. Each assignment has its
            // own try, so one rejected value is logged without skipping the rest.
            if (this.Settings.GetRetries() > endpointBinding.ReaderQuotas.MaxStringContentLength)
                endpointBinding.ReaderQuotas.MaxStringContentLength = this.Settings.GetRetries();
        }
        catch (Exception ex)
        {
            LogWithSender(null, "<<Not Saved>>" + ex.Message);
        }

        try
        {
            // The cast is needed because MaxReceivedMessageSize is a long.
            if (this.Settings.GetRetries() > endpointBinding.MaxReceivedMessageSize)
                endpointBinding.MaxReceivedMessageSize = (long)this.Settings.GetRetries();
        }
        catch (Exception ex)
        {
            LogWithSender(null, "<<Not Saved>>" + ex.Message);
        }

        try
        {
            if (this.BufferSize > endpointBinding.ReaderQuotas.MaxArrayLength)
                endpointBinding.ReaderQuotas.MaxArrayLength = this.BufferSize;
        }
        catch (Exception ex)
        {
            LogWithSender(null, "Settings.MaxArrayLength " + ex.Message);
        }

        if (this.Settings.IsReady())
            endpointBinding.Security.Mode = SecurityMode.Message;
        else
            endpointBinding.Security.Mode = SecurityMode.None;

        // Comparisons ignore case, so "UserName" matches "username". The first matching branch
        // wins, and a value that matches no branch leaves the binding's default credential type.
        if (string.Compare(this.Settings.GetEndpoint(), "none", true) == 0)
            endpointBinding.Security.Message.ClientCredentialType = MessageCredentialType.None;
        else if (string.Compare(this.Settings.GetEndpoint(), "", true) == 0)
            endpointBinding.Security.Message.ClientCredentialType = MessageCredentialType.None;
        else if (string.Compare(this.Settings.GetEndpoint(), "", true) == 0)
            endpointBinding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
        else if (string.Compare(this.Settings.GetEndpoint(), "username", true) == 0)
            endpointBinding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;

        // Maps the transport credential setting the same way; "username" selects Basic HTTP
        // authentication.
        if (string.Compare(this.Settings.GetAgent(), "none", true) == 0)
            endpointBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
        else if (string.Compare(this.Settings.GetAgent(), "username", true) == 0)
            endpointBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
        else if (string.Compare(this.Settings.GetAgent(), "", true) == 0)
            endpointBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Digest;
        else if (string.Compare(this.Settings.GetAgent(), "", true) == 0)
            endpointBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Ntlm;
        else if (string.Compare(this.Settings.GetAgent(), "", true) == 0)
            endpointBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;

        // Chooses one of three proxy setups: no proxy, the GetAccount proxy, or the system default
        // proxy.
        if (string.Compare(this.Settings.GetToken(), "", true) == 0)
        {
            endpointBinding.ProxyAddress = null;
            endpointBinding.UseDefaultWebProxy = false;
        }
        else if (string.Compare(this.Settings.GetToken(), "", true) == 0)
        {
            // With a GetLocale value, the process-wide WebRequest.DefaultWebProxy is replaced by a
            // proxy at GetAccount. That proxy bypasses local addresses and uses GetLocale and
            // GetVersion as credentials, and the binding is told to use it.
            if (!string.IsNullOrEmpty(this.Settings.GetLocale()))
            {
                WebRequest.DefaultWebProxy = new WebProxy(this.Settings.GetAccount(), true)
                {
                    Credentials = new NetworkCredential(this.Settings.GetLocale(), this.Settings.GetVersion())
                };

                endpointBinding.ProxyAddress = null;
                endpointBinding.UseDefaultWebProxy = true;
            }
            else
            {
                // Without such credentials, GetAccount is used directly as the proxy URI. An
                // invalid URI throws here and OpenChannel returns Failed.
                endpointBinding.ProxyAddress = new Uri(this.Settings.GetAccount());
                endpointBinding.UseDefaultWebProxy = false;
            }
        }
        else
        {
            // Falls back to the default proxy. Any credential change only touches the existing
            // DefaultWebProxy, and the null checks cover a process with no default proxy.
            endpointBinding.ProxyAddress = null;
            endpointBinding.UseDefaultWebProxy = true;

            if (string.Compare(this.Settings.GetCulture(), "", true) != 0)
            {
                if (string.Compare(this.Settings.GetCulture(), "", true) == 0)
                {
                    if (WebRequest.DefaultWebProxy != null)
                        WebRequest.DefaultWebProxy.Credentials = null;
                }
                else if (string.Compare(this.Settings.GetCulture(), "", true) == 0)
                {
                    if (WebRequest.DefaultWebProxy != null)
                        WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                else if (string.Compare(this.Settings.GetCulture(), "", true) == 0)
                {
                    // The Credentials to be used is the credentials of the currently running process
                    if (WebRequest.DefaultWebProxy != null)
                        WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
                }
            }
        }

        // Proxy credentials are set only when GetActiveRegion matches one of the cases. Otherwise
        // the binding keeps its default.
        if (string.Compare(this.Settings.GetActiveRegion(), "", true) != 0)
        {
            if (string.Compare(this.Settings.GetActiveRegion(), "", true) == 0)
                endpointBinding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
            else if (string.Compare(this.Settings.GetActiveRegion(), "", true) == 0)
                endpointBinding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Basic;
            else if (string.Compare(this.Settings.GetActiveRegion(), "", true) == 0)
                endpointBinding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Digest;
            else if (string.Compare(this.Settings.GetActiveRegion(), "", true) == 0)
                endpointBinding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Ntlm;
            else if (string.Compare(this.Settings.GetActiveRegion(), "", true) == 0)
                endpointBinding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Windows;
        }

        if (this.UseSecureChannel)
            LogMessage(ErrorPrefix + "" + endpointBinding.Name);

        // Everything below is logging only. The binding is already complete at this point.
        if (!this.UseSecurity)
            return endpointBinding;

        if (endpointBinding.ReaderQuotas != null)
            LogMessage(MessagePrefix + "" + endpointBinding.ReaderQuotas.MaxStringContentLength.ToString());

        if (endpointBinding.Security == null)
        {
            LogMessage(MessagePrefix + "");
            return endpointBinding;
        }

        LogMessage(MessagePrefix + "" + endpointBinding.Security.Mode.ToString());

        if (endpointBinding.Security.Message != null)
        {
            LogMessage(MessagePrefix + "Setting security message algorithm " + endpointBinding.Security.Message.AlgorithmSuite.ToString());
            LogMessage(MessagePrefix + "Setting security message client protection type" + endpointBinding.Security.Message.ClientCredentialType.ToString());
        }

        if (endpointBinding.Security.Transport != null)
            LogMessage(MessagePrefix + "Setting transport client protection type" + endpointBinding.Security.Transport.ClientCredentialType.ToString());

        return endpointBinding;
    }

    // This method is used open TCP communication port
    protected Binding CreateTcpBinding()
    {
        // Mirrors CreateHttpBinding for NetTcpBinding, with the same timeout, quota and
        // message-security rules. It sets no Expect100Continue or proxy settings, and transport
        // credentials are limited to TcpClientCredentialType values.
        NetTcpBinding endpointBinding = new NetTcpBinding();

        endpointBinding.OpenTimeout = this.Settings.GetConnectTimeout();
        endpointBinding.CloseTimeout = this.Settings.GetSendTimeout();
        endpointBinding.SendTimeout = this.Settings.GetReceiveTimeout();
        endpointBinding.ReceiveTimeout = this.Settings.GetIdleTimeout();

        try
        {
            if (this.Settings.GetRetries() > endpointBinding.ReaderQuotas.MaxStringContentLength)
                endpointBinding.ReaderQuotas.MaxStringContentLength = this.Settings.GetRetries();
        }
        catch (Exception ex)
        {
            LogWithSender(null, "<<Not Saved>>" + ex.Message);
        }

        try
        {
            if (this.Settings.GetRetries() > endpointBinding.MaxReceivedMessageSize)
                endpointBinding.MaxReceivedMessageSize = (long)this.Settings.GetRetries();
        }
        catch (Exception ex)
        {
            LogWithSender(null, "<<Not Saved>>" + ex.Message);
        }

        try
        {
            if (this.BufferSize > endpointBinding.ReaderQuotas.MaxArrayLength)
                endpointBinding.ReaderQuotas.MaxArrayLength = this.BufferSize;
        }
        catch (Exception ex)
        {
            LogWithSender(null, "Settings.MaxArrayLength " + ex.Message);
        }

        if (this.Settings.IsReady())
            endpointBinding.Security.Mode = SecurityMode.Message;
        else
            endpointBinding.Security.Mode = SecurityMode.None;

        if (string.Compare(this.Settings.GetEndpoint(), "none", true) == 0)
            endpointBinding.Security.Message.ClientCredentialType = MessageCredentialType.None;
        else if (string.Compare(this.Settings.GetEndpoint(), "", true) == 0)
            endpointBinding.Security.Message.ClientCredentialType = MessageCredentialType.None;
        else if (string.Compare(this.Settings.GetEndpoint(), "", true) == 0)
            endpointBinding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
        else if (string.Compare(this.Settings.GetEndpoint(), "username", true) == 0)
            endpointBinding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;

        // A value that matches no branch leaves the NetTcpBinding's default transport credential
        // type.
        if (string.Compare(this.Settings.GetAgent(), "none", true) == 0)
            endpointBinding.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
        else if (string.Compare(this.Settings.GetAgent(), "", true) == 0)
            endpointBinding.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
        else if (string.Compare(this.Settings.GetAgent(), "", true) == 0)
            endpointBinding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;

        if (this.UseSecureChannel)
            LogMessage(ErrorPrefix + "" + endpointBinding.Name);

        if (!this.UseSecurity)
            return endpointBinding;

        if (endpointBinding.Security == null)
        {
            LogMessage(MessagePrefix + "");
            return endpointBinding;
        }

        LogMessage(MessagePrefix + "" + endpointBinding.Security.Mode.ToString());

        if (endpointBinding.Security.Message != null)
        {
            LogMessage(MessagePrefix + "Setting security message algorithm " + endpointBinding.Security.Message.AlgorithmSuite.ToString());
            LogMessage(MessagePrefix + "Setting security message client protection type" + endpointBinding.Security.Message.ClientCredentialType.ToString());
        }

        if (endpointBinding.Security.Transport != null)
            LogMessage(MessagePrefix + "Setting transport client protection type" + endpointBinding.Security.Transport.ClientCredentialType.ToString());

        return endpointBinding;
    }

    /// <summary>
    /// Replace the value given in "DefaultString" to replacementString.
    /// </summary>
    private static string ResolveAddress(string endpointAddress, string replacementString)
    {
        if (string.IsNullOrEmpty(endpointAddress))
            return endpointAddress;

        if (!endpointAddress.Contains("DefaultString"))
            return endpointAddress;

        if (string.IsNullOrEmpty(replacementString))
            throw new ArgumentNullException("replacementString");

        endpointAddress = endpointAddress.Replace("DefaultString", replacementString);

        return endpointAddress;
    }

    protected static void OnStatusChanged(LogEntry entry)
    {
        try
        {
            // Copying the delegate first means a handler unsubscribing between the null check and
            // the call cannot cause a NullReferenceException. Null entries are dropped, and
            // handler exceptions are swallowed so logging never breaks channel operations.
            StatusChangedCallback handler = StatusChanged;
            if (handler != null && entry != null)
                handler.Invoke(null, entry);
        }
        catch
        {
        }
    }

    protected static void PublishLogEntry(LogEntry entry)
    {
        OnStatusChanged(entry);
    }

    /// <summary>
    /// Publishes at Info level with no sender.
    /// </summary>
    protected static void LogMessage(string message)
    {
        PublishLogEntry(new LogEntry(Level.Info, message));
    }

    /// <summary>
    /// Publishes at Error level. The sender goes only into the LogEntry constructor, and the event
    /// itself is still raised with a null sender.
    /// </summary>
    protected static void LogWithSender(object sender, string message)
    {
        PublishLogEntry(new LogEntry(sender, Level.Error, message));
    }
}
