using GALMENIX;
using Xunit;

namespace GALMENIX.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void A_new_texts_file_name_from_its_first_characters_keeps_no_line_break_or_tab()
        {
            // The editor names a new text after its first 10 characters, which may hold a paragraph mark.
            Assert.Equal("Dear Ann  Hi", ClsUtils.sharedInstance.getValidefilename("Dear Ann\r\nHi"));
            Assert.Equal("a b c", ClsUtils.sharedInstance.getValidefilename("a\tb\rc"));
        }

        [Fact]
        public void The_editor_starts_from_the_stored_font_and_size()
        {
            SettingsRepository.sharedInstance.FontName = "Arial";
            SettingsRepository.sharedInstance.FontSize = "22";

            DXRichEditorViewModel editor = new DXRichEditorViewModel();

            Assert.Equal("Arial", editor.FontNameVal);
            Assert.Equal(22, editor.FontSizeVal);
        }

        [Fact]
        public void A_pdf_page_keeps_the_first_text_told_for_it_until_another_document_opens()
        {
            DXPDFViewModel pdf = new DXPDFViewModel();
            pdf.OpenFilePath = "a.pdf";
            pdf.AllPages = 2;
            // The viewer tells page 1's text while the page number is still 0.
            pdf.FileContent = "A one.";
            pdf.FileContent = "Later text.";
            pdf.CurPage = 2;
            pdf.FileContent = "A two.";
            Assert.Equal("A one.", pdf.FileContents[1]);

            // A document with as many pages leaves the page count as it was.
            pdf.OpenFilePath = "b.pdf";
            pdf.CurPage = 0;
            pdf.FileContent = "B one.";
            pdf.CurPage = 2;
            pdf.FileContent = "B two.";
            Assert.Equal(new[] { "", "B one.", "B two." }, pdf.FileContents);
        }
    }
}
