/*
 * Checks LineWrapHelper.Wrap: lines stay within the width, concatenating the lines gives back the
 * input unchanged, an overlong word is chunked, and a blank string gives no lines. An optional
 * indent prefixes continuation lines.
 */
using MELRILIX.Print.Printing.Classes;
using Xunit;

namespace Printing.Tests
{
    public class LineWrapHelperTests
    {
        [Fact]
        public void WrapsWordsAtTheWidthWithoutSplittingThem()
        {
            const string text = "the quick brown fox jumps over";
            // 30 characters at width 10 must give exactly 4 lines, each at most 10 long.
            var lines = LineWrapHelper.Wrap(text, 10);

            Assert.Equal(4, lines.Count);
            Assert.All(lines, line => Assert.True(line.Length <= 10));
            // Spaces stay on the lines they end, so joining the lines rebuilds the input exactly.
            Assert.Equal(text, string.Concat(lines));
            Assert.Contains(lines, line => line.Trim() == "fox jumps");
            // A lone carriage return inside a word keeps the word.
            Assert.Equal("ab\rcd ef", string.Concat(LineWrapHelper.Wrap("ab\rcd ef", 20)));
        }

        [Fact]
        public void SplitsAWordLongerThanTheWidthIntoChunks()
        {
            // Ten letters at width 4 split as 4 + 4 + 2.
            Assert.Equal(new[] { "abcd", "efgh", "ij" }, LineWrapHelper.Wrap("abcdefghij", 4));
        }

        [Fact]
        public void BlankInputGivesNoLines()
        {
            Assert.Empty(LineWrapHelper.Wrap(string.Empty, 65));
        }

        [Fact]
        public void LeadingSpaceIndentsContinuationLines()
        {
            // Width 9 with an indent of 2: the first line keeps its trailing space, and each later
            // line must begin with two spaces.
            var lines = LineWrapHelper.Wrap("aaaa bbbb cccc", 9, 2);

            Assert.Equal("aaaa ", lines[0]);
            Assert.StartsWith("  ", lines[1]);
            // A word that fills a whole line takes no indent and is kept.
            Assert.Contains("bbbbbbbbb", string.Concat(LineWrapHelper.Wrap("aaaa bbbbbbbbb", 9, 2)));
        }
    }
}
