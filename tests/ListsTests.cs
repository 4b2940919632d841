/*
 * Checks NoDiacritics, which strips marks from Latin letters, and the HistoryTools word history
 * with its back and forward moves and its day grouping. HistoryTools keeps its words in static
 * state, so the words added here remain for the rest of the run.
 */
using SolriLix.History;
using SolriLix.Stats;
using Xunit;

namespace SolriLix.Tests
{
    public class ListsTests
    {
        [Theory]
        [InlineData("Nǚ rén", "Nu ren")]
        [InlineData("Éléphant à côté", "Elephant a cote")]
        [InlineData("女人が 𠀀", "女人が 𠀀")]
        public void NoDiacritics_DropsMarksOfLatinLettersOnly(string text, string expected)
        {
            Assert.Equal(expected, new NoDiacritics().ToString(text));
        }

        [Fact]
        public void HistoryTools_NewestFirst_GoBackAndForwardNullAtEnds()
        {
            HistoryTools.AddWord("學", "学");
            HistoryTools.AddWord("書", "书");
            HistoryTools.AddWord("書", "书");

            var words = HistoryTools.GetSortedWords();
            Assert.Equal("书", words[0].Chinese);
            Assert.Equal("学", words[1].Chinese);

            // The word shown twice in a row is one item, and the newest is the current one.
            Assert.Null(HistoryTools.GoForward());
            Assert.Equal("學", HistoryTools.GoBack().Traditional);
            Assert.Equal("书", HistoryTools.GoForward().Simplified);

            // Walks back to the oldest item; from there back stays null and forward works again.
            while (HistoryTools.GoBack() != null) { }
            Assert.Null(HistoryTools.GoBack());
            Assert.NotNull(HistoryTools.GoForward());
        }

        [Theory]
        [InlineData(1, 1)]
        [InlineData(6, 2)]
        [InlineData(7, 3)]
        [InlineData(31, 4)]
        public void HistoryTools_GroupingPeriod(int daysAgo, int period)
        {
            Assert.Equal(period, HistoryTools.GetGroupingPeriod(daysAgo));
        }
    }
}
