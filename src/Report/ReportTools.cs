/*
 * Builds the score report for levels 1 to 6 in both scripts. It writes the report to current.xml
 * and copies it to the file for the current month. It also turns the saved green percentage into
 * the current grade setting.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using SolriLix.Ratings;
using SolriLix.Properties;

namespace SolriLix.Report
{
    public static class ReportTools
    {
        static App App = Application.Current as App;

        public static async Task UpdateScoresAsync()
        {
            // Runs the whole update on a thread-pool thread.
            await Task.Run(() => UpdateScores());
        }

        /// <summary>
        /// A fresh EntryBase for each script keeps the simplified values from carrying over into
        /// the traditional element when no word is counted. The "hsk" elements hold simplified
        /// results and the "hskt" elements hold traditional ones.
        /// </summary>
        public static void UpdateScores()
        {
            XDocument Doc = XDocument.Parse("<report/>");
            for (int level = 1; level <= 6; level++)
            {
                EntryBase e = new EntryBase(level, null, true);
                e.GetReportScores(false);
                XElement xhsk = new XElement("hsk", new XAttribute("level", level),
                                        new XAttribute("t", DateTime.Now),
                                        new XAttribute("green", e.Green),
                                        new XAttribute("yellow", e.Yellow),
                                        new XAttribute("red", e.Red));
                Doc.Element("report").Add(xhsk);
                e = new EntryBase(level, null, true);
                e.GetReportScores(true);
                XElement xhskt = new XElement("hskt", new XAttribute("level", level),
                                        new XAttribute("t", DateTime.Now),
                                        new XAttribute("green", e.Green),
                                        new XAttribute("yellow", e.Yellow),
                                        new XAttribute("red", e.Red));
                Doc.Element("report").Add(xhskt);
            }

            // Enregistrement dans le dossier courant
            string FullPath = (Application.Current as App).AppData + "\\scores\\report\\current.xml";
            Directory.CreateDirectory(Path.GetDirectoryName(FullPath));
            Doc.Save(FullPath);

            // Enregistrement dans le dossier mensuel
            string MonthlyPath = GetPath(DateTime.Now);
            Directory.CreateDirectory(Path.GetDirectoryName(MonthlyPath));
            File.Copy(FullPath, MonthlyPath, true);

            RatingsTools.ClearUndo();
        }

        /// <summary>
        /// The name takes the form scores_YYYYMM.xml, with the year padded to four digits and the
        /// month to two.
        /// </summary>
        public static string GetPath(DateTime period)
        {
            return (Application.Current as App).AppData + "\\scores\\report\\monthly\\scores_" +
                string.Format("{0:D4}{1:D2}", period.Year, period.Month) + ".xml";
        }

        /// <summary>
        /// Uses the first element for the chosen level and script and scales its green percentage
        /// to the grading scale. For example, 62.5 with a grading of 20 gives "12.5", and 75 gives
        /// "15". No matching element gives "0". Any failure, such as a missing file or bad XML,
        /// leaves TestGrade unchanged.
        /// </summary>
        public static void UpdateCurrentGrade()
        {
            string FullPath = (Application.Current as App).AppData + "\\scores\\report\\current.xml";

            int Level = Settings.Default.TestHskLevel;
            double green;

            try
            {
                green = 0.0;
                XDocument Doc = XDocument.Parse(File.ReadAllText(FullPath));
                string ElementName = Settings.Default.IsTraditionalTests ? "hskt" : "hsk";

                foreach (var item in from XElement result in Doc.Descendants(ElementName)
                                     where result.Attribute("level").Value == Level.ToString()
                                     select new
                                     {
                                         t = result.Attribute("t").Value,
                                         green = result.Attribute("green") != null ? result.Attribute("green").Value : null
                                     })
                {
                    if (item.green != null)
                        green = double.Parse(item.green, CultureInfo.InvariantCulture);
                    break;
                }
                Settings.Default.TestGrade = string.Format("{0:0.#}", green * Settings.Default.Grading / 100);
            }
            catch { }
        }
    }
}
