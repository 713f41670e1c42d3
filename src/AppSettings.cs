using System;

/// <summary>
///     Settings shared by the program's parts.
/// </summary>
public static class AppSettings
{
    /// <summary>
    ///     Heading of the last clock report.
    /// </summary>
    public static string Heading;
}

/// <summary>
///     Constants of the program.
/// </summary>
public static class AppConstants
{
    /// <summary>
    ///     Name that the error dialogs give the program by.
    /// </summary>
    public const string FallbackMarker = "ConnectionTester.exe";
}

/// <summary>
///     An error that ends the program quietly.
/// </summary>
public class ValidationException : Exception
{
}
