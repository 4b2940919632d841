/*
 * Checks series navigation and display. It covers the back/forward history of SeriesTools, parsing
 * a query string into values, WiegerSeriesContext deciding when to rebuild, and the howell.xsl
 * stylesheet that turns Howell series XML into linked HTML. The history is static, so its state
 * carries over between tests in the same run.
 */
using SolriLix.Series;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using Xunit;

namespace SolriLix.Tests
{
    public class SeriesTests
    {
        [Fact]
        public void SeriesHistory_IgnoresRepeats_GoesBackAndForward_DropsForwardOnNewQuery()
        {
            Assert.Null(SeriesTools.GoBack());
            SeriesTools.AddToHistory("type=phon858");
            // The frame shows a series twice on first show (App.ShowViewSeriesAsync, then Loaded).
            SeriesTools.AddToHistory("type=phon858");
            SeriesTools.AddToHistory("type=etym177");
            SeriesTools.AddToHistory("type=kangxi214");

            Assert.Equal("type=etym177", SeriesTools.GoBack());
            Assert.Equal("type=phon858", SeriesTools.GoBack());
            Assert.Null(SeriesTools.GoBack());
            Assert.Equal("type=etym177", SeriesTools.GoForward());

            // Adding a query from the middle drops kangxi214 from the forward side, and the new
            // query becomes current after etym177.
            SeriesTools.AddToHistory("type=howell_series&c=仁");
            Assert.Null(SeriesTools.GoForward());
            Assert.Equal("type=etym177", SeriesTools.GoBack());
        }

        [Fact]
        public void GetValues_SkipsPairsWithoutEquals_LastKeyWins()
        {
            // The Series button restores an empty LastSeries after a null query was saved.
            Assert.Empty(SeriesTools.GetValues(""));

            // Pairs split on &, keys and values are trimmed, c without = is skipped, and the
            // second type overwrites the first.
            var values = SeriesTools.GetValues("type=phon858&c&type=wieger_series& c = 仁 ");
            Assert.Equal(2, values.Count);
            Assert.Equal("wieger_series", values["type"]);
            Assert.Equal("仁", values["c"]);
        }

        [Fact]
        public void WiegerSeriesContext_RebuildsOnlyWhenTheQueryChanges()
        {
            var context = new WiegerSeriesContext();

            // A list never given a query has nothing to build.
            Assert.True(context.IsValidData(null));
            Assert.False(context.IsValidData("type=wieger_series&c=仁"));
            context.Update("type=wieger_series&c=仁");
            Assert.True(context.IsValidData("type=wieger_series&c=仁"));
            // Any change to the query, even one extra pair, makes the data invalid again.
            Assert.False(context.IsValidData("type=wieger_series&c=仁&mode=etym"));
        }

        [Fact]
        public void HowellStylesheet_LinksEachCharacterAndItsSeries()
        {
            var transform = new XslCompiledTransform();
            // The stylesheet is read from Shared/Html under the test output folder, so it has to
            // be there after the build.
            transform.Load(Path.Combine(System.AppContext.BaseDirectory, "Shared", "Html", "howell.xsl"));
            string xml = "<howell><c w='仁' link='app://show_series?type=howell_series&amp;c=仁'><p p='12'/><s s='3'/></c><c w='人' link='app://show_word?w=人'/></howell>";

            var sb = new StringBuilder();
            transform.Transform(new XPathDocument(new StringReader(xml)), XmlWriter.Create(sb, transform.OutputSettings));
            string html = sb.ToString();

            // The HTML output escapes the characters of links; the pages unescape what they get.
            Assert.Contains("href=\"app://show_series?type=howell_series&amp;c=%E4%BB%81\"", html);
            Assert.Contains(">仁</a>", html);
            // The p and s child attributes become phonosem and semantic links.
            Assert.Contains("href=\"app://show_series?type=howell_series&amp;phonosem=12\"", html);
            Assert.Contains("href=\"app://show_series?type=howell_series&amp;semantic=3\"", html);
            Assert.Contains("href=\"app://show_word?w=%E4%BA%BA\"", html);
        }
    }
}
