/// <summary>
///     Texts of RegistryValueWriter's dialogs.
/// </summary>
internal static class Messages
{
    /// <summary>
    /// Block1 takes {0} and {1}, and Block2, Block3 and Block10 take {0}; the first three end in
    /// CRLF so they stack as lines, while Block10 has no line end.
    /// </summary>
    internal const string WriteRegistryValueBlock1 = "Hive:  {0} ({1} view)\r\n";
    internal const string WriteRegistryValueBlock2 = "Key:   {0}\r\n";
    internal const string WriteRegistryValueBlock3 = "Value: {0}\r\n";
    internal const string WriteRegistryValueBlock4 = "This registry value is about to be written:";
    /// <summary>
    /// Closing parenthesis plus CRLF, matching the open parenthesis that ends MessageBox3 and
    /// MessageBoxBlock2.
    /// </summary>
    internal const string WriteRegistryValueBlock5 = ")\r\n";
    internal const string WriteRegistryValueBlock6 = "It corrects the setting that the report line names.";
    /// <summary>
    /// The C# escape stands for one backslash character.
    /// </summary>
    internal const string WriteRegistryValueBlock7 = "\\";
    internal const string WriteRegistryValueBlock8 = " : ";
    internal const string WriteRegistryValueBlock9 = "Press OK to write it, or Cancel to leave the registry as it is.";
    internal const string WriteRegistryValueBlock10 = "Data:  {0} (DWORD)";
    /// <summary>
    /// Four view words, the last for a view that is none of the other three.
    /// </summary>
    internal const string WriteRegistryValueBlock11 = "64-bit";
    internal const string WriteRegistryValueBlock12 = "32-bit";
    internal const string WriteRegistryValueBlock13 = "default";
    internal const string WriteRegistryValueBlock14 = "unknown";
    /// <summary>
    /// The seven predefined registry hives, spelled as Windows names them.
    /// </summary>
    internal const string WriteRegistryValueBlock15 = "HKEY_CLASSES_ROOT";
    internal const string WriteRegistryValueBlock16 = "HKEY_CURRENT_CONFIG";
    internal const string WriteRegistryValueBlock17 = "HKEY_CURRENT_USER";
    internal const string WriteRegistryValueBlock18 = "HKEY_DYN_DATA";
    internal const string WriteRegistryValueBlock19 = "HKEY_LOCAL_MACHINE";
    internal const string WriteRegistryValueBlock20 = "HKEY_PERFORMANCE_DATA";
    internal const string WriteRegistryValueBlock21 = "HKEY_USERS";
    internal const string WriteRegistryValueMessageBox2 = "Write Registry Value";
    internal const string WriteRegistryValueMessageBox3 = "The registry value could not be written (";
    internal const string WriteRegistryValueMessageBox4 = "The registry value was written.";
    internal const string WriteRegistryValueMessageBoxBlock1 = "Registry Error";
    internal const string WriteRegistryValueMessageBoxBlock2 = "Registry value not written (";
    /// <summary>
    /// Exception1 and Exception3 end in a space so a name can follow directly; Exception2 starts
    /// with a space and closes the sentence.
    /// </summary>
    internal const string WriteRegistryValueException1 = "Could not open the registry hive ";
    internal const string WriteRegistryValueException2 = " view.";
    internal const string WriteRegistryValueException3 = "Could not create or open the registry key ";
}
