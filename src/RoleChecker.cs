/*
 * Works out the current Windows user's group membership and platform generation once, and keeps
 * the results in static fields. Initialize reads the current WindowsIdentity, tests four built-in
 * roles and records any exception text. It then compares the OS version with 6.0 to decide the
 * pre-Vista case and derives an elevated-rights flag from both. Last, it fills three platform
 * strings through PingClient.UnscrambleLiteral. Only the four Is* role properties are public, and
 * callers must run Initialize first or read the static constructor's false defaults.
 */
using System;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security;
using ComponentPro.Net;

public static class RoleChecker {
    /// <summary>
    /// Holds the highest role Initialize matched; it stays Unauthorized when no role matches or the
    /// lookup fails.
    /// </summary>
    private static Category category;
    private static System.Boolean isAdministrator;
    private static System.Boolean isPowerUser;
    private static System.Boolean isUser;
    private static System.Boolean isGuest;
    private static System.Boolean isUnauthorized;
    private static System.String errorMessage;
    private static System.Boolean isPreVista;
    private static System.Boolean hasElevatedRights;
    private static System.String platformValue1;
    private static System.String platformValue2;
    private static System.String platformValue3;
    /// <summary>
    /// Set once Initialize has passed the role and version checks, so later calls return at once
    /// without querying the identity again.
    /// </summary>
    private static System.Boolean initialized;

    private static Category CurrentCategory
    {
        set { category = value; }
    }

    public static System.Boolean IsAdministrator
    {
        get { return isAdministrator; }
        private set { isAdministrator = value; }
    }

    public static System.Boolean IsPowerUser
    {
        get { return isPowerUser; }
        private set { isPowerUser = value; }
    }

    public static System.Boolean IsUser
    {
        get { return isUser; }
        private set { isUser = value; }
    }

    public static System.Boolean IsGuest
    {
        get { return isGuest; }
        private set { isGuest = value; }
    }

    private static System.Boolean IsUnauthorized
    {
        set { isUnauthorized = value; }
    }

    private static System.String ErrorMessage
    {
        set { errorMessage = value; }
    }

    private static System.Boolean HasElevatedRights
    {
        set { hasElevatedRights = value; }
    }

    private static System.String PlatformValue1
    {
        set { platformValue1 = value; }
    }

    private static System.String PlatformValue2
    {
        set { platformValue2 = value; }
    }

    private static System.String PlatformValue3
    {
        set { platformValue3 = value; }
    }

    /// <summary>
    /// Sets every flag to false and the category to Unauthorized, so properties read before
    /// Initialize report no role at all.
    /// </summary>
    static RoleChecker()
    {
        ErrorMessage = "";
        CurrentCategory = Category.Unauthorized;
        IsAdministrator = false;
        IsPowerUser = false;
        IsUser = false;
        IsGuest = false;
        IsUnauthorized = false;
        isPreVista = false;
        HasElevatedRights = false;
        PlatformValue1 = "";
        PlatformValue2 = "";
        PlatformValue3 = "";
    }

    public static void Initialize()
    {
        // Key passed to each PingClient.UnscrambleLiteral call at the end of Initialize.
        int literalKey = 18;

        if (initialized)
        {
            return;
        }

        try
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            if (principal == null)
            {
                IsUnauthorized = true;
                CurrentCategory = Category.Unauthorized;
            }
            else
            {
                // The checks run from lowest to highest role and each one overwrites the category,
                // so the last match wins: a user in both Users and Administrators ends with
                // Category.Administrator while IsUser and IsAdministrator are both true.
                if (principal.IsInRole(WindowsBuiltInRole.Guest))
                {
                    IsGuest = true;
                    CurrentCategory = Category.Guest;
                }
                if (principal.IsInRole(WindowsBuiltInRole.User))
                {
                    IsUser = true;
                    CurrentCategory = Category.User;
                }
                if (principal.IsInRole(WindowsBuiltInRole.PowerUser))
                {
                    IsPowerUser = true;
                    CurrentCategory = Category.PowerUser;
                }
                if (principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    IsAdministrator = true;
                    CurrentCategory = Category.Administrator;
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure while reading the identity or testing roles marks the caller
            // unauthorized, but role flags already set before the throw stay true.
            ErrorMessage = ex.Message;
            IsUnauthorized = true;
            CurrentCategory = Category.Unauthorized;
        }

        OperatingSystem os = Environment.OSVersion;
        Version vista = new Version(6, 0, 0, 0);
        if (os.Version != null && os.Version.CompareTo(vista) < 0)
        {
            isPreVista = true;
        }
        else
        {
            isPreVista = false;
        }

        // Power users count as elevated only on pre-Vista systems, and on later versions only
        // administrators do, so a power user on 6.1 gets false.
        if (IsAdministrator || (isPreVista && IsPowerUser))
        {
            HasElevatedRights = true;
        }
        else
        {
            HasElevatedRights = false;
        }

        // Marked before the platform values below are filled in; any later call returns early and
        // skips these assignments too.
        initialized = true;

        // The isPreVista result picks which set of three literals is passed to UnscrambleLiteral
        // for PlatformValue1 to PlatformValue3.
        if (isPreVista)
        {
            PlatformValue1 = PingClient.UnscrambleLiteral("", literalKey);
            PlatformValue2 = PingClient.UnscrambleLiteral("", literalKey);
            PlatformValue3 = PingClient.UnscrambleLiteral("", literalKey);
        }
        else
        {
            PlatformValue1 = PingClient.UnscrambleLiteral("", literalKey);
            PlatformValue2 = PingClient.UnscrambleLiteral("", literalKey);
            PlatformValue3 = PingClient.UnscrambleLiteral("", literalKey);
        }
    }
}
