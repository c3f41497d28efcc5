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
    }
}
