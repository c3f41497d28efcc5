using System.Text;

namespace ClassLibraryString
{
    /// <summary>
    /// Text normalising before speech. Each character is put in its compatibility form (full-width
    /// letters, no-break and other wide spaces), typographic quotes, dashes and the ellipsis become
    /// their plain ASCII sign, and control, format and private-use characters become spaces. Every
    /// character stays one character, so positions in the result are positions in the text that the
    /// highlight maps back to.
    /// </summary>
    public class ClsString
    {
        private static readonly ClsString instance = new ClsString();

        public static ClsString SharedInstance()
        {
            return instance;
        }

        public string getNormalizeStr(string text)
        {
            if (text == null) return null;
            var sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                sb.Append(normalizeChar(c));
            }
            return sb.ToString();
        }

        private static char normalizeChar(char c)
        {
            switch (c)
            {
                case '\r': case '\n': return c;
                case '\u2018': case '\u2019': case '\u201A': case '\u201B': case '\u2032': return '\'';
                case '\u201C': case '\u201D': case '\u201E': case '\u201F': case '\u2033': return '"';
                case '\u2010': case '\u2011': case '\u2012': case '\u2013': case '\u2014': case '\u2015': case '\u2212': return '-';
                case '\u2026': return '.';
                case '\u2022': return ' ';
            }
            if (char.IsSurrogate(c)) return c;
            switch (char.GetUnicodeCategory(c))
            {
                case System.Globalization.UnicodeCategory.Control:
                case System.Globalization.UnicodeCategory.Format:
                case System.Globalization.UnicodeCategory.PrivateUse:
                case System.Globalization.UnicodeCategory.SpaceSeparator:
                case System.Globalization.UnicodeCategory.LineSeparator:
                case System.Globalization.UnicodeCategory.ParagraphSeparator:
                    return ' ';
            }
            string k = c.ToString().Normalize(NormalizationForm.FormKC);
            return k.Length == 1 ? k[0] : c;
        }
    }
}
