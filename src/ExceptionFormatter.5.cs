/*
 * Turns exceptions into report text and maps failed service calls to ErrorCode2 values. The
 * formatting methods pass their exception, context and DetailLevel to FormatExceptionDetails. They
 * add only a parameter line for argument errors, or fix the level at Summary for the short
 * invalid-operation form. MapException first checks the whole exception for transient or retryable
 * errors, then walks the inner-exception chain one message at a time.
 */
using System;
using System.Threading;

public static partial class ExceptionFormatter
{
	public static TagFilter[] PrimaryEntries;

	public static TagFilter[] SecondaryEntries;

	public static string[] HeaderLabels;

	public static string[] NameLabels;

	public static bool IsLoaded;

	public static string FormatThreadException(ThreadExceptionEventArgs threadExceptionEventArgs)
	{
		// A missing event or exception gives empty text rather than throwing.
		if (threadExceptionEventArgs == null || threadExceptionEventArgs.Exception == null)
		{
			return "";
		}
		return FormatException(threadExceptionEventArgs.Exception);
	}

	/// <summary>
	/// Maps a failed service call to its error code: a transient or retryable error is a timeout, a
	/// marked message a failure, else the category that the messages of the exception chain name.
	/// </summary>
	public static ErrorCode2 MapException(Exception exception)
	{
		// Starting value kept when no message in the chain is marked or parsed; for example, a
		// plain TimeoutException whose messages match nothing still maps to Timeout.
		ErrorCode2 type = exception is TimeoutException ? ErrorCode2.Timeout : ErrorCode2.Failed;
		if (IsTransientError(exception) || IsRetryableError(exception))
		{
			return ErrorCode2.Timeout;
		}
		// The depth bounds how many InnerException steps are taken, so the walk stops after that
		// many messages even if the chain goes on.
		for (int depth = InnerExceptionDepth(exception); depth > 0; depth--, exception = exception.InnerException)
		{
			string message = exception.Message ?? "";
			// A marked message at any depth wins over a category found deeper.
			if (IsPrimaryMarked(message) || IsSecondaryMarked(message))
			{
				return ErrorCode2.Failure;
			}
			// type goes by reference, so the result is whatever TryParseCategory left in it; the
			// first message it accepts ends the walk.
			if (TryParseCategory(message, ref type))
			{
				break;
			}
		}
		return type;
	}

	public static string FormatInvalidOperationError(InvalidOperationException exception, string context)
	{
		return FormatInvalidOperationDetail(exception, context, DetailLevel.Summary);
	}

	public static string FormatArgumentError(ArgumentException exception, string context, DetailLevel level)
	{
		string text = FormatExceptionDetails(exception, context, level);
		if (exception != null && !string.IsNullOrEmpty(exception.ParamName))
		{
			// Appended after the common details, indented two spaces, and only when the exception
			// names its parameter.
			text += "  Parameter: " + exception.ParamName + Environment.NewLine;
		}
		return text;
	}

	public static string FormatInvalidOperationDetail(InvalidOperationException exception, string context, DetailLevel level)
	{
		return FormatExceptionDetails(exception, context, level);
	}

	public static string FormatNotSupportedError(NotSupportedException exception, string context, DetailLevel level)
	{
		return FormatExceptionDetails(exception, context, level);
	}

	public static string FormatMemberAccessError(MemberAccessException exception, string context, DetailLevel level)
	{
		return FormatExceptionDetails(exception, context, level);
	}
}
