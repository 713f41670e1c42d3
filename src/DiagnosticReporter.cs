using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

public class DiagnosticReporter
{
	public static bool ValidateArguments(string[] fileNames)
	{
		string hint = PingClient.UnscrambleLiteral("", 18);
		try
		{
			if (ArrayUtil.IsEmpty(fileNames))
			{
				return true;
			}
			string directoryName = Path.GetDirectoryName(Application.ExecutablePath);
			foreach (string fileName in fileNames)
			{
				if (string.IsNullOrEmpty(fileName))
				{
					continue;
				}
				string text = Path.Combine(directoryName, fileName);
				if (File.Exists(text))
				{
					continue;
				}
				if (MessageBox.Show(PingClient.UnscrambleLiteral("", 18) + text + PingClient.UnscrambleLiteral("", 18) + hint, PingClient.UnscrambleLiteral("", 18), MessageBoxButtons.OK) == DialogResult.OK)
				{
					return false;
				}
			}
		}
		catch
		{
		}
		return true;
	}

	public string GetHostname()
	{
		return this.hostname;
	}

	private void SetHostname(string value)
	{
		this.hostname = value;
	}

	public string GetPlatform()
	{
		return this.platform;
	}

	private void SetPlatform(string value)
	{
		this.platform = value;
	}

	public static bool IsWindows10()
	{
		try
		{
			return Environment.OSVersion.Version.Major == 10;
		}
		catch
		{
		}
		return false;
	}

	public string GetAccount()
	{
		return this.account;
	}

	private void SetAccount(string value)
	{
		this.account = value;
	}

