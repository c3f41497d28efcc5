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
    }
}
