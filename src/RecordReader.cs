using System;
using System.Collections;
using Microsoft.Win32;

/// <summary>
///     Reads the cipher-suite order that the machine is configured with.
/// </summary>
public class RecordReader
{
    private static readonly string LocalKey = "SYSTEM\\CurrentControlSet\\Control\\Cryptography\\Configuration\\Local\\SSL\\00010002";
    private static readonly string PolicyKey = "SOFTWARE\\Policies\\Microsoft\\Cryptography\\Configuration\\SSL\\00010002";

    /// <summary>
    ///     Names of the configured cipher suites: the group policy's order when policy is set, else the local one.
    /// </summary>
    public ArrayList ReadEntries(bool policy)
    {
        ArrayList entries = new ArrayList();
        try
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(policy ? PolicyKey : LocalKey))
            {
                object value = key == null ? null : key.GetValue("Functions");
                string[] names = value as string[] ?? (value == null ? new string[0] : value.ToString().Split(','));
                foreach (string name in names)
                {
                    if (!string.IsNullOrEmpty(name))
                        entries.Add(name.Trim());
                }
            }
        }
        catch
        {
        }
        return entries;
    }
}
