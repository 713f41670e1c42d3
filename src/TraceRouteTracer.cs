/*
 * Runs a traceroute to one host with a 3000 ms timeout and a 15-hop limit, collecting replies into
 * a fresh hop list and a status string. TraceRoute resets that state, subscribes handlers to the
 * client's events, and returns true only when both the client's result and the collected list hold
 * fewer than 15 entries. Each reply becomes a TraceHop and is logged through a static progress
 * delegate shared by every instance, while exceptions set the status and are logged at error
 * level.
 */
using System;
using System.Collections;
using System.Threading;
using ComponentPro.Net;

public class TraceRouteTracer
{
	private ArrayList hops;

	private string status;

	private static string logPrefix = PingClient.UnscrambleLiteral("", 3);

	private static ProgressHandler progressHandler;

	[NonSerialized]
	internal string lastError;

	public ArrayList GetHops()
	{
		return hops;
	}

	private void SetHops(ArrayList value)
	{
		hops = value;
	}

	public string GetStatus()
	{
		return status;
	}

	private void SetStatus(string value)
	{
		status = value;
	}

	public TraceRouteTracer()
	{
		SetHops(new ArrayList());
		SetStatus(null);
	}

	public bool TraceRoute(string host)
	{
		SetHops(new ArrayList());
		// Status starts empty on each run and changes only on the empty-host path or when an
		// exception is caught.
		SetStatus("");
		try
		{
			if (string.IsNullOrEmpty(host))
			{
				SetStatus(PingClient.UnscrambleLiteral("", 11));
				return false;
			}
			TraceRouteClient traceRouteClient = new TraceRouteClient
			{
				Timeout = 3000,
				MaxHops = 15
			};
			traceRouteClient.HopStarting += OnHopStarting;
			traceRouteClient.ReplyReceived += OnReplyReceived;
			traceRouteClient.ReplyPacketReceived += OnReplyPacketReceived;
			// A result of 15 or more entries meets MaxHops, so it counts as failure; for example,
			// 15 returned hops gives false.
			if (traceRouteClient.Tracert(host).Count >= 15)
			{
				return false;
			}
			// The list filled by OnReplyReceived can differ from the client's result, because null
			// replies and replies that throw are skipped.
			if (GetHops().Count >= 15)
			{
				return false;
			}
			return true;
		}
		catch (TraceRouteException ex)
		{
			SetStatus(ex.Message);
			ReportDetail(null, logPrefix + PingClient.UnscrambleLiteral("", 11) + ex.Message);
		}
		catch (Exception ex2)
		{
			SetStatus(ex2.Message);
			ReportDetail(null, logPrefix + PingClient.UnscrambleLiteral("", 11) + ex2.Message);
		}
		return false;
	}

	private void OnHopStarting(object sender, TraceRouteHopStartingEventArgs e)
	{
	}

	private void OnReplyPacketReceived(object sender, TraceRouteReplyPacketReceivedEventArgs e)
	{
	}

	private void OnReplyReceived(object sender, TraceRouteReplyReceivedEventArgs e)
	{
		try
		{
			TraceRouteReply reply = e.Reply;
			if (reply == null)
			{
				return;
			}
			string hostName = string.IsNullOrEmpty(reply.HostName) ? "" : reply.HostName;
			string address = reply.Host == null ? PingClient.UnscrambleLiteral("", 4) : reply.Host.ToString();
			// An empty but non-null host name still takes the longer message branch, while the
			// stored hop gets an empty string.
			if (reply.HostName == null)
			{
				ReportMessage(logPrefix + reply.Hop.ToString() + PingClient.UnscrambleLiteral("", 4) + (reply.Host != null ? reply.Host.ToString() : null));
			}
			else
			{
				string[] array = new string[6];
				array[0] = logPrefix;
				array[1] = reply.Hop.ToString();
				array[2] = PingClient.UnscrambleLiteral("", 4);
				array[3] = reply.Host != null ? reply.Host.ToString() : null;
				array[4] = PingClient.UnscrambleLiteral("", 4);
				array[5] = reply.HostName;
				ReportMessage(string.Concat(array));
			}
			GetHops().Add(new TraceHop(reply.Hop, address, hostName));
		}
		catch
		{
		}
	}

	public static void AddProgressHandler(ProgressHandler handler)
	{
		ProgressHandler current = progressHandler;
		ProgressHandler previous;
		// Lock-free add: it retries until no other thread replaced the shared delegate between the
		// read and the CompareExchange.
		do
		{
			previous = current;
			ProgressHandler combined = (ProgressHandler)Delegate.Combine(previous, handler);
			current = Interlocked.CompareExchange(ref progressHandler, combined, previous);
		}
		while ((object)current != (object)previous);
	}

	public static void RemoveProgressHandler(ProgressHandler handler)
	{
		ProgressHandler current = progressHandler;
		ProgressHandler previous;
		do
		{
			previous = current;
			ProgressHandler remaining = (ProgressHandler)Delegate.Remove(previous, handler);
			current = Interlocked.CompareExchange(ref progressHandler, remaining, previous);
		}
		while ((object)current != (object)previous);
	}

	protected void RaiseProgress(LogEntry entry)
	{
		try
		{
			// The local copy keeps a concurrent removal from nulling the field between the check
			// and the call, and exceptions from handlers are swallowed.
			ProgressHandler handler = progressHandler;
			if (handler != null && entry != null)
			{
				handler(this, entry);
			}
		}
		catch
		{
		}
	}

	protected void OnProgress(LogEntry entry)
	{
		RaiseProgress(entry);
	}

	protected void ReportMessage(string message)
	{
		OnProgress(new LogEntry(Level.Info, message));
	}

	protected void ReportDetail(object source, string message)
	{
		OnProgress(new LogEntry(source, Level.Error, message));
	}

	public delegate void ProgressHandler(object sender, LogEntry entry);
}
