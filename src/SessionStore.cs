using System.Collections;

/// <summary>
///     The checks that report lines offer, by id.
/// </summary>
public static class SessionStore
{
    private static readonly ArrayList checks = new ArrayList();

    /// <summary>
    ///     Keeps the check; its id is logged as the source of the line that offers it.
    /// </summary>
    public static int Register(ValidityCheck check)
    {
        lock (checks)
        {
            return checks.Add(check);
        }
    }

    /// <summary>
    ///     The check of the id, or null.
    /// </summary>
    public static ValidityCheck Find(int id)
    {
        lock (checks)
        {
            return id >= 0 && id < checks.Count ? (ValidityCheck)checks[id] : null;
        }
    }
}
