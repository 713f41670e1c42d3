/// <summary>
///     A check that collects its results first and prints them afterwards.
/// </summary>
public interface IHandler
{
    void Initialize();

    void Release();
}
