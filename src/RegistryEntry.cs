/// <summary>
///     Two values read from a module's registry key.
/// </summary>
public class RegistryEntry
{
    private string moduleName;
    private string moduleRoot;

    /// <summary>
    ///     First value read.
    /// </summary>
    public string c;

    /// <summary>
    ///     Second value read.
    /// </summary>
    public string d;

    public RegistryEntry(string moduleName, string moduleRoot)
    {
        this.moduleName = moduleName;
        this.moduleRoot = moduleRoot;
    }

    /// <summary>
    ///     Module name.
    /// </summary>
    public string e() { return this.moduleName; }

    /// <summary>
    ///     Module root.
    /// </summary>
    public string b() { return this.moduleRoot; }

    /// <summary>
    ///     True when a value was read.
    /// </summary>
    public bool a() { return this.c != null || this.d != null; }
}
