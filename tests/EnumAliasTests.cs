/*
 * Checks the enum alias helpers against a private sample enum: GetAlias picks an alias by index,
 * the first when none is given, and GetCollection lists the enum's values in declaration order.
 */
using System.Linq;
using EnumAlias;
using Xunit;

namespace Tests
{
    public class EnumAliasTests
    {
        private enum Sample
        {
            [Alias("first", "second")] Named,
            /// <summary>
            /// An alias of only whitespace counts as none, so GetAlias gives the member name
            /// instead.
            /// </summary>
            [Alias(" ")] Blank,
            Plain,
        }

        [Fact]
        public void GetAliasGivesTheAliasAtTheIndex()
        {
            Assert.Equal("first", Sample.Named.GetAlias());
            Assert.Equal("second", Sample.Named.GetAlias(1));
        }

        [Fact]
        public void GetAliasFallsBackToTheMemberName()
        {
            Assert.Equal("Named", Sample.Named.GetAlias(2));
            Assert.Equal("Blank", Sample.Blank.GetAlias());
            Assert.Equal("Plain", Sample.Plain.GetAlias());
            // A value that no member has comes back as its number.
            Assert.Equal("7", ((Sample)7).GetAlias());
        }

        [Fact]
        public void GetCollectionListsTheValuesInOrder()
        {
            Assert.Equal(new[] { Sample.Named, Sample.Blank, Sample.Plain }, EnumAliasHelper.GetCollection<Sample>().ToArray());
        }
    }
}
