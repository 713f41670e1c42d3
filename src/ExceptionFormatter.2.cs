/*
 * Builds multi-line text reports of exceptions, with one formatter each for proxy socket, target
 * invocation, security and argument-null exceptions, plus a general formatter. Each formatter
 * fills a StringBuilder with a header line and then one line per exception property, each prefixed
 * with text from PingClient.UnscrambleLiteral. Stack trace output is added only when the level is
 * DetailLevel.Summary, and the text from FormatInnerException for the inner exception is appended
 * last. Exceptions thrown while the report is built are caught and their message appended, so each
 * formatter returns what it has built so far instead of throwing.
 */
using System;
using System.Reflection;
using System.Security;
using System.Text;
using ComponentPro.Net;

public static partial class ExceptionFormatter
{
	/// <summary>
	/// Writes the message, target site, ErrorCode and Status of the proxy socket exception, then
	/// the stack frames (Summary only) and the inner exception.
	/// </summary>
	public static string FormatProxySocketException(ProxySocketException exception, string context, DetailLevel level)
	{
		StringBuilder stringBuilder = new StringBuilder();
		// The header is written before the try block, so it is present even when a later property
		// read throws.
		stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 4));
		try
		{
			if (exception != null)
			{
				// Both branches append exactly one line, so a null or empty message still yields a
				// line, just without message text.
				if (!string.IsNullOrEmpty(exception.Message))
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 4) + exception.Message);
				}
				else
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 4));
				}
				// When there is no target site, ?. yields null and the concatenation appends only
				// the prefix.
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 4) + exception.TargetSite?.ToString());
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 4) + exception.ErrorCode);
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 4) + exception.Status);
				// Stack frames are passed to AppendStackFrames only at Summary; other levels skip
				// them.
				if (level == DetailLevel.Summary)
				{
					AppendStackFrames(ref stringBuilder, exception.StackTrace, level);
				}
				// Inner exception text follows the stack output; if producing it throws, the catch
				// below records that message.
				stringBuilder.Append(FormatInnerException(exception.InnerException));
			}
			else
			{
				// A null exception produces just this line after the header.
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 4));
			}
		}
		catch (Exception ex)
		{
			// The partially built text is kept, and the failure message is added after it.
			stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 4) + ex.Message);
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Shortcut that always formats at DetailLevel.Summary.
	/// </summary>
	public static string FormatException(Exception exception, string context)
	{
		return FormatExceptionCore(exception, context, DetailLevel.Summary);
	}

	private static string FormatExceptionCore(Exception exception, string context, DetailLevel level)
	{
		// Forwards all arguments unchanged.
		return FormatExceptionDetails(exception, context, level);
	}

	public static string FormatExceptionDetails(Exception exception, string context, DetailLevel level)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 6));
		try
		{
			if (level == DetailLevel.Summary && context != null)
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 6) + context);
			}
			if (exception != null)
			{
				if (!string.IsNullOrEmpty(exception.Message))
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 6) + exception.Message);
				}
				else
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 6));
				}
				// Records the runtime type, for example System.ArgumentNullException for a
				// null-argument error.
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 6) + exception.GetType()?.ToString());
				if (level == DetailLevel.Summary)
				{
					if (exception.TargetSite != null)
					{
						// The declaring-type line is left out when the target site has no
						// declaring type or that type has no full name, but the target site line
						// is still written.
						if (exception.TargetSite.DeclaringType != null && exception.TargetSite.DeclaringType.FullName != null)
						{
							stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 6) + exception.TargetSite.DeclaringType.FullName);
						}
						stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 6) + exception.TargetSite?.ToString());
					}
					AppendStackTraceLines(ref stringBuilder, exception.StackTrace);
				}
				stringBuilder.Append(FormatInnerException(exception.InnerException));
			}
			else
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 6));
			}
		}
		catch (Exception ex)
		{
			stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 6) + ex.Message);
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Same message, target site, stack and inner-exception steps as the other formatters, followed
	/// by a closing block.
	/// </summary>
	private static string FormatTargetInvocation(TargetInvocationException exception, string context, DetailLevel level)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17));
		try
		{
			if (exception != null)
			{
				if (!string.IsNullOrEmpty(exception.Message))
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17) + exception.Message);
				}
				else
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17));
				}
				if (exception.TargetSite != null)
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17) + exception.TargetSite?.ToString());
				}
				if (level == DetailLevel.Summary)
				{
					AppendStackFrames(ref stringBuilder, exception.StackTrace, level);
				}
				stringBuilder.Append(FormatInnerException(exception.InnerException));
			}
			else
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17));
			}
		}
		catch (Exception ex)
		{
			stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17) + ex.Message);
		}
		// The closing block (blank line, text line, blank line) sits after the try/catch, so it is
		// written even when formatting failed.
		stringBuilder.AppendLine();
		stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17));
		stringBuilder.AppendLine();
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Writes the context at Summary, then the Demanded, Action, FirstPermissionThatFailed and
	/// Method values of the security exception.
	/// </summary>
	private static string FormatSecurityException(SecurityException exception, string context, DetailLevel level)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 0));
		try
		{
			if (level == DetailLevel.Summary && context != null)
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 0) + context);
				// A blank line separates the context from the exception details.
				stringBuilder.AppendLine();
			}
			if (exception != null)
			{
				if (!string.IsNullOrEmpty(exception.Message))
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 0) + exception.Message);
				}
				else
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 0));
				}
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 0) + exception.Demanded?.ToString());
				// Action is an enum value and cannot be null, so it needs no ?. guard.
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 0) + exception.Action.ToString());
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 0) + exception.FirstPermissionThatFailed?.ToString());
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 0) + exception.Method?.ToString());
				if (level == DetailLevel.Summary)
				{
					AppendStackFrames(ref stringBuilder, exception.StackTrace, level);
				}
				stringBuilder.Append(FormatInnerException(exception.InnerException));
			}
			else
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 0));
				stringBuilder.AppendLine();
			}
		}
		catch (Exception ex)
		{
			stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 0) + ex.Message);
		}
		// Every result ends with a blank line, including the null and error paths.
		stringBuilder.AppendLine();
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Writes the message, target site and parameter name, then the stack frames (Summary only) and
	/// the inner exception.
	/// </summary>
	private static string FormatArgumentNull(ArgumentNullException exception, string context, DetailLevel level)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 16));
		try
		{
			if (exception != null)
			{
				if (!string.IsNullOrEmpty(exception.Message))
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 16) + exception.Message);
				}
				else
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 16));
				}
				// Reading TargetSite has its own try, so a failure there writes a fallback line
				// and the parameter name is still reported.
				try
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 16) + exception.TargetSite?.ToString());
				}
				catch
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 16));
				}
				// A null or empty ParamName still produces one line, without the name.
				if (!string.IsNullOrEmpty(exception.ParamName))
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 16) + exception.ParamName);
				}
				else
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 16));
				}
				if (level == DetailLevel.Summary)
				{
					AppendStackFrames(ref stringBuilder, exception.StackTrace, level);
				}
				stringBuilder.Append(FormatInnerException(exception.InnerException));
			}
			else
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 16));
			}
		}
		catch (Exception ex)
		{
			stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 16) + ex.Message);
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Shortcut that passes the exception and context to FormatArgumentError at
	/// DetailLevel.Summary.
	/// </summary>
	public static string FormatArgument(ArgumentException exception, string context)
	{
		return FormatArgumentError(exception, context, DetailLevel.Summary);
	}
}
