/*
 * Holds shared timeout durations and a provider choice: zero, 20-second short and retry timeouts,
 * one-minute idle and long timeouts, plus a key literal.
 */
#region Imports

using System;

#endregion

internal static class TimeoutSettings
{
    public static Choice Provider = Choice.Default;
    public static readonly TimeSpan ZeroTimeout = default(TimeSpan);
    public static readonly TimeSpan ShortTimeout = new TimeSpan(0, 0, 20);
    public static readonly TimeSpan RetryTimeout = new TimeSpan(0, 0, 20);
    public static readonly TimeSpan IdleTimeout = new TimeSpan(0, 1, 0);
    public static readonly TimeSpan LongTimeout = new TimeSpan(0, 1, 0);

    /// <summary>
    /// Returns the same literal on every call and uses no other state.
    /// </summary>
    public static string BuildKey()
    {
        return PingClient.UnscrambleLiteral("", 11);
    }
}
