/*
 * Reports a display name for the framework the entry assembly targets, and caches the first
 * non-empty result in a static field. ReadFrameworkName scans the entry assembly's attributes for
 * TargetFrameworkAttribute. If none yields a name, or any step throws, it uses a value from
 * PingClient.UnscrambleLiteral instead.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using System.Runtime.Versioning;
using Console = System.Console;
using Math = System.Math;

public static class FrameworkNameProvider
{
  private static string frameworkName;

  public static string GetFrameworkName()
  {
    return ReadFrameworkName();
  }

  public static string ReadFrameworkName()
  {
    if (!string.IsNullOrEmpty(frameworkName))
      return frameworkName;
    try
    {
      foreach (object current in Assembly.GetEntryAssembly().GetCustomAttributes(true))
      {
        if (current == null)
          continue;
        Type type = current.GetType();
        // An exact type match is required, so a subclass of TargetFrameworkAttribute is skipped,
        // and if several match, the last one wins.
        if (type == typeof(TargetFrameworkAttribute))
        {
          frameworkName = ((TargetFrameworkAttribute)current).FrameworkDisplayName;
        }
      }
    }
    catch
    {
    }
    if (string.IsNullOrEmpty(frameworkName))
      frameworkName = PingClient.UnscrambleLiteral("", 9);
    return frameworkName;
  }
}
