/// <summary>
/// Exposes Get, which always returns the constant zero as a long.
/// </summary>
internal static class KeyStamp
{
    internal static long Get()
    {
        return 0L;
    }
}