	public void WriteReport()
	{
		LogInfo(PingClient.UnscrambleLiteral("", 4), true);
		LogBlankLine();
		LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 4));
		try
		{
			this.LogBuildDate();
		}
		catch
		{
		}
		try
		{
			LogInfo(PingClient.UnscrambleLiteral("", 4) + Application.ExecutablePath);
		}
		catch
		{
		}
		LogBlankLine();
		LogInfo(PingClient.UnscrambleLiteral("", 4) + FrameworkNameProvider.GetFrameworkName());
	}

	private void RefreshOsInfo()
	{
		this.SetPlatform(OsInfo.GetOsVersionString());
		this.SetAccount(OsInfo.GetProductName());
		this.SetHostname(OsInfo.QueryWmiValues());
	}

	private void LogBuildDate()
	{
		if (!string.IsNullOrEmpty(BuildStamp))
		{
			LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 18) + BuildStamp);
			return;
		}
		string format = PingClient.UnscrambleLiteral("", 18);
		string text;
		try
		{
			DateTime lastWriteTime = File.GetLastWriteTime(Process.GetCurrentProcess().MainModule.FileName);
			text = lastWriteTime.ToString(format, DateTimeFormatInfo.InvariantInfo);
		}
		catch
		{
			text = PingClient.UnscrambleLiteral("", 18);
		}
		LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 18) + text);
	}

	public void UploadReport()
	{
		LogBlankLine();
		LogInfo(PingClient.UnscrambleLiteral("", 12), true);
		LogBlankLine();
		try
		{
			ClockReport clockReport = new ClockReport();
			clockReport.Enabled = false;
			clockReport.Capture();
			clockReport.WriteReport(LogPrefix);
		}
		catch (Exception value)
		{
			LogException(null, LogPrefix + value.Message);
		}
	}

	public void LogSystemInfo()
	{
		LogBlankLine();
		LogInfo(PingClient.UnscrambleLiteral("", 1), true);
		LogBlankLine();
		LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 1) + Environment.MachineName);
		if (Environment.Is64BitOperatingSystem)
		{
			LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 1));
		}
		else
		{
			LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 1));
		}
		this.RefreshOsInfo();
		LogBlankLine();
		if (IsWindows10() && !string.IsNullOrEmpty(this.GetAccount()))
		{
			LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 1) + this.GetPlatform() + PingClient.UnscrambleLiteral("", 1) + this.GetAccount());
		}
		else
		{
			LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 1) + this.GetPlatform());
		}
		LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 1) + this.GetHostname());
		try
		{
			LogBlankLine();
			if (bf.e())
			{
				LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 1));
			}
			else
			{
				LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 1));
			}
			if (bf.d())
			{
				LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 1));
			}
			else
			{
				LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 1));
			}
			string text = PingClient.UnscrambleLiteral("", 1);
			try
			{
				if (bf.c())
				{
					text += PingClient.UnscrambleLiteral("", 1);
				}
				else
				{
					text += PingClient.UnscrambleLiteral("", 1);
				}
				LogInfo(LogPrefix + text);
			}
			catch (Exception value)
			{
				if (bf.e())
				{
					LogWarning(LogPrefix + text + PingClient.UnscrambleLiteral("", 1) + value.Message + PingClient.UnscrambleLiteral("", 1));
				}
				else
				{
					LogInfo(LogPrefix + text + PingClient.UnscrambleLiteral("", 1));
				}
			}
			text = PingClient.UnscrambleLiteral("", 1);
			try
			{
				bf.lg value2 = bf.b();
				LogInfo(LogPrefix + text + bf.a(value2));
			}
			catch (Exception value3)
			{
				if (bf.e())
				{
					LogWarning(LogPrefix + text + PingClient.UnscrambleLiteral("", 1) + value3.Message + PingClient.UnscrambleLiteral("", 1));
				}
				else
				{
					LogInfo(LogPrefix + text + PingClient.UnscrambleLiteral("", 1));
				}
			}
		}
		catch
		{
		}
		RoleChecker.Initialize();
		LogBlankLine();
		LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 1) + RoleChecker.IsAdministrator.ToString());
		LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 1) + RoleChecker.IsPowerUser.ToString());
		LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 1) + RoleChecker.IsUser.ToString());
		LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 1) + RoleChecker.IsGuest.ToString());
		NetworkDiagnostics networkDiagnostics = new NetworkDiagnostics();
		networkDiagnostics.Initialize();
		networkDiagnostics.Release();
	}

	public void LogProxySettings()
	{
		string httpAddress = PingClient.UnscrambleLiteral("", 11);
		string ftpAddress = PingClient.UnscrambleLiteral("", 11);
		string defaultHttpProxy = null;
		ICredentials defaultHttpCredentials = null;
		string defaultFtpProxy = null;
		ICredentials defaultFtpCredentials = null;
		string systemHttpProxy = null;
		ICredentials systemHttpCredentials = null;
		string systemFtpProxy = null;
		ICredentials systemFtpCredentials = null;
		bool? httpExpect100 = null;
		bool? ftpExpect100 = null;
		try
		{
			IWebProxy systemWebProxy = WebRequest.GetSystemWebProxy();
			Uri destination = new Uri(httpAddress);
			Uri proxy = systemWebProxy.GetProxy(destination);
			if (proxy == destination)
			{
				systemHttpProxy = null;
			}
			else
			{
				systemHttpProxy = proxy.AbsoluteUri;
				systemHttpCredentials = systemWebProxy.Credentials;
			}
		}
		catch
		{
		}
		try
		{
			IWebProxy systemWebProxy2 = WebRequest.GetSystemWebProxy();
			Uri destination2 = new Uri(ftpAddress);
			Uri proxy2 = systemWebProxy2.GetProxy(destination2);
			if (proxy2 == destination2)
			{
				systemFtpProxy = null;
			}
			else
			{
				systemFtpProxy = proxy2.AbsoluteUri;
				systemFtpCredentials = systemWebProxy2.Credentials;
			}
		}
		catch
		{
		}
		try
		{
			IWebProxy defaultWebProxy = WebRequest.DefaultWebProxy;
			Uri destination3 = new Uri(httpAddress);
			Uri proxy3 = defaultWebProxy.GetProxy(destination3);
			if (proxy3 == destination3)
			{
				defaultHttpProxy = null;
			}
			else
			{
				defaultHttpProxy = proxy3.AbsoluteUri;
				defaultHttpCredentials = defaultWebProxy.Credentials;
			}
		}
		catch
		{
		}
		try
		{
			IWebProxy defaultWebProxy2 = WebRequest.DefaultWebProxy;
			Uri destination4 = new Uri(ftpAddress);
			Uri proxy4 = defaultWebProxy2.GetProxy(destination4);
			if (proxy4 == destination4)
			{
				defaultFtpProxy = null;
			}
			else
			{
				defaultFtpProxy = proxy4.AbsoluteUri;
				defaultFtpCredentials = defaultWebProxy2.Credentials;
			}
		}
		catch
		{
		}
		try
		{
			HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(httpAddress));
			httpExpect100 = new bool?(httpWebRequest.ServicePoint.Expect100Continue);
		}
		catch
		{
		}
		try
		{
			FtpWebRequest ftpWebRequest = (FtpWebRequest)WebRequest.Create(new Uri(ftpAddress));
			ftpExpect100 = new bool?(ftpWebRequest.ServicePoint.Expect100Continue);
		}
		catch
		{
		}
		LogBlankLine();
		LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 11));
		this.LogCredentials(systemHttpProxy, systemHttpCredentials);
		LogBlankLine();
		LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 11));
		this.LogCredentials(defaultHttpProxy, defaultHttpCredentials);
		LogBlankLine();
		if (httpExpect100.HasValue)
		{
			LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 11) + httpExpect100.Value.ToString());
		}
		else
		{
			LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 11));
		}
		LogBlankLine();
		LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 11));
		this.LogCredentials(systemFtpProxy, systemFtpCredentials);
		LogBlankLine();
		LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 11));
		this.LogCredentials(defaultFtpProxy, defaultFtpCredentials);
		LogBlankLine();
		if (ftpExpect100.HasValue)
		{
			LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 11) + ftpExpect100.Value.ToString());
		}
		else
		{
			LogInfo(LogPrefix + PingClient.UnscrambleLiteral("", 11));
		}
	}

	public void LogCredentials(string proxyAddress, ICredentials credentials)
	{
		if (proxyAddress == null)
		{
			LogInfo(CredentialPrefix + PingClient.UnscrambleLiteral("", 9));
			return;
		}
		LogInfo(CredentialPrefix + PingClient.UnscrambleLiteral("", 9) + proxyAddress);
		if (credentials == null)
		{
			LogInfo(CredentialPrefix + PingClient.UnscrambleLiteral("", 9));
			return;
		}
		if ((object)credentials == (object)CredentialCache.DefaultCredentials)
		{
			LogInfo(CredentialPrefix + PingClient.UnscrambleLiteral("", 9));
			return;
		}
		if ((object)credentials == (object)CredentialCache.DefaultNetworkCredentials)
		{
			LogInfo(CredentialPrefix + PingClient.UnscrambleLiteral("", 9));
			return;
		}
		LogInfo(CredentialPrefix + PingClient.UnscrambleLiteral("", 9));
	}

	public static void AddReportedHandler(DiagnosticReporter.ReportHandler value)
	{
		DiagnosticReporter.ReportHandler handler = reported;
		DiagnosticReporter.ReportHandler comparand;
		do
		{
			comparand = handler;
			DiagnosticReporter.ReportHandler combined = (DiagnosticReporter.ReportHandler)Delegate.Combine(comparand, value);
			handler = Interlocked.CompareExchange<DiagnosticReporter.ReportHandler>(ref reported, combined, comparand);
		}
		while (handler != comparand);
	}

	public static void RemoveReportedHandler(DiagnosticReporter.ReportHandler value)
	{
		DiagnosticReporter.ReportHandler handler = reported;
		DiagnosticReporter.ReportHandler comparand;
		do
		{
			comparand = handler;
			DiagnosticReporter.ReportHandler removed = (DiagnosticReporter.ReportHandler)Delegate.Remove(comparand, value);
			handler = Interlocked.CompareExchange<DiagnosticReporter.ReportHandler>(ref reported, removed, comparand);
		}
		while (handler != comparand);
	}

	protected static void RaiseReported(LogEntry entry)
	{
		try
		{
			DiagnosticReporter.ReportHandler handler = reported;
			if (handler != null)
			{
				if (entry != null)
				{
					handler(null, entry);
				}
			}
		}
		catch
		{
		}
	}

	protected static void Publish(LogEntry entry)
	{
		RaiseReported(entry);
	}

	protected static void LogStart()
	{
		Publish(new LogEntry(Stage.e));
	}

	protected static void LogBlankLine()
	{
		Publish(new LogEntry(Level.Info, PingClient.UnscrambleLiteral("", 19)));
	}

	protected static void LogInfo(string message)
	{
		Publish(new LogEntry(Level.Info, message));
	}

	protected static void LogInfo(string message, bool flag)
	{
		Publish(new LogEntry(Level.Info, message, flag));
	}

	protected static void LogException(object source, string message)
	{
		Publish(new LogEntry(source, Level.Error, message));
	}

	protected static void LogWarning(string message)
	{
		Publish(new LogEntry(Level.Warning, message));
	}

	protected static void LogDebug(string message)
	{
		Publish(new LogEntry(Level.Trace, message));
	}

	static DiagnosticReporter()
	{
		IsInitialized = false;
		BuildStamp = null;
		headerText = PingClient.UnscrambleLiteral("", 18);
		BlankValue = "";
		LogPrefix = PingClient.UnscrambleLiteral("", 18);
		CredentialPrefix = PingClient.UnscrambleLiteral("", 18);
		ProxyPrefix = PingClient.UnscrambleLiteral("", 18);
	}

	protected static bool IsInitialized;

	public static string BuildStamp;

	private static string headerText;

	private string hostname;

	private string platform;

	private string account;

	protected static string BlankValue;

	protected static string LogPrefix;

	protected static string CredentialPrefix;

	protected static string ProxyPrefix;

	private static DiagnosticReporter.ReportHandler reported;

	public delegate void ReportHandler(object sender, LogEntry entry);
}
