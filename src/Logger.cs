/*
 * Routes log entries to subscribed handlers through one static multicast delegate. AddHandler and
 * RemoveHandler swap that delegate with a compare-and-exchange retry loop, so concurrent
 * subscribers don't overwrite each other. The protected Write helpers build a LogEntry with a
 * level, a message and an optional source, then pass it to Dispatch. Dispatch calls the handlers
 * with a null sender and discards any exception they throw. The static constructor fills the tag
 * strings through PingClient.UnscrambleLiteral.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Console = System.Console;
using ProgressBar = System.Windows.Forms.ProgressBar;
using Math = System.Math;

public class Logger
{
  public delegate void LogHandler(object sender, LogEntry entry);

  protected static string EmptyValue;
  protected static string DebugTag;
  protected static string TraceTag;
  protected static string ErrorTag;
  protected static string FatalTag;
  protected static string WarningTag;
  protected static string InfoTag;
  protected static readonly string CriticalTag;
  protected static readonly string NoticeTag;
  protected static readonly string SuccessTag;
  protected static readonly string FailureTag;
  protected static readonly string SkippedTag;
  public static string DefaultLabel;

  /// <summary>
  /// Null until the first AddHandler, and Delegate.Remove of the last remaining handler sets it
  /// back to null.
  /// </summary>
  private static LogHandler handlers;

  static Logger()
  {
    EmptyValue = "";
    DebugTag = PingClient.UnscrambleLiteral("", 19);
    TraceTag = PingClient.UnscrambleLiteral("", 19);
    ErrorTag = PingClient.UnscrambleLiteral("", 19);
    FatalTag = PingClient.UnscrambleLiteral("", 19);
    WarningTag = PingClient.UnscrambleLiteral("", 19);
    InfoTag = PingClient.UnscrambleLiteral("", 19);
    CriticalTag = PingClient.UnscrambleLiteral("", 19);
    NoticeTag = PingClient.UnscrambleLiteral("", 19);
    SuccessTag = PingClient.UnscrambleLiteral("", 19);
    FailureTag = PingClient.UnscrambleLiteral("", 19);
    SkippedTag = PingClient.UnscrambleLiteral("", 19);
    DefaultLabel = PingClient.UnscrambleLiteral("", 19);
  }

  public Logger()
  {
  }

  public virtual void Initialize()
  {
  }

  public virtual void Release()
  {
  }

  public static void AddHandler(LogHandler handler)
  {
    LogHandler current = handlers;
    LogHandler expected;
    do
    {
      expected = current;
      LogHandler combined = (LogHandler)Delegate.Combine(expected, handler);
      // CompareExchange stores combined only if handlers still equals expected; otherwise it
      // returns the newer value, and the loop retries against that value.
      current = Interlocked.CompareExchange(ref handlers, combined, expected);
    }
    while (current != expected);
  }

  public static void RemoveHandler(LogHandler handler)
  {
    LogHandler current = handlers;
    LogHandler expected;
    do
    {
      expected = current;
      LogHandler remaining = (LogHandler)Delegate.Remove(expected, handler);
      current = Interlocked.CompareExchange(ref handlers, remaining, expected);
    }
    while (current != expected);
  }

  protected static void Dispatch(LogEntry entry)
  {
    // An exception from one handler ends the invocation list at that point, so later handlers miss
    // that entry.
    try
    {
      // Reading the field once into a local means a concurrent RemoveHandler cannot null it
      // between the check and the call.
      LogHandler handler = handlers;
      if (handler != null && entry != null)
        handler(null, entry);
    }
    catch
    {
    }
  }

  protected static void Write(LogEntry entry)
  {
    Dispatch(entry);
  }

  protected static void WriteInfo()
  {
    Write(new LogEntry(Level.Info, PingClient.UnscrambleLiteral("", 2)));
  }

  protected static void WriteFlagged(string message, bool flag)
  {
    Write(new LogEntry(Level.Info, message, flag));
  }

  protected static void WriteTagged(object source, string message)
  {
    Write(new LogEntry(source, Level.Info, message));
  }

  protected static void WriteMessage(string message)
  {
    Write(new LogEntry(Level.Info, message));
  }

  protected static void WriteError(string message)
  {
    // The cast to object selects the source-first LogEntry constructor rather than the level-first
    // one.
    Write(new LogEntry((object)null, Level.Error, message));
  }

  protected static void WriteErrorTagged(object source, string message)
  {
    Write(new LogEntry(source, Level.Error, message));
  }

  protected static void WriteWarning(string message)
  {
    Write(new LogEntry(Level.Warning, message));
  }
}
