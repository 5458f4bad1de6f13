internal static class j
{
    internal static long cb()
    {
        return 0L;
    }
}
