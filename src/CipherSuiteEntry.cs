/// <summary>
/// Holds a numeric id and a name, set once by the constructor and only read afterwards.
/// </summary>
public class CipherSuiteEntry {
  private int id;
  private string name;

  public CipherSuiteEntry(int id, string name) {
    this.id = id;
    this.name = name;
  }

  public int GetId() {
    return id;
  }

  public string GetName() {
    return name;
  }
}
