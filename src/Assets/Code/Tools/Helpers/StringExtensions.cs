namespace SpaceCraft
{
    public static class StringExtensions
    {
        // A hash of the string that is the same on every run and every machine (FNV-1a over the UTF-16 chars),
        // unlike string.GetHashCode which is randomized per process.
        public static int GetStableHashCode(this string text)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in text)
                {
                    hash = (hash ^ (uint)(c & 0xFF)) * 16777619;
                    hash = (hash ^ (uint)(c >> 8)) * 16777619;
                }
                return (int)hash;
            }
        }
    }
}
