/*
 * Builds each input with a real library and checks the text ClsUtils or BatchConvertManager takes
 * from it. PdfPig writes the PDF and PdfSharp a password-protected copy. The EPUB is a hand-built
 * ZIP, the docx comes from the Open XML SDK, and the Word 97 file is a compound file written with
 * OpenMcdf. The last two tests cover ClsNLP sentence detection and the SpellingHelper prediction
 * lists loaded from the test assembly's folder. Temp files get GUID names and are not removed.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using ClassSpellingHelper;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using OpenMcdf;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace GALMENIX.Tests
{
    /// <summary>Text out of PDF, EPUB, Word and RTF files, sentence detection and word prediction.</summary>
    public class TextLibraryTests
    {
        /// <summary>
        /// The extension is kept exactly as given, so ".RTF" stays in upper case.
        /// </summary>
        static string TempFile(string ext) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ext);

        [Fact]
        public void Pdf_text_comes_page_after_page()
        {
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(UglyToad.PdfPig.Fonts.Standard14Fonts.Standard14Font.Helvetica);
            builder.AddPage(UglyToad.PdfPig.Content.PageSize.A4).AddText("First page here.", 12, new UglyToad.PdfPig.Core.PdfPoint(50, 700), font);
            builder.AddPage(UglyToad.PdfPig.Content.PageSize.A4).AddText("Second page.", 12, new UglyToad.PdfPig.Core.PdfPoint(50, 700), font);
            string path = TempFile(".pdf");
            File.WriteAllBytes(path, builder.Build());

            string text = new ClsUtils().getTextFromPdf(path, "");

            // Line breaks are removed before comparing, so only the page text and its order are
            // checked.
            Assert.Equal("First page here.Second page.", text.Replace("\n", "").Replace("\r", ""));

            // The same file protected by a password reads with that password.
            PdfSharp.Pdf.PdfDocument locked = PdfSharp.Pdf.IO.PdfReader.Open(path, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify);
            locked.SecuritySettings.UserPassword = "secret";
            string lockedPath = TempFile(".pdf");
            locked.Save(lockedPath);

            // The second argument is the password. Without the right one, the encrypted copy's
            // text could not be read.
            text = new ClsUtils().getTextFromPdf(lockedPath, "secret");

            Assert.Equal("First page here.Second page.", text.Replace("\n", "").Replace("\r", ""));
        }

        [Fact]
        public void Epub_text_keeps_the_chapters_words_and_leaves_out_head_and_tags()
        {
            string path = TempFile(".epub");
            using (ZipArchive zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                // mimetype is the first entry and stored uncompressed, as the EPUB container
                // format expects.
                Add(zip, "mimetype", "application/epub+zip");
                Add(zip, "META-INF/container.xml", "<?xml version=\"1.0\"?><container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"book.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>");
                Add(zip, "book.opf", "<?xml version=\"1.0\"?><package xmlns=\"http://www.idpf.org/2007/opf\" version=\"3.0\" unique-identifier=\"id\"><metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:identifier id=\"id\">x</dc:identifier><dc:title>T</dc:title><dc:language>en</dc:language></metadata>"
                    + "<manifest><item id=\"c1\" href=\"c1.xhtml\" media-type=\"application/xhtml+xml\"/><item id=\"c2\" href=\"c2.xhtml\" media-type=\"application/xhtml+xml\"/></manifest><spine><itemref idref=\"c1\"/><itemref idref=\"c2\"/></spine></package>");
                // The head's title and style must not show up. &amp; must become &, and the bold
                // run must join its sentence.
                Add(zip, "c1.xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>Head title</title><style>p{margin:0}</style></head><body><h1>One</h1><p>Tom &amp; Jerry <b>ran</b>.</p></body></html>");
                Add(zip, "c2.xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\"><body><p>Two</p></body></html>");
            }

            string text = new ClsUtils().getTextfromEpub(path);

            // One line per block element: the heading and each paragraph.
            Assert.Equal(new[] { "One", "Tom & Jerry ran.", "Two" }, text.Trim().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }

        static void Add(ZipArchive zip, string name, string text)
        {
            // UTF8Encoding(false) writes no byte order mark, so each entry starts with its first
            // character.
            using (StreamWriter w = new StreamWriter(zip.CreateEntry(name, CompressionLevel.NoCompression).Open(), new UTF8Encoding(false)))
                w.Write(text);
        }

        [Fact]
        public void The_batch_converter_reads_docx_rtf_and_doc_without_the_extractor_program()
        {
            string docx = TempFile(".docx");
            using (WordprocessingDocument doc = WordprocessingDocument.Create(docx, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                doc.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text("Hello "), new W.Text("docx."))), new W.Paragraph(new W.Run(new W.Text("Line two.")))));
            string rtf = TempFile(".RTF");
            // \'e9 is an RTF hex escape that must come out as é, and the {\b ...} group as plain
            // text.
            File.WriteAllText(rtf, @"{\rtf1\ansi{\fonttbl\f0\fswiss Helvetica;}\f0\pard Hello {\b RTF} caf\'e9 &.\par Second line.\par}");
            string word97 = TempFile(".doc");
            // Control characters 0x13, 0x14 and 0x15 mark a field's start, separator and end. Only
            // the field result "doc" may stay. Each \r ends a paragraph and must come out as \n.
            WriteWord97(word97, "Hello \x13 HYPERLINK x \x14" + "doc\x15 file.\rNext.\r");

            BatchConvertManager bcm = BatchConvertManager.sharedInstance;

            Assert.Equal("Hello docx.\nLine two.\n", bcm.getContentFromFile(docx).Replace("\r", ""));
            Assert.Equal("Hello RTF café &.\nSecond line.", bcm.getContentFromFile(rtf).Trim());
            Assert.Equal("Hello doc file.\nNext.\n", bcm.getContentFromFile(word97));
        }

        // A Word 97 file of one piece of 8-bit text: the FIB names the table stream 1Table and its piece table.
        static void WriteWord97(string path, string text)
        {
            // The text sits at 0x400, after room for the FIB.
            byte[] wd = new byte[0x400 + text.Length];
            // Bit 0x0200 of the flags word at 0x0A selects the 1Table stream.
            BitConverter.GetBytes((ushort)0x0200).CopyTo(wd, 0x0A);
            // The main text length in characters, at 0x4C.
            BitConverter.GetBytes(text.Length).CopyTo(wd, 0x4C);
            BitConverter.GetBytes(0).CopyTo(wd, 0x01A2);
            // The Clx starts at offset 0 of the table stream and is 21 bytes long: 1 + 12 + 2 + 4
            // + 2 as written below.
            BitConverter.GetBytes(21).CopyTo(wd, 0x01A6);
            Encoding.GetEncoding(1252).GetBytes(text).CopyTo(wd, 0x400);
            MemoryStream clx = new MemoryStream();
            // 0x02 marks the piece table.
            clx.WriteByte(0x02);
            // 16 bytes of piece table: the character positions 0 and text.Length, then one 8-byte
            // piece descriptor.
            foreach (int v in new[] { 16, 0, text.Length }) clx.Write(BitConverter.GetBytes(v), 0, 4);
            clx.Write(new byte[2], 0, 2);
            // Bit 0x40000000 marks the piece as 8-bit text. For 8-bit text the offset is stored
            // doubled, so 0x400 * 2 points at the text at 0x400.
            clx.Write(BitConverter.GetBytes(0x400 * 2 | 0x40000000), 0, 4);
            clx.Write(new byte[2], 0, 2);
            using (RootStorage root = RootStorage.Create(path))
            {
                using (Stream s = root.CreateStream("WordDocument")) s.Write(wd, 0, wd.Length);
                using (Stream s = root.CreateStream("1Table")) s.Write(clx.ToArray(), 0, (int)clx.Length);
            }
        }

        [Fact]
        public void Sentences_end_at_their_stops_but_not_after_abbreviations_numbers_or_inside_quotes()
        {
            string text = "Dr. Smith paid $3.50 for it. He said \"Stop. Now!\" and left.\nWhy?  Yes.";
            // Initialised before any detection call.
            ClsNLP.initNLP();

            Assert.Equal(new[] { "Dr. Smith paid $3.50 for it.", "He said \"Stop. Now!\" and left.", "Why?", "Yes." }, ClsNLP.DetectStrings(text));
            // The positions are offsets into the original text. The first sentence is 28
            // characters, so the next starts at 29. Why? follows the \n at 59, and Yes. comes
            // after two spaces at 66.
            Assert.Equal(new[] { 0, 29, 60, 66 }, ClsNLP.DetectPos(text));
            Assert.Empty(ClsNLP.DetectStrings(""));
        }

        [Fact]
        public void Word_prediction_proposes_basic_words_first_then_the_full_lists_others_for_the_typed_prefix()
        {
            SpellingHelper helper = SpellingHelper.Instance;
            // LoadWordHelp reads the word lists from this folder, which holds the test assembly.
            helper.AppPath = AppDomain.CurrentDomain.BaseDirectory;
            helper.LoadWordHelp();

            Assert.Equal("what when which who where why while white", helper.GetSpellWordHelper(helper.WordTotalAdBs, helper.g_WordNBas, "Wh", 0, 10, 1));
            Assert.Equal("whatever wheel whenever", helper.GetSpellWordHelper(helper.WordTotalAd, helper.g_WordN, "Wh", 0, 3, 2));
            // The typed prefix is matched regardless of case. Start 1 and count 2 skip "what" and
            // take the next two words.
            Assert.Equal("when which", helper.GetSpellWordHelper(helper.WordTotalAdBs, helper.g_WordNBas, "wh", 1, 2, 1));
            // The typed word itself is no proposal.
            Assert.Equal("they there their then", helper.GetSpellWordHelper(helper.WordTotalAdBs, helper.g_WordNBas, "the", 0, 4, 1));
        }
    }
}
