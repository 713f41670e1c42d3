/*
 * Turns exceptions into multi-line text reports and sorts exception messages into ErrorCode2
 * categories by testing them for text returned by PingClient.UnscrambleLiteral. The public Format
 * methods fix the detail level at DetailLevel.Summary and hand off to private formatters that
 * append to one StringBuilder. The checks share one pattern: compare the message against literals,
 * and for two of them also require the machine's user domain name to match.
 */
using System;
using System.Text;
using ComponentPro.Net;

public static partial class ExceptionFormatter
{
	/// <summary>
	/// Counts the exception itself plus every exception below it in the InnerException chain; null
	/// gives 0, and an exception with one inner exception gives 2.
	/// </summary>
	private static int InnerExceptionDepth(Exception ex)
	{
		int level = 0;

		while (ex != null)
		{
			level++; ex = ex.InnerException;
		}

		return level;
	}

	/// <summary>
	/// Tests the literals in order and only the first match sets type; message must be non-null
	/// because Contains is called on it directly.
	/// </summary>
	private static bool TryParseCategory(string message, ref ErrorCode2 type)
	{
		ErrorCode2 original = type;
		if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.ge;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.gf;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.gg;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.gh;
			// The category first becomes gh, then changes to gw when a clock built from the
			// current local time reports IsInRange, which also stores that clock's report in
			// AppSettings.Heading.
			DualZoneClock clock = new DualZoneClock(DateTime.Now);
			if (clock.IsInRange())
			{
				type = ErrorCode2.gw;
				AppSettings.Heading = clock.GetReport();
			}
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7))
			&& message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			// Reached only when the message contains both literals of this condition and none of
			// the earlier ones.
			type = ErrorCode2.gi;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.gj;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.gk;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.gl;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.gm;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.gn;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.go;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.gp;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.gq;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.gr;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.gs;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.gt;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.gu;
		}
		else if (message.Contains(PingClient.UnscrambleLiteral("", 7)))
		{
			type = ErrorCode2.gv;
		}
		// Returns true only when type changed, so a match that assigns the value type already held
		// still returns false.
		return type != original;
	}

	private static bool IsPrimaryMarked(string message)
	{
		// Requires exactly two matches: three or more returns false here, unlike
		// IsSecondaryMarked.
		return TagFilter.CountMatches(message, PrimaryEntries) == 2;
	}

	private static bool IsSecondaryMarked(string message)
	{
		// Any count of two or more matches passes.
		return TagFilter.CountMatches(message, SecondaryEntries) >= 2;
	}

	private static bool IsTransientError(Exception exception)
	{
		if (exception == null || exception.Message == null)
		{
			return false;
		}
		// The message must contain this literal and, below, at least one of two others.
		if (!exception.Message.Contains(PingClient.UnscrambleLiteral("", 12)))
		{
			return false;
		}
		if (!exception.Message.Contains(PingClient.UnscrambleLiteral("", 12))
			&& !exception.Message.Contains(PingClient.UnscrambleLiteral("", 12)))
		{
			return false;
		}
		// The comparison ignores case, so "LabTest" also satisfies it.
		return String.Compare(Environment.UserDomainName, "labtest", true) == 0;
	}

	private static bool IsRetryableError(Exception exception)
	{
		if (exception == null || exception.Message == null)
		{
			return false;
		}
		// The message passes if it contains any one of these three literals.
		if (!exception.Message.Contains(PingClient.UnscrambleLiteral("", 5))
			&& !exception.Message.Contains(PingClient.UnscrambleLiteral("", 5))
			&& !exception.Message.Contains(PingClient.UnscrambleLiteral("", 5)))
		{
			return false;
		}
		return String.Compare(Environment.UserDomainName, "labtest", true) == 0;
	}

	#region Formatting Exception

	/// <summary>
	/// Create exception filled with all exception data.
	/// </summary>
	/// <param name="exception">Exception to format.</param>
	/// <param name="title">Title of exception (like 'Master Exception').</param>
	/// <returns>Formated exception.</returns>
	public static string FormatIcmpError(
	  IcmpException exception,
	  string title)
	{
		return FormatIcmpDetails(exception, title, DetailLevel.Summary);
	}

	/// <summary>
	/// Creates exception filled with all exception data.
	/// </summary>
	/// <param name="exception">Exception to format.</param>
	/// <param name="title">Title of exception (like 'Master Exception').</param>
	/// <param name="level">Level of detail.</param>
	/// <returns>Formated exception.</returns>
	private static string FormatIcmpDetails(
	  IcmpException exception,
	  string title,
	  DetailLevel level)
	{
		// Every path returns this builder's text, including the null-input and caught-failure
		// paths.
		StringBuilder bulder = new StringBuilder();
		bulder.AppendLine(PingClient.UnscrambleLiteral("", 0));

		try
		{
			if (exception == null)
			{
				bulder.AppendLine("  Null : nothing to process");
				// A null exception yields only the header line and this note.
				return bulder.ToString();
			}

			// A null or empty message is replaced by a line from UnscrambleLiteral rather than
			// skipped.
			if (!string.IsNullOrEmpty(exception.Message))
				bulder.AppendLine("  Message    : " + exception.Message);
			else
				bulder.AppendLine(PingClient.UnscrambleLiteral("", 0));

			// When TargetSite is null the label is written with nothing after it.
			bulder.AppendLine("  Method   : " + (exception.TargetSite == null ? null : exception.TargetSite.ToString()));
			bulder.AppendLine("  Code     : " + exception.Status.ToString());

			// Each entry of exception.Data gets its own key/value line after a separator line.
			if (exception.Data != null && exception.Data.Count > 0)
			{
				bulder.AppendLine(PingClient.UnscrambleLiteral("", 0));
				foreach (System.Collections.DictionaryEntry de in exception.Data)
				{
					bulder.AppendFormat("  Extra Data [{0}]: {1}", de.Key, de.Value);
					bulder.AppendLine();
				}
			}

			// Stack frames are added only at Summary level, which is the level FormatIcmpError
			// passes.
			if (level == DetailLevel.Summary)
			{
				AppendStackFrames(ref bulder, exception.StackTrace, level);
			}

			if (exception.InnerException != null)
			{
				// The inner exception is formatted separately with a null title and appended after
				// the outer exception's lines.
				bulder.Append(FormatException(exception.InnerException, (string)null));
			}
		}
		catch (Exception ex)
		{
			// Any failure while formatting is caught and its message appended, so the lines built
			// before it are still returned.
			bulder.AppendLine("  Critical Exception:  " + ex.Message);
		}

		return bulder.ToString();
	}

	/// <summary>
	/// Create exception filled with all exception data.
	/// </summary>
	/// <param name="exception">Exception to format.</param>
	/// <param name="title">Title of exception (like 'Master Exception').</param>
	/// <returns>Formated exception.</returns>
	public static string FormatProxyError(ProxySocketException exception, string title)
	{
		// Delegates with the detail level fixed at DetailLevel.Summary.
		return FormatProxySocketException(exception, title, DetailLevel.Summary);
	}

	#endregion
}
