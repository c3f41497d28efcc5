using GALMENIX;
using Xunit;

namespace GALMENIX.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void A_library_item_takes_its_format_from_the_lower_cased_extension_and_a_time_when_none_is_given()
        {
            Document doc = Document.CreateDocument("/books/Report.PDF", "Report", "");

            Assert.Equal(".pdf", doc.Format);
            Assert.NotEqual("", doc.UpdataTime);
            Assert.Equal("", Document.CreateDocument("/books/notes", "notes", "x").Format);
        }
    }
}
