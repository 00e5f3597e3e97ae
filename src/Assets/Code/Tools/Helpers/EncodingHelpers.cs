using System;
using System.Globalization;

namespace SpaceCraft
{
    // Turns a numeric id (a Steam id) into a short code that players can share, and back.
    public static class EncodingHelpers
    {
        public static string Encode(ulong value)
        {
            return value.ToString("X", CultureInfo.InvariantCulture);
        }

        public static ulong Decode(string code)
        {
            return ulong.Parse(code.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
