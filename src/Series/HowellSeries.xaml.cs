namespace SolriLix.Series
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Xsl;
    using System.Xml.XPath;
    using SolriLix.Contracts;
    using SolriLix.Properties;

    /// <summary>
    /// Affiche les séries de Howell.
    /// </summary>
    public partial class HowellSeries : SeriesBase, IUpdate
    {
        /// <summary>
        /// Récupère l'instance de l'application.
        /// </summary>
        private static App App = Application.Current as App;

        /// <summary>
        /// Recherche dans la liste des éléments phonosémantiques.
        /// </summary>
        private IRHowell m_irPhonosem;

        /// <summary>
        /// Recherche dans la liste des éléments sémantiques.
        /// </summary>
        private IRHowell m_irSemantic;

        /// <summary>
        /// Initialise une instance de la classe <see cref="HowellSeries"/>.
        /// </summary>
        public HowellSeries()
        {
            // Unlike the radical grid, Query stays null until ShowSeries is called.
            this.InitializeComponent();
        }

        /// <summary>
        /// Affiche les séries en fonction du contexte de recherche actuel.
        /// </summary>
        /// <param name="query">Contexte de recherche.</param>
        public void ShowSeries(string query)
        {
            this.Query = query;

            // The search indexes are created lazily, once per view, on the first query, and reused
            // afterwards.
            string directory = App.GetDirData() + @"\shared";

            if (this.m_irSemantic == null)
            {
                this.m_irSemantic = IRHowell.Create(directory, "k", "q", false);
            }
            if (this.m_irPhonosem == null)
            {
                this.m_irPhonosem = IRHowell.Create(directory, "t", "j", false);
            }

            // The returned task is not awaited, so exceptions raised while building the page are
            // not observed here.
            UpdateAsync();
        }

        /// <summary>
        /// Actualise l'affichage des séries.
        /// </summary>
        public async Task UpdateAsync()
        {
            if (!this.IsVisible)
            {
                return;
            }              

            if (this.IsPageValid())
            {
                return;
            }

            Dictionary<string, string> values = SeriesTools.GetValues(this.Query);
            string sSeries;

            // Precedence is c, then phonosem, then semantic; with none of them the series of '仁'
            // is shown by default.
            if (values.ContainsKey("c"))
            {
                // Only the first character of the c value is used.
                char key = values["c"][0];
                sSeries = this.GetHowellSeries(values, key);
            }
            else if (values.ContainsKey("phonosem"))
            {
                int num = int.Parse(values["phonosem"]);
                // Series requested directly by number get rank 1 and are always expanded.
                sSeries = this.GetHowellSeriesPhonosemantic(1, num, true);
            }
            else if (values.ContainsKey("semantic"))
            {
                int num = int.Parse(values["semantic"]);
                sSeries = this.GetHowellSeriesSemantic(1, num, true);
            }
            else
            {
                sSeries = this.GetHowellSeries(values, '仁');
            }
            // A null result leaves the previously loaded page in place.
            if (sSeries == null)
            {
                return;
            }
            this.NavigateToSeries(sSeries);
        }

        /// <summary>
        /// Renvoie la chaîne de caractères au format HTML représentant les séries de Howell pour le caractère passé en paramètre.
        /// </summary>
        /// <param name="hQuery">Infos pour la recherche de la liste.</param>
        /// <param name="c">Caractère cible.</param>
        /// <returns>La chaîne de caractères au format HTML.</returns>
        private string GetHowellSeries(Dictionary<string, string> hQuery, char c)
        {
            string noResult = "<div style='color:gray; margin: 0 0 0 1em;'>" + this.FindResource("s_No result for")?.ToString() + " " + c.ToString() + "<div style='font-size:.75em; margin-top:1em; font-style:italic;'>Known issue: not all series are currently found.</div></div>";
            int rank = 1;
            // Without a mode both kinds of series are expanded; with a mode only that kind starts
            // expanded and the other is collapsed.
            bool doExpandPhonosemantic = !hQuery.ContainsKey("mode") || hQuery["mode"] == "phonosem";
            bool doExpandSemantic = !hQuery.ContainsKey("mode") || hQuery["mode"] == "semantic";

            // 13312 is the code point U+3400, so c - 13312 is the offset from that point;
            // characters below it give a negative index.
            string sXml = HowellTools.ReaderChars.Read(c - 13312);
            if (sXml == null)
            {
                return noResult;
            }

            XDocument xdoc = XDocument.Parse(sXml);
            StringBuilder sb = new StringBuilder();
            // Phonosemantic series are listed before semantic ones, and rank is shared across both
            // so that each item gets a unique id for toggling.
            foreach (XElement nChr in xdoc.Descendants("p"))
            {
                XAttribute xAttItemIndex = nChr.Attribute("p");
                if (xAttItemIndex != null)
                {
                    sb.Append(this.GetHowellSeriesPhonosemantic(rank++, int.Parse(xAttItemIndex.Value), doExpandPhonosemantic));
                }
            }
            foreach (XElement nChr in xdoc.Descendants("s"))
            {
                XAttribute xAttItemIndex = nChr.Attribute("s");
                if (xAttItemIndex != null)
                {
                    sb.Append(this.GetHowellSeriesSemantic(rank++, int.Parse(xAttItemIndex.Value), doExpandSemantic));
                }
            }

            // When the character is found but names no series, the same no-result message is
            // returned.
            if (sb.Length > 0)
            {
                return sb.ToString();
            }
            return noResult;
        }

        /// <summary>
        /// Renvoie la chaîne de caractères au format HTML représentant la série de Howell de type phonosémantique passé en paramètre.
        /// </summary>
        /// <param name="rank">Classement de la série.</param>
        /// <param name="iSeries">Indice de la série dans la base des éléments phonosémantiques.</param>
        /// <param name="isExpanded">Series should be expanded at loading if true.</param>
        /// <returns>La chaîne de caractères au format HTML.</returns>
        private string GetHowellSeriesPhonosemantic(int rank, int iSeries, bool isExpanded)
        {
            // Series numbers are 1-based while the index reads 0-based entries.
            return this.GetSeriesItem(rank,
                "<span class='en'>Phonosemantic element</span>" +
                "<span class='fr'>Elément phonosémantique</span>",
                this.m_irPhonosem.Read(iSeries - 1), isExpanded);
        }

        /// <summary>
        /// Renvoie la chaîne de caractères au format HTML représentant la série de Howell de type sémantique passé en paramètre.
        /// </summary>
        /// <param name="rank">Classement de la série.</param>
        /// <param name="iSeries">Indice de la série dans la base des éléments sémantiques.</param>
        /// <param name="isExpanded">Series should be expanded at loading if true.</param>
        /// <returns>La chaîne de caractères au format HTML.</returns>
        private string GetHowellSeriesSemantic(int rank, int iSeries, bool isExpanded)
        {
            return this.GetSeriesItem(rank,
                "<span class='en'>Semantic element</span>" +
                "<span class='fr'>Elément sémantique</span>",
                this.m_irSemantic.Read(iSeries - 1), isExpanded);
        }
    }
}
