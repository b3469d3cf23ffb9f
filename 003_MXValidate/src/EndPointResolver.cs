using System.Globalization;

/// <summary>
/// Shared settings of the end point lookups.
/// </summary>
internal class EndPointResolver
{
    /// <summary>
    /// The culture host names are compared in; host names are ASCII, so the invariant culture.
    /// </summary>
    public static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

    private EndPointResolver()
    {
    }
}

/// <summary>
/// Stand-in for the decryptor of the library's hidden strings: it hands its argument back
/// unchanged, so the encoded literals stay as they are.
/// </summary>
internal class StringDecryptor
{
    public static string Decrypt(string value)
    {
        return value;
    }

    private StringDecryptor()
    {
    }
}
