using System;

public class TagFilter
{
    string label;
    string[] tags;
    /// <summary>
    /// Holds the lowercased copies of the tags, built by the constructors; CountMatches reads this
    /// array rather than the tags themselves.
    /// </summary>
    string[] aliases;
    string[] excludes;
    /// <summary>
    /// Holds the lowercased copies of the excludes; in CountMatches any hit from this array rejects
    /// the filter.
    /// </summary>
    string[] includes;
    bool enabled;
    [NonSerialized]
    internal string cacheKey;

    protected void SetLabel(string value)
    {
        this.label = value;
    }

    public string[] GetTags()
    {
        return this.tags;
    }

    private void SetTags(string[] value)
    {
        this.tags = value;
    }

    public string[] GetAliases()
    {
        return this.aliases;
    }

    private void SetAliases(string[] value)
    {
        this.aliases = value;
    }

    public string[] GetExcludes()
    {
        return this.excludes;
    }

    private void SetExcludes(string[] value)
    {
        this.excludes = value;
    }

    public string[] GetIncludes()
    {
        return this.includes;
    }

    private void SetIncludes(string[] value)
    {
        this.includes = value;
    }

    private void SetEnabled(bool value)
    {
        this.enabled = value;
    }

    /// <summary>
    /// A null or empty tag yields no terms, so the filter then requires nothing and, with no
    /// excludes either, counts for any non-empty text.
    /// </summary>
    public TagFilter(string tag)
    {
        this.SetLabel("");
        this.SetTags(TagFilter.ToTermArray(tag));
        this.SetExcludes(TagFilter.ToTermArray(""));
        // The raw arrays must be set first, because the normalized copies are derived from them.
        this.SetAliases(TagFilter.Normalize(this.GetTags()));
        this.SetIncludes(TagFilter.Normalize(this.GetExcludes()));
        this.SetEnabled(true);
    }

    public TagFilter(string tag, string exclude)
    {
        this.SetLabel("");
        this.SetTags(TagFilter.ToTermArray(tag));
        this.SetExcludes(TagFilter.ToTermArray(exclude));
        this.SetAliases(TagFilter.Normalize(this.GetTags()));
        this.SetIncludes(TagFilter.Normalize(this.GetExcludes()));
        this.SetEnabled(true);
    }

    /// <summary>
    /// Null or empty input becomes a zero-length array, not an array holding an empty string.
    /// </summary>
    private static string[] ToTermArray(string term)
    {
        if (string.IsNullOrEmpty(term))
        {
            return new string[0];
        }
        return new string[] { term };
    }

    private static string[] Normalize(string[] terms)
    {
        string[] result = new string[0];
        if (ArrayUtil.IsEmpty(terms))
        {
            return result;
        }
        result = new string[terms.Length];
        for (int i = 0; i < terms.Length; i++)
        {
            result[i] = TagFilter.Normalize(terms[i]);
        }
        return result;
    }

    /// <summary>
    /// Tries invariant lowercasing first, then culture-sensitive lowercasing, and finally keeps the
    /// term unchanged if both throw; null or empty is returned as is.
    /// </summary>
    private static string Normalize(string term)
    {
        string result = term;
        if (string.IsNullOrEmpty(term))
        {
            return result;
        }
        try
        {
            result = term.ToLowerInvariant();
        }
        catch
        {
            try
            {
                result = term.ToLower();
            }
            catch
            {
                result = term;
            }
        }
        return result;
    }

    /// <summary>
    /// Counts the filters whose every normalized tag occurs in the text and none of whose
    /// normalized excludes does; empty text or no filters gives 0.
    /// </summary>
    public static int CountMatches(string text, TagFilter[] filters)
    {
        int result = 0;
        if (string.IsNullOrEmpty(text))
        {
            return result;
        }
        if (filters == null || filters.Length == 0)
        {
            return result;
        }
        // The text is lowercased the same way as the terms, so matching ignores case in practice.
        text = TagFilter.Normalize(text);
        if (string.IsNullOrEmpty(text))
        {
            return result;
        }
        for (int index = 0; index < filters.Length; index++)
        {
            TagFilter filter = filters[index];
            bool flag = true;
            bool flag2 = true;
            string[] array = filter.GetAliases();
            for (int i = 0; i < array.Length; i++)
            {
                // Contains is an ordinal substring test, so the tag "red" also matches "tired".
                if (!text.Contains(array[i]))
                {
                    flag = false;
                    break;
                }
            }
            if (!flag)
            {
                continue;
            }
            array = filter.GetIncludes();
            // Example: tag "Red", exclude "dark", text "Dark Red" becomes "dark red"; "red" is
            // found, but so is "dark", so this filter is not counted.
            for (int i = 0; i < array.Length; i++)
            {
                if (text.Contains(array[i]))
                {
                    flag2 = false;
                    break;
                }
            }
            // flag is already true at this point, so only the exclude result decides.
            if (!flag || !flag2)
            {
                continue;
            }
            result++;
        }
        return result;
    }
}
