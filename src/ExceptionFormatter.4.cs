/*
 * Builds multi-line text reports for FileLoadException, InvalidDataException and WebException, and
 * fills the static lookup tables of this partial class. Each describer starts a StringBuilder with
 * a label from PingClient.UnscrambleLiteral, handles a null exception or missing message, then
 * appends the message, the target site and fields specific to the exception type. It adds stack
 * frames through AppendStackFrames only when the level is Summary, and ends with
 * FormatInnerException on the inner exception. Errors raised inside the try blocks do not leave
 * the describers; the text built up to that point is returned.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

public static partial class ExceptionFormatter
{
	/// <summary>
	/// Sets how much a describer writes; in these methods only Summary makes a describer call
	/// AppendStackFrames, so Full leaves out stack frames.
	/// </summary>
	public enum DetailLevel
	{
		Full,
		Summary
	}

	/// <summary>
	/// Runs once, before the class is first used: it builds two primary and eleven secondary
	/// TagFilter entries, five header labels and two name labels, and sets IsLoaded to false.
	/// </summary>
	static ExceptionFormatter()
	{
		PrimaryEntries = new TagFilter[2]
		{
			new TagFilter("msepdk_index_en_2005.pdf"),
			new TagFilter("msepdk_utility_en_2005.pdf")
		};
		SecondaryEntries = new TagFilter[11]
		{
			new TagFilter("FactoryBar.png"),
			new TagFilter("MiddleBar.png"),
			new TagFilter("RightBar.png"),
			new TagFilter("SmileLogo.png", "SmileLogo.png"),
			new TagFilter("b_org.gif"),
			new TagFilter("bottom_bar1.gif"),
			new TagFilter("bottom_bar2.gif"),
			new TagFilter("bottom_bar3.gif"),
			new TagFilter("bottom_bar4.gif"),
			new TagFilter("bottom_bar5.gif"),
			new TagFilter("bottom_bar6.gif")
		};
		HeaderLabels = new string[5] { "back.gif", "done.gif", "next.gif", "a.htm", "custom.htm" };
		NameLabels = new string[2] { "bkg-left.jpg", "bkg-right.jpg" };
		IsLoaded = false;
	}

	/// <summary>
	/// The context argument is not read. Output order is header, message, file name, fusion log,
	/// target site, optional stack frames, then inner-exception text; each optional line is skipped
	/// when its property is null, and a null message stops the report after one fallback line.
	/// </summary>
	public static string DescribeFileLoadException(FileLoadException exception, string context, DetailLevel level)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 8));
		try
		{
			if (exception == null)
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 8));
			}
			else if (exception.Message == null)
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 8));
			}
			else
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 8) + exception.Message);
				if (exception.FileName != null)
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 8) + exception.FileName);
				}
				if (exception.FusionLog != null)
				{
					stringBuilder.Append(PingClient.UnscrambleLiteral("", 8) + exception.FusionLog);
					stringBuilder.AppendLine();
				}
				if (exception.TargetSite != null)
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 8) + ((exception.TargetSite != null) ? exception.TargetSite.ToString() : null));
				}
				if (level == DetailLevel.Summary)
				{
					AppendStackFrames(ref stringBuilder, exception.StackTrace, level);
				}
				stringBuilder.Append(FormatInnerException(exception.InnerException));
			}
		}
		catch
		{
		}
		// The empty catch swallows any failure, so the result may hold only the lines appended
		// before it.
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Follows the same steps as DescribeFileLoadException but has no file-name or fusion-log
	/// lines; context is ignored here too.
	/// </summary>
	public static string DescribeInvalidData(InvalidDataException exception, string context, DetailLevel level)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 9));
		try
		{
			if (exception == null)
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 9));
			}
			else if (exception.Message == null)
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 9));
			}
			else
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 9) + exception.Message);
				if (exception.TargetSite != null)
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 9) + ((exception.TargetSite != null) ? exception.TargetSite.ToString() : null));
				}
				if (level == DetailLevel.Summary)
				{
					AppendStackFrames(ref stringBuilder, exception.StackTrace, level);
				}
				stringBuilder.Append(FormatInnerException(exception.InnerException));
			}
		}
		catch
		{
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Fixes the level to Summary, so every web report asks AppendStackFrames for stack frames.
	/// </summary>
	public static string DescribeWebException(WebException exception, string context)
	{
		return DescribeWebExceptionDetail(exception, context, DetailLevel.Summary);
	}

	private static string DescribeWebExceptionDetail(WebException exception, string context, DetailLevel level)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17));
		try
		{
			if (exception == null)
			{
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17));
			}
			else
			{
				// An empty message is treated like a null one here, but unlike the other
				// describers the report still goes on to the target site and status.
				if (!string.IsNullOrEmpty(exception.Message))
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17) + exception.Message);
				}
				else
				{
					stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17));
				}
				// If TargetSite is null, the concatenation adds nothing after the label.
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17) + ((exception.TargetSite != null) ? exception.TargetSite.ToString() : null));
				stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17) + exception.Status.ToString());
				if (level == DetailLevel.Summary)
				{
					AppendStackFrames(ref stringBuilder, exception.StackTrace, level);
				}
				if (exception.Response != null)
				{
					try
					{
						// The response is first read as HttpWebResponse; if the cast or a property
						// read throws, the catch retries it as FtpWebResponse. If that fails too,
						// no more response lines are added, but any lines already appended stay.
						HttpWebResponse httpWebResponse = (HttpWebResponse)exception.Response;
						stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17) + httpWebResponse.Server);
						if (httpWebResponse.ResponseUri != null && httpWebResponse.ResponseUri.AbsoluteUri != null)
						{
							stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17) + httpWebResponse.ResponseUri.AbsoluteUri);
						}
						// Writes the status name next to its number, for example NotFound with
						// 404.
						int num = (int)httpWebResponse.StatusCode;
						stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17) + httpWebResponse.StatusCode.ToString() + PingClient.UnscrambleLiteral("", 17) + num.ToString() + PingClient.UnscrambleLiteral("", 17));
					}
					catch
					{
						try
						{
							FtpWebResponse ftpWebResponse = (FtpWebResponse)exception.Response;
							if (ftpWebResponse.ResponseUri != null && ftpWebResponse.ResponseUri.AbsoluteUri != null)
							{
								stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17) + ftpWebResponse.ResponseUri.AbsoluteUri);
							}
							int num = (int)ftpWebResponse.StatusCode;
							stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17) + ftpWebResponse.StatusCode.ToString() + PingClient.UnscrambleLiteral("", 17) + num.ToString() + PingClient.UnscrambleLiteral("", 17));
						}
						catch
						{
						}
					}
				}
				stringBuilder.Append(FormatInnerException(exception.InnerException));
			}
		}
		catch (Exception ex)
		{
			// Unlike the other describers, an unexpected error here is written at the end of the
			// text instead of being dropped silently.
			stringBuilder.AppendLine(PingClient.UnscrambleLiteral("", 17) + ex.Message);
		}
		return stringBuilder.ToString();
	}
}
