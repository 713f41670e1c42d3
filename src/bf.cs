using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32;

/// <summary>
///     User-account control and the elevation of this process.
/// </summary>
public static class bf
{
    /// <summary>
    ///     Elevation type of a process token.
    /// </summary>
    public enum lg
    {
        Default = 1,
        Full = 2,
        Limited = 3
    }

    private const int TokenElevationType = 18;
    private const int TokenElevation = 20;

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool GetTokenInformation(IntPtr token, int informationClass, out int information, int length, out int returnLength);

    /// <summary>
    ///     True when the operating system has user-account control at all (Windows Vista on).
    /// </summary>
    public static bool e()
    {
        OperatingSystem os = Environment.OSVersion;
        return os.Platform == PlatformID.Win32NT && os.Version.Major >= 6;
    }

    /// <summary>
    ///     True when user-account control is on.
    /// </summary>
    public static bool d()
    {
        object value = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Policies\\System", "EnableLUA", 0);
        return value is int && (int)value != 0;
    }

    /// <summary>
    ///     True when this process runs elevated; throws where the token cannot be read.
    /// </summary>
    public static bool c()
    {
        return QueryToken(TokenElevation) != 0;
    }

    /// <summary>
    ///     Elevation type of this process; throws where the token cannot be read.
    /// </summary>
    public static lg b()
    {
        return (lg)QueryToken(TokenElevationType);
    }

    /// <summary>
    ///     Text of the elevation type.
    /// </summary>
    public static string a(lg type)
    {
        return type.ToString();
    }

    private static int QueryToken(int informationClass)
    {
        int information;
        int returnLength;
        if (!GetTokenInformation(WindowsIdentity.GetCurrent().Token, informationClass, out information, sizeof(int), out returnLength))
            throw new InvalidOperationException("GetTokenInformation failed: " + Marshal.GetLastWin32Error());
        return information;
    }
}
