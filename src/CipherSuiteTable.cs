/*
 * Maps cipher suite names to numeric ids and sorts names into three named groups. All of it rests
 * on arrays that the static constructor fills once, before any member is used. FindCipherSuiteId
 * walks the Suites table, trimming the input and matching names without regard to case, and
 * returns -1 when nothing matches or anything throws. The three IsXxxSuiteName checks run the same
 * case-insensitive linear scan over their own name arrays but do not trim. IsEcdsaSuite tests an
 * id, such as one returned by FindCipherSuiteId, against two fixed values.
 */
using System;
using System.Security;
using System.ServiceModel.Security;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

public static class CipherSuiteTable {
  /// <summary>
  /// Pairs of id and name, listed with ids in ascending order and closed by a null slot that lookup
  /// skips. The field is not readonly, but nothing here assigns it outside the static constructor.
  /// </summary>
  private static CipherSuiteEntry[] Suites;
  /// <summary>
  /// Readonly only stops the field itself from being reassigned. Outside code can still overwrite
  /// elements of this public array, and that changes what IsWeakSuiteName reports.
  /// </summary>
  public static readonly string[] WeakSuiteNames;

  /// <summary>
  /// Like the other two name arrays, this one ends in a null element. Every caller's name is
  /// checked to be non-empty first, and a case-insensitive compare of a non-null string against
  /// null is never zero, so that slot never matches.
  /// </summary>
  private static readonly string[] FallbackSuiteNames;

  private static readonly string[] LegacySuiteNames;

  /// <summary>
  /// Returns the id of the first table entry whose name equals the input, ignoring case and
  /// surrounding whitespace.
  /// </summary>
  public static int FindCipherSuiteId(string name) {
    // The not-found result. It stays in place when the input is null or empty, when no entry
    // matches, and when an exception is swallowed by the catch below.
    int id = -1;
    // Any exception thrown by GetName or GetId in the loop is swallowed, and the method returns
    // -1. Id is assigned only immediately before the break, so a throw can never leave a partial
    // result.
    try {
      if (string.IsNullOrEmpty(name)) {
        return id;
      }
      // Trimming lets a padded name such as " X " match here. The IsXxxSuiteName methods do not
      // trim, so the same padded string returns false there.
      name = name.Trim();
      name = name.ToUpperInvariant();
      CipherSuiteEntry[] suites = Suites;
      for (int i = 0; i < suites.Length; i++) {
        CipherSuiteEntry entry = suites[i];
        // The table's last slot is null. Without this skip, a name with no match would reach that
        // slot, and GetName would throw. The result would still be -1, but only because the catch
        // absorbs the error.
        if (entry == null) {
          continue;
        }
        // The compare ignores case and uses the current culture. Because of the break, the entry
        // nearest the start of the array wins if two entries share a name.
        if (string.Compare(entry.GetName(), name, true) == 0) {
          id = entry.GetId();
          break;
        }
      }
    } catch {
    }
    return id;
  }

  /// <summary>
  /// Reports whether the name equals one of WeakSuiteNames, ignoring case. Null or empty input
  /// returns false without scanning.
  /// </summary>
  public static bool IsWeakSuiteName(string name) {
    if (string.IsNullOrEmpty(name)) {
      return false;
    }
    // The scan is linear and stops at the first hit. The name is compared exactly as given, so
    // leading or trailing spaces prevent a match.
    string[] names = WeakSuiteNames;
    for (int i = 0; i < names.Length; i++) {
      if (string.Compare(name, names[i], true) == 0) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Same scan as IsWeakSuiteName, run over FallbackSuiteNames. A name can belong to more than one
  /// of the three groups, since the checks are independent.
  /// </summary>
  public static bool IsFallbackSuiteName(string name) {
    if (string.IsNullOrEmpty(name)) {
      return false;
    }
    string[] names = FallbackSuiteNames;
    for (int i = 0; i < names.Length; i++) {
      if (string.Compare(name, names[i], true) == 0) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Same scan again, over LegacySuiteNames. Null or empty input and untrimmed input behave as in
  /// the other two checks.
  /// </summary>
  public static bool IsLegacySuiteName(string name) {
    if (string.IsNullOrEmpty(name)) {
      return false;
    }
    string[] names = LegacySuiteNames;
    for (int i = 0; i < names.Length; i++) {
      if (string.Compare(name, names[i], true) == 0) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Both ids appear in the Suites table, so FindCipherSuiteId can return either of them. An input
  /// of -1 (not found) or any other id gives false.
  /// </summary>
  public static bool IsEcdsaSuite(int id) {
    return id == 49162 || id == 49196;
  }

  /// <summary>
  /// Runs once, before the first access to any static member. That guarantees every lookup above
  /// sees filled arrays and never a null field.
  /// </summary>
  static CipherSuiteTable() {
    // This one key is passed to every UnscrambleLiteral call below, so the id table and all three
    // name groups are built the same way.
    int key = 3;
    // The table holds 113 entries followed by null. Lookup is linear by name, so the order of
    // entries matters only when two entries share a name. A new entry needs a unique name, or
    // FindCipherSuiteId will keep returning the earlier id.
    Suites = new CipherSuiteEntry[] {
      new CipherSuiteEntry(0, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(1, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(2, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(3, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(4, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(5, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(6, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(9, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(10, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(12, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(13, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(15, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(16, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(18, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(19, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(21, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(22, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(44, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(45, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(46, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(47, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(48, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(50, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(51, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(53, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(54, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(55, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(56, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(57, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(59, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(60, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(61, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(62, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(63, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(64, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(103, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(104, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(105, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(106, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(107, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(156, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(157, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(158, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(159, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(160, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(161, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(162, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(163, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(164, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(165, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(168, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(169, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(170, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(171, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(172, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(173, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(174, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(175, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(176, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(177, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(178, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(179, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(180, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(181, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(182, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(183, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(184, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(185, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(4865, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(4866, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(4867, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(4868, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(4869, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49153, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49154, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49155, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49156, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49157, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49158, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49159, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49160, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49161, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49162, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49163, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49164, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49165, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49166, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49167, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49168, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49169, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49170, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49171, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49172, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49187, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49188, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49189, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49190, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49191, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49192, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49193, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49194, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49195, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49196, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49197, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49198, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49199, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49200, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49201, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(49202, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(52392, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(52393, PingClient.UnscrambleLiteral("", key)),
      new CipherSuiteEntry(52394, PingClient.UnscrambleLiteral("", key)),
      null
    };
    // Twelve names followed by the terminating null. A new name goes before the null, and any
    // position works because IsWeakSuiteName scans the whole array.
    WeakSuiteNames = new string[] {
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      null
    };
    // Five names followed by the terminating null that IsFallbackSuiteName passes over without a
    // match.
    FallbackSuiteNames = new string[] {
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      null
    };
    // Eleven names followed by the terminating null that IsLegacySuiteName passes over without a
    // match.
    LegacySuiteNames = new string[] {
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      PingClient.UnscrambleLiteral("", key),
      null
    };
  }
}
