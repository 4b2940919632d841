namespace SolriLix.Series
{
    using System.Collections.Generic;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using SolriLix.Contracts;

    /// <summary>
    /// Affiche les leçons étymologiques et les séries phonétiques de Wieger d'un caractère.
    /// </summary>
    public partial class WiegerSeries : SeriesBase, IUpdate
    {
        /// <summary>
        /// Récupère l'instance de l'application.
        /// </summary>
        private static App App = Application.Current as App;

        /// <summary>
        /// Recherche dans la liste des séries phonétiques.
        /// </summary>
        private IRWieger m_irPhon;

        /// <summary>
        /// Recherche dans la liste des leçons étymologiques.
        /// </summary>
        private IRWieger m_irEtym;

        /// <summary>
        /// Initialise une instance de la classe <see cref="WiegerSeries"/>.
        /// </summary>
        public WiegerSeries()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Affiche les séries en fonction du contexte de recherche actuel.
        /// </summary>
        /// <param name="query">Contexte de recherche: c=&lt;char&gt;, mode=etym|phon.</param>
        public void ShowSeries(string query)
        {
            this.Query = query;

            if (this.m_irPhon == null)
            {
                this.m_irPhon = WiegerPhon858.CreateReader();
            }
            if (this.m_irEtym == null)
            {
                this.m_irEtym = WiegerEtym177.CreateReader();
            }

            UpdateAsync();
        }

        /// <summary>
        /// Actualise l'affichage des séries.
        /// </summary>
        public async Task UpdateAsync()
        {
            if (!this.IsVisible || this.IsPageValid())
            {
                return;
            }

            Dictionary<string, string> values = SeriesTools.GetValues(this.Query);
            // Without c the series of '仁' are shown, as in the Howell series. Without a mode both
            // kinds are expanded; with a mode only that kind.
            char c = values.ContainsKey("c") ? values["c"][0] : '仁';
            bool doExpandEtym = !values.ContainsKey("mode") || values["mode"] == "etym";
            bool doExpandPhon = !values.ContainsKey("mode") || values["mode"] == "phon";

            // Each edition has its own record chunks, so both are built and the page shows the
            // one of LangWieger; rank runs on across both so that each item has its own id.
            StringBuilder sb = new StringBuilder();
            int rank = 1;
            foreach (string lang in new[] { "fr", "en" })
            {
                var keyPhrases = new HashSet<string>();
                var phonetics = new HashSet<int>();
                SeriesTools.ReadWieger(App.WiegerReader, c, lang, keyPhrases, phonetics);

                sb.Append("<div class='" + lang + "'>");
                if (keyPhrases.Count + phonetics.Count == 0)
                {
                    sb.Append(this.GetNoResult(c.ToString()));
                }
                // A key phrase is "lesson letters", e.g. "12 A".
                foreach (string keyPhrase in keyPhrases)
                {
                    int num = int.Parse(keyPhrase.Substring(0, keyPhrase.IndexOf(' ')));
                    sb.Append(this.GetSeriesItem(rank++, WiegerEtym177.Label + " " + keyPhrase, this.m_irEtym.Read(num - 1), doExpandEtym));
                }
                foreach (int num in phonetics)
                {
                    sb.Append(this.GetSeriesItem(rank++, WiegerPhon858.Label + " " + num, this.m_irPhon.Read(num - 1), doExpandPhon));
                }
                sb.Append("</div>");
            }
            this.NavigateToSeries(sb.ToString());
        }
    }
}
