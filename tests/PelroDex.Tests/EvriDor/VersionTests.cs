/*
 * Checks version handling. Versions compare component by component, with missing components
 * counting as zero. The shared ApiVersion is matched against specs using >=, <, ranges,
 * comma-separated alternatives and empty text, and MIVATIXFeedName's availability is decided by
 * its spec.
 */
using EvriDor;
using EvriDor.DataModel;
using Xunit;

namespace PelroDex.Tests.EvriDor
{
    public class VersionTests
    {
        [Theory]
        [InlineData("7.0", "7.0.0", 0)]
        [InlineData("5.1.27", "5.2", -1)]
        [InlineData("10.0", "9.9", 1)]
        [InlineData("7.0.1", "7.0", 1)]
        public void VersionNumbersCompareByComponent(string a, string b, int expected)
        {
            Assert.Equal(expected, MIVATIXUtility.VersionNumberCompare(a, b));
        }

        [Theory]
        [InlineData("6.0.0", ">=7", false)]
        [InlineData("7.0.0", ">=7", true)]
        [InlineData("6.0.0", "<7", true)]
        [InlineData("5.9", "5.1.27-6.0", true)]
        [InlineData("6.0.1", "5.1.27-6.0", false)]
        [InlineData("7.2", "<6.0,>=7.0", true)]
        [InlineData("6.0.0", "", true)]
        public void SpecificationsMatchTheServerVersion(string server, string spec, bool expected)
        {
            MIVATIXUtility.ApiVersion = server;

            Assert.Equal(expected, MIVATIXUtility.MatchesVersionSpecification(spec));
        }

        [Fact]
        public void FeedNameTakesColumnAndConstraintByName()
        {
            MIVATIXUtility.ApiVersion = "6.0.0";

            // Server 6.0.0 fails >=7, so the newer name is unavailable while the <7 one is
            // available.
            var newer = new MIVATIXFeedName(column: "p_ac_fk", constraints: ">=7");
            var older = new MIVATIXFeedName("p_ac_fk", "<7");

            Assert.Equal("p_ac_fk", newer.FeedName);
            Assert.False(newer.AvailableForFeed);
            Assert.True(older.AvailableForFeed);
        }
    }
}
