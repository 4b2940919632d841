/*
 * Holds, for one test level, the percentages of the level's words scored green, yellow and red.
 * UpdateEntry loads them from a saved report XML at FullPath. The two GetReportScores overloads
 * compute them from the level's word list in App.B, using either App.DicScores or a words
 * document.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SolriLix.Contracts;
using SolriLix.Properties;

namespace SolriLix.Report
{
    public class EntryBase
    {
        #region Properties

        public int Level { get; set; }

        public string FullPath { get; set; }

        public double Green { get; set; }

        public double Yellow { get; set; }

        public double Red { get; set; }

        public bool IsGrade { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Counts behind the percentages; each GetReportScores call resets them to zero.
        /// </summary>
        int m_nGreen;
        int m_nYellow;
        int m_nRed;

        #endregion

        #region Methods

        public EntryBase(int Level, string FullPath, bool IsGrade)
        {
            this.Level = Level;
            this.FullPath = FullPath;
            this.IsGrade = IsGrade;
        }

        /// <summary>
        /// A missing file leaves the values as they were. The element name follows the
        /// traditional-script setting. Every element for this level overwrites the values in turn,
        /// so the last one wins, and a missing attribute keeps the earlier value. Parsing uses the
        /// invariant culture to match what XAttribute writes in ReportTools.
        /// </summary>
        public void UpdateEntry()
        {
            if (!File.Exists(FullPath)) return;

            XDocument Doc = XDocument.Parse(File.ReadAllText(FullPath));
            string ElementName = Settings.Default.IsTraditionalTests ? "hskt" : "hsk";

            foreach (var item in from XElement result in Doc.Descendants(ElementName)
                                 where result.Attribute("level").Value == Level.ToString()
                                 select new
                                 {
                                     t = result.Attribute("t").Value,
                                     green = result.Attribute("green") != null ? result.Attribute("green").Value : null,
                                     yellow = result.Attribute("yellow") != null ? result.Attribute("yellow").Value : null,
                                     red = result.Attribute("red") != null ? result.Attribute("red").Value : null
                                 })
            {
                if (item.green != null)
                    Green = double.Parse(item.green, CultureInfo.InvariantCulture);

                if (item.yellow != null)
                    Yellow = double.Parse(item.yellow, CultureInfo.InvariantCulture);

                if (item.red != null)
                    Red = double.Parse(item.red, CultureInfo.InvariantCulture);
            }
        }
        App App = System.Windows.Application.Current as App;
        /// <summary>
        /// Counts only level words that have a main entry in App.B and a score in DicScores. S
        /// values 1, 2 and 3 map to green, yellow and red; other values count toward none. With 200
        /// level words and 50 green, Green is 100*50/200.0 = 25. The percentages are set only
        /// inside the loop, so if no word counts they keep their earlier values.
        /// </summary>
        public void GetReportScores(bool isTraditional)
        {
            m_nGreen = 0;
            m_nYellow = 0;
            m_nRed = 0;

            HashSet<string> levelWords = (App.B as ITestDictionary).GetListHsk(Level, isTraditional);
            double nEntries = levelWords.Count;
            foreach (string w in levelWords)
                if (App.B.GetIdEntriesMain(w) != null && App.DicScores.ContainsKey(w))
                {
                    switch (App.DicScores[w].S)
                    {
                        case 1: m_nGreen++; break;
                        case 2: m_nYellow++; break;
                        case 3: m_nRed++; break;
                    }

                    Green = 100 * m_nGreen / nEntries;
                    Yellow = 100 * m_nYellow / nEntries;
                    Red = 100 * m_nRed / nEntries;
                }
        }

        /// <summary>
        /// Each "w" element carries the word in its "w" attribute and its score as text in "s".
        /// Words outside the level, or without a main entry, are skipped. The percentages are set
        /// once after the loop. An empty level list makes nEntries 0, which gives NaN.
        /// </summary>
        public void GetReportScores(XDocument docWords, bool isTraditional)
        {
            m_nGreen = 0;
            m_nYellow = 0;
            m_nRed = 0;

            HashSet<string> levelWords = (App.B as ITestDictionary).GetListHsk(Level, isTraditional);
            double nEntries = levelWords.Count;
            foreach (var word in from XElement result in docWords.Descendants("w")
                                 select result)
            {
                string Entry = word.Attribute("w").Value;
                if (!levelWords.Contains(Entry) || App.B.GetIdEntriesMain(Entry) == null)
                    continue;

                switch (word.Attribute("s").Value)
                {
                    case "1": m_nGreen++; break;
                    case "2": m_nYellow++; break;
                    case "3": m_nRed++; break;
                }
            }
            Green = 100 * m_nGreen / nEntries;
            Yellow = 100 * m_nYellow / nEntries;
            Red = 100 * m_nRed / nEntries;
        }
        #endregion
    }
}
