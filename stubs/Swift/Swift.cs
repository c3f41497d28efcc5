// Stand-in for the Swift base library (RemObjects Elements): only the members that the program calls.
// The class names are the ones the callers write.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Swift
{
    public static class __Global
    {
        public static void println(string s)
        {
            Console.WriteLine(s);
        }

        /// <summary>The parts of s between the separators, empty parts kept.</summary>
        public static List<string> split(string s, string separator)
        {
            return new List<string>((s ?? "").Split(new[] { separator }, StringSplitOptions.None));
        }
    }

    /// <summary>The String extensions of the base library.</summary>
    public static class __ncf8c5a5b24fd29e62aadf2f9
    {
        /// <summary>The whole string as an integer, or null when it is not one.</summary>
        public static int? toInt(this string s)
        {
            int value;
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
        }

        public static string lowercaseString(this string s)
        {
            return s.ToLowerInvariant();
        }
    }

    public static class Global
    {
        public static int? toInt(string s)
        {
            return s.toInt();
        }
    }
}
