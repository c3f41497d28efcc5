/*
 * Turns a Word or RTF file into plain text. OfficeExtraer chooses how. If a program exists at
 * exePath, it is run for any file and its standard output is returned. Otherwise the extension
 * chooses the reader: .docx is read through its Open XML paragraphs, .rtf is converted to HTML and
 * stripped, and .doc is decoded from its compound-file streams through the piece table. Any other
 * extension gives "".
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using OpenMcdf;

namespace ClassLibraryDocToTxt
{
    /// <summary>
    /// Plain text of Word (.doc, .docx) and RTF files. The extractor program that the caller names does the work
    /// where it is there; without it the formats are read here.
    /// </summary>
    public class ClsDocUtils
    {
        public static ClsDocUtils Instance { get; } = new ClsDocUtils();

        public string OfficeExtraer(string exePath, string file)
        {
            if (File.Exists(exePath))
                return RunExtractor(exePath, file);
            switch (Path.GetExtension(file).ToLower())
            {
                case ".docx": return DocxText(file);
                case ".rtf": return RtfText(file);
                case ".doc": return DocText(file);
            }
            return "";
        }

        // The program writes the text to its standard output.
        string RunExtractor(string exePath, string file)
        {
            // The path is quoted so that a name with spaces reaches the program as one argument.
            ProcessStartInfo psi = new ProcessStartInfo(exePath, "\"" + file + "\"");
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = true;
            psi.StandardOutputEncoding = Encoding.UTF8;
            using (Process p = Process.Start(psi))
            {
                // The output is read to the end before waiting. Otherwise a program with more
                // output than the pipe holds would block, waiting for a reader.
                string text = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return text;
            }
        }

        // One line a paragraph, tables included.
        string DocxText(string file)
        {
            StringBuilder sb = new StringBuilder();
            using (WordprocessingDocument doc = WordprocessingDocument.Open(file, false))
                foreach (Paragraph p in doc.MainDocumentPart.Document.Body.Descendants<Paragraph>())
                    sb.AppendLine(p.InnerText);
            return sb.ToString();
        }

        // RtfPipe turns the RTF into HTML; paragraphs become lines.
        string RtfText(string file)
        {
            string html = RtfPipe.Rtf.ToHtml(File.ReadAllText(file));
            // Breaks and paragraph ends become newlines before the tags are removed, or the lines
            // would run together.
            html = Regex.Replace(html, @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
            // Entities are decoded only after the tags are gone, so an escaped "<" in the text is
            // not taken for a tag.
            return WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""));
        }

        // Word 97-2003: the main text through the piece table (Clx) in the table stream.
        string DocText(string file)
        {
            byte[] wd, table;
            using (RootStorage root = RootStorage.OpenRead(file))
            {
                wd = ReadAll(root.OpenStream("WordDocument"));
                bool oneTable = (BitConverter.ToUInt16(wd, 0x0A) & 0x0200) != 0;
                table = ReadAll(root.OpenStream(oneTable ? "1Table" : "0Table"));
            }
            int ccpText = BitConverter.ToInt32(wd, 0x4C);
            int pos = BitConverter.ToInt32(wd, 0x01A2);
            // Each skipped entry is one type byte, a two-byte size, and that many bytes.
            while (table[pos] == 0x01)                       // Prc entries come before the Pcdt
                pos += 3 + BitConverter.ToInt16(table, pos + 1);
            // The size at pos+1 covers n+1 four-byte positions and n eight-byte descriptors, which
            // is 4 + 12n bytes. For example, a size of 28 gives n = 2, with positions at pos+5 and
            // descriptors at pos+17.
            int n = (BitConverter.ToInt32(table, pos + 1) - 4) / 12;
            int cps = pos + 5, pcds = cps + (n + 1) * 4;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < n && sb.Length < ccpText; i++)
            {
                int cp = BitConverter.ToInt32(table, cps + i * 4);
                int count = BitConverter.ToInt32(table, cps + i * 4 + 4) - cp;
                uint fc = BitConverter.ToUInt32(table, pcds + i * 8 + 2);
                // With this bit set, the piece holds one byte per character in code page 1252, at
                // half the masked offset. Without it, the piece holds two bytes per character at
                // fc.
                if ((fc & 0x40000000) != 0)
                    sb.Append(Encoding.GetEncoding(1252).GetString(wd, (int)(fc & 0x3FFFFFFF) / 2, count));
                else
                    sb.Append(Encoding.Unicode.GetString(wd, (int)fc, count * 2));
            }
            // The last piece appended can carry sb past ccpText, so the result is cut back to that
            // length.
            string text = sb.ToString(0, Math.Min(ccpText, sb.Length));
            text = Regex.Replace(text, "\x13[^\x14\x15]*\x14?|\x15", "");   // field codes out, field results kept
            text = text.Replace('\r', '\n').Replace('\x0B', '\n').Replace('\x0C', '\n').Replace('\x07', '\t');
            // The remaining control characters are removed, keeping the tabs and newlines made
            // above.
            return Regex.Replace(text, "[\x00-\x08\x0E-\x1F]", "");
        }

        static byte[] ReadAll(Stream s)
        {
            using (s)
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
