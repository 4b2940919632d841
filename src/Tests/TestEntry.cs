/*
 * A word row in a test, with its Chinese text, ids, S, N, T and sort key, plus two brushes chosen
 * from S.
 */
using System;
using System.Windows.Media;

namespace SolriLix.Tests
{
    public class TestEntry : IndexEntry
    {
        public string Chinese { get; set; }
        public int S { get; set; }
        public int N { get; set; }
        public DateTime T { get; set; }
        public string Ids { get; set; }
        public int Sort { get; set; }

        public Brush ColorChinese { get; set; }
        public Brush ColorLine { get; set; }

        public TestEntry() { }

        public TestEntry(string Chinese, string Ids, int[] idsList)
        {
            this.Chinese = Chinese;
            this.Ids = Ids;
        }

        public TestEntry(int S, int N, DateTime T)
        {
            this.S = S;
            this.N = N;
            this.T = T;

            // S of 1 gives text DarkBlue and line LightGray, 2 gives DarkOrange and Gold, and 3
            // gives Red for both. Any other value leaves both brushes null.
            switch (S)
            {
                case 1: ColorChinese = Brushes.DarkBlue; ColorLine = Brushes.LightGray; break;
                case 2: ColorChinese = Brushes.DarkOrange; ColorLine = Brushes.Gold; break;
                case 3: ColorChinese = Brushes.Red; ColorLine = Brushes.Red; break;
            }

            return;
        }

        public void UpdateScore(int S)
        {
            this.S = S;

            // Same mapping as the constructor, except that an S outside 1 to 3 keeps the previous
            // brushes.
            switch (S)
            {
                case 1: ColorChinese = Brushes.DarkBlue; ColorLine = Brushes.LightGray; break;
                case 2: ColorChinese = Brushes.DarkOrange; ColorLine = Brushes.Gold; break;
                case 3: ColorChinese = Brushes.Red; ColorLine = Brushes.Red; break;
            }

            return;
        }
    }
}
