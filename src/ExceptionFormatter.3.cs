/*
 * Turns exceptions into multi-line diagnostic text by appending labelled lines to a StringBuilder,
 * and most formatters here catch their own failures and return the text built so far.
 * FormatUnhandled and FormatTimeout are entry points that write a header, the exception's own
 * details and then its inner exception. FormatException and FormatInnerException both go through
 * FormatExceptionDispatch, which picks a per-type formatter by exact runtime type and passes on a
 * DetailLevel. The top-level call uses Summary while inner exceptions use Full, and
 * AppendStackFrames acts only on Summary, so the per-type formatters shown add stack frames for
 * the outer exception only.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.IdentityModel.Tokens;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.IO;
using System.Security;
using System.Text;
using System.Reflection;

public static partial class ExceptionFormatter
{
	/// <summary>
	/// Builds the report for an AppDomain unhandled-exception event. The outer catch swallows any
	/// error and the method returns whatever was appended before it. For example, a non-Exception
	/// ExceptionObject makes the cast throw InvalidCastException, which leaves only the header
	/// line.
	/// </summary>
	public static string FormatUnhandled(UnhandledExceptionEventArgs unhandledExceptionEventArgs)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 14));
		try
		{
			// A null ExceptionObject casts to null without throwing and takes the first branch
			// below.
			Exception ex = (Exception)unhandledExceptionEventArgs.ExceptionObject;
			if (ex == null)
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 14));
			}
			else if (ex.Message == null)
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 14));
			}
			else
			{
				bool formatted = false;
				try
				{
					// FormatException runs before any heading lines are appended. If it throws,
					// nothing partial is left, and the fallback below writes the type, message and
					// stack trace instead.
					string details = FormatException(ex);
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 14));
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 14));
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 14));
					stringBuilder.Append(details);
					formatted = true;
				}
				catch
				{
				}
				if (!formatted)
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 14) + ex.GetType());
					if (ex.Message != null)
					{
						stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 14) + ex.Message);
					}
					if (ex.StackTrace != null)
					{
						AppendStackTraceLines(ref stringBuilder, ex.StackTrace);
					}
				}
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 14));
				// The inner exception is appended on both paths. A null InnerException yields an
				// empty string from the dispatcher, so no check is needed here.
				stringBuilder.Append(FormatInnerException(ex.InnerException));
			}
		}
		catch
		{
		}
		return stringBuilder.ToString();
	}

	public static string FormatTimeoutDetailed(TimeoutException ex, string s)
	{
		return FormatTimeout(ex);
	}

	/// <summary>
	/// Formats a TimeoutException directly instead of through the dispatcher, which would send it
	/// to FormatExceptionCore. A null argument or a null message each writes one fixed line after
	/// the header and no inner exception.
	/// </summary>
	public static string FormatTimeout(TimeoutException timeoutException)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 9));
		try
		{
			if (timeoutException == null)
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 9));
			}
			else if (timeoutException.Message != null)
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 9) + timeoutException.Message);
				AppendStackTraceLines(ref stringBuilder, timeoutException.StackTrace);
				stringBuilder.Append(FormatInnerException(timeoutException.InnerException));
			}
			else
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 9));
			}
		}
		catch
		{
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Used for inner exceptions, always with DetailLevel.Full, so formatters that gate stack
	/// output on Summary leave out stack frames for inner exceptions. A null argument returns an
	/// empty string.
	/// </summary>
	private static string FormatInnerException(Exception exception)
	{
		return FormatExceptionDispatch(exception, null, DetailLevel.Full);
	}

	/// <summary>
	/// Top-level entry into the dispatcher at DetailLevel.Summary.
	/// </summary>
	public static string FormatException(Exception exception)
	{
		return FormatExceptionDispatch(exception, null, DetailLevel.Summary);
	}

	private static string FormatExceptionDispatch(Exception exception, string s, DetailLevel detailLevel)
	{
		if (exception == null)
		{
			return "";
		}
		// An empty s is folded into null so that the per-type formatters need only a null test.
		if (string.IsNullOrEmpty(s))
		{
			s = null;
		}
		// Matching compares exact runtime types, not inheritance, so the order of the tests does
		// not change the result. An ArgumentOutOfRangeException, for instance, is not equal to
		// typeof(ArgumentException), so it passes every test and reaches FormatExceptionCore at
		// the end. Several listed types are also sent to FormatExceptionCore, the same handler as
		// the fall-through.
		Type type = exception.GetType();
		if (type == typeof(FileNotFoundException))
		{
			return FormatFileNotFound((FileNotFoundException)exception, s, detailLevel);
		}
		if (type == typeof(FileLoadException))
		{
			return DescribeFileLoadException((FileLoadException)exception, s, detailLevel);
		}
		if (type == typeof(InvalidDataException))
		{
			return DescribeInvalidData((InvalidDataException)exception, s, detailLevel);
		}
		if (type == typeof(ArgumentNullException))
		{
			return FormatArgumentNull((ArgumentNullException)exception, s, detailLevel);
		}
		if (type == typeof(ArgumentException))
		{
			return FormatArgumentError((ArgumentException)exception, s, detailLevel);
		}
		if (type == typeof(InvalidOperationException))
		{
			return FormatInvalidOperationDetail((InvalidOperationException)exception, s, detailLevel);
		}
		if (type == typeof(NotSupportedException))
		{
			return FormatNotSupportedError((NotSupportedException)exception, s, detailLevel);
		}
		if (type == typeof(MemberAccessException))
		{
			return FormatMemberAccessError((MemberAccessException)exception, s, detailLevel);
		}
		if (type == typeof(TargetInvocationException))
		{
			return FormatTargetInvocation((TargetInvocationException)exception, s, detailLevel);
		}
		if (type == typeof(SocketException))
		{
			return FormatExceptionCore(exception, s, detailLevel);
		}
		if (type == typeof(WebException))
		{
			return DescribeWebExceptionDetail((WebException)exception, s, detailLevel);
		}
		if (type == typeof(HttpListenerException))
		{
			return FormatExceptionCore(exception, s, detailLevel);
		}
		if (type == typeof(CryptographicException))
		{
			return FormatExceptionCore(exception, s, detailLevel);
		}
		if (type == typeof(SecurityException))
		{
			return FormatSecurityException((SecurityException)exception, s, detailLevel);
		}
		if (type == typeof(FaultException))
		{
			return FormatExceptionCore(exception, s, detailLevel);
		}
		if (type == typeof(ProtocolException))
		{
			return FormatExceptionCore(exception, s, detailLevel);
		}
		if (type == typeof(CommunicationException))
		{
			return FormatExceptionCore(exception, s, detailLevel);
		}
		if (type == typeof(ActionNotSupportedException))
		{
			return FormatExceptionCore(exception, s, detailLevel);
		}
		if (type == typeof(EndpointNotFoundException))
		{
			return FormatExceptionCore(exception, s, detailLevel);
		}
		if (type == typeof(TimeoutException))
		{
			return FormatExceptionCore(exception, s, detailLevel);
		}
		if (type == typeof(AddressAlreadyInUseException))
		{
			return FormatExceptionCore(exception, s, detailLevel);
		}
		if (type == typeof(SecurityNegotiationException))
		{
			return FormatExceptionCore(exception, s, detailLevel);
		}
		if (type == typeof(SecurityTokenValidationException))
		{
			return FormatExceptionCore(exception, s, detailLevel);
		}
		return FormatExceptionCore(exception, s, detailLevel);
	}

	/// <summary>
	/// Adds stack lines only when detailLevel is Summary. With Full, the builder is left unchanged.
	/// </summary>
	private static void AppendStackFrames(ref StringBuilder stringBuilder, string s, DetailLevel detailLevel)
	{
		if (detailLevel == DetailLevel.Summary)
		{
			AppendStackTraceLines(ref stringBuilder, s);
		}
	}

	private static void AppendStackTraceLines(ref StringBuilder stringBuilder, string s)
	{
	}

	/// <summary>
	/// Writes the header, then the message, file name, fusion log and target site, each only when
	/// non-null. After those come stack frames for Summary and finally the inner exception at Full.
	/// If reading any of these properties throws, the outer catch keeps the lines already written.
	/// </summary>
	public static string FormatFileNotFound(FileNotFoundException fileNotFoundException, string s, DetailLevel detailLevel)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 2));
		try
		{
			if (fileNotFoundException == null)
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 2));
			}
			else if (fileNotFoundException.Message == null)
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 2));
			}
			else
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 2) + fileNotFoundException.Message);
				if (fileNotFoundException.FileName != null)
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 2) + fileNotFoundException.FileName);
				}
				if (fileNotFoundException.FusionLog != null)
				{
					// Append followed by AppendLine ends the fusion log text with a line break.
					stringBuilder.Append(PingClient.UnscrambleLiteral("", 2) + fileNotFoundException.FusionLog);
					stringBuilder.AppendLine();
				}
				if (fileNotFoundException.TargetSite != null)
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 2) + fileNotFoundException.TargetSite);
				}
				if (detailLevel == DetailLevel.Summary)
				{
					AppendStackFrames(ref stringBuilder, fileNotFoundException.StackTrace, detailLevel);
				}
				stringBuilder.Append(FormatInnerException(fileNotFoundException.InnerException));
			}
		}
		catch
		{
		}
		return stringBuilder.ToString();
	}
}
