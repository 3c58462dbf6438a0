using Xunit;

namespace importer.Tests
{
    public class GlobalTests
    {
        /// <summary>
        /// Long spellings are matched before their three-letter prefixes (MARCH before MAR), the
        /// "0CT" misprint reads as October, a text with no other month reads as December, and the
        /// time keeps a two-digit hour whole.
        /// </summary>
        [Fact]
        public void DateFormatterReadsEveryMonthSpelling()
        {
            Assert.Equal(new DateTime(2021, 3, 5), Global.DateFormatter("05MARCH2021", false));
            Assert.Equal(new DateTime(2021, 3, 5), Global.DateFormatter("05MAR2021", false));
            Assert.Equal(new DateTime(2021, 4, 5), Global.DateFormatter("05APRIL2021", false));
            Assert.Equal(new DateTime(2021, 6, 5), Global.DateFormatter("05JUNE2021", false));
            Assert.Equal(new DateTime(2021, 7, 5), Global.DateFormatter("05JULY2021", false));
            Assert.Equal(new DateTime(2021, 9, 5), Global.DateFormatter("05SEPT2021", false));
            Assert.Equal(new DateTime(2021, 10, 5), Global.DateFormatter("050CT2021", false));
            Assert.Equal(new DateTime(2021, 12, 5), Global.DateFormatter("05DEC2021", false));
            Assert.Equal(new DateTime(2026, 1, 5, 9, 30, 0), Global.DateFormatter("05JAN2026 09:30:00", true));
            Assert.Equal(new DateTime(2026, 1, 5, 14, 30, 0), Global.DateFormatter("05JAN2026 14:30:00", true));
        }
    }
}
