using System;
using System.Management;
using Microsoft.Win32;

/// <summary>
///     Describes the operating system.
/// </summary>
public static class OsInfo
{
    public static string GetOsVersionString()
    {
        return Environment.OSVersion.VersionString;
    }

    /// <summary>
    ///     Product name from the registry, empty where it has none.
    /// </summary>
    public static string GetProductName()
    {
        try
        {
            return (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ProductName", "") ?? "";
        }
        catch (Exception)
        {
            return "";
        }
    }

    /// <summary>
    ///     The operating system's caption and version from WMI, or why WMI could not tell.
    /// </summary>
    public static string QueryWmiValues()
    {
        try
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption, Version FROM Win32_OperatingSystem"))
            {
                string text = "";
                foreach (ManagementBaseObject item in searcher.Get())
                    text += item["Caption"] + " " + item["Version"];
                return text;
            }
        }
        catch (Exception ex)
        {
            return "WMI: " + ex.Message;
        }
    }
}
