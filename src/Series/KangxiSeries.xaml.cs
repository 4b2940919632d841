namespace SolriLix.Series
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using SolriLix.Contracts;

    /// <summary>
    /// Affiche les caractères d'un radical de la classification « Kangxi ».
    /// </summary>
    public partial class KangxiSeries : SeriesBase, IUpdate
    {
        /// <summary>
        /// Récupère l'instance de l'application.
        /// </summary>
        private static App App = Application.Current as App;

        /// <summary>
        /// Recherche dans la liste des radicaux.
        /// </summary>
        private IRKangxi m_irKangxi;

        /// <summary>
        /// Initialise une instance de la classe <see cref="KangxiSeries"/>.
        /// </summary>
        public KangxiSeries()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Affiche la série en fonction du contexte de recherche actuel.
        /// </summary>
        /// <param name="query">Contexte de recherche: c=&lt;char&gt; or num=1..214.</param>
        public void ShowSeries(string query)
        {
            this.Query = query;

            // The radicals of the data folder, shared\x.dat with its index y.dat: record n - 1
            // holds the characters of radical n.
            if (this.m_irKangxi == null)
            {
                this.m_irKangxi = IRKangxi.Create(App.GetDirData() + @"\shared", "x", "y", false);
            }

            UpdateAsync();
        }

        /// <summary>
        /// Actualise l'affichage de la série.
        /// </summary>
        public async Task UpdateAsync()
        {
            if (!this.IsVisible || this.IsPageValid())
            {
                return;
            }

            // num names the radical; else c gives it through App.DictKangxi ("radical\tstrokes"),
            // as in the lookup pane, and a character without one has no series; with neither the
            // first radical is shown.
            Dictionary<string, string> values = SeriesTools.GetValues(this.Query);
            int num = 1;
            if (values.ContainsKey("num"))
            {
                num = int.Parse(values["num"]);
            }
            else if (values.ContainsKey("c"))
            {
                App.DictKangxi.TryGetValue(values["c"][0], out string val);
                num = val == null ? 0 : int.Parse(val.Substring(0, val.IndexOf('\t')));
            }
            if (num == 0)
            {
                this.NavigateToSeries(this.GetNoResult(values["c"]));
                return;
            }

            string label = Kangxi214.KangxiKeys[num - 1] + " " + num +
                " <span class='fr'>" + Kangxi214.KangxiMeaningsFr[num - 1] + "</span>" +
                "<span class='en'>" + Kangxi214.KangxiMeaningsEn[num - 1] + "</span>";
            this.NavigateToSeries(this.GetSeriesItem(1, label, this.m_irKangxi.Read(num - 1), true));
        }
    }
}
