using System;

/// <summary>
///     Array helpers.
/// </summary>
public static class ArrayUtil
{
    /// <summary>
    ///     True for null or an array with no items.
    /// </summary>
    public static bool IsEmpty(Array array)
    {
        return GetLength(array) == 0;
    }

    /// <summary>
    ///     Length of the array, 0 for null.
    /// </summary>
    public static int GetLength(Array array)
    {
        return array == null ? 0 : array.Length;
    }
}
