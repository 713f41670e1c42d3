/// <summary>
///     A key with its value.
/// </summary>
public class NamedValue
{
    string key;
    string value;

    /// <summary>
    ///     Key.
    /// </summary>
    public string Key { get { return this.key; } private set { this.key = value; } }

    /// <summary>
    ///     Value.
    /// </summary>
    public string Value { get { return this.value; } private set { this.value = value; } }

    /// <summary>
    ///     Constructor.
    /// </summary>
    public NamedValue(string key, string value)
    {
        this.Key = key;
        this.Value = value;
    }
}
