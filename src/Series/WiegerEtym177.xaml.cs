namespace SolriLix.Series
{
    using System.Threading.Tasks;
    using SolriLix.Contracts;

    /// <summary>
    /// Affiche les 177 leçons étymologiques de Wieger.
    /// </summary>
    public partial class WiegerEtym177 : SeriesBase, IUpdate
    {
        /// <summary>
        /// The title of an etymology lesson, before its number.
        /// </summary>
        internal const string Label = "<span class='fr'>Leçon</span><span class='en'>Lesson</span>";

        /// <summary>
        /// Initialise une instance de la classe <see cref="WiegerEtym177"/>.
        /// </summary>
        public WiegerEtym177()
        {
            this.InitializeComponent();
            this.Query = "type=etym177";
        }

        /// <summary>
        /// Opens the etymology lessons of the data folder, shared\e.dat with its index f.dat: record
        /// n - 1 is lesson n.
        /// </summary>
        internal static IRWieger CreateReader()
        {
            return IRWieger.Create(App.GetDirData() + @"\shared", "e", "f", false);
        }

        /// <summary>
        /// Actualise l'affichage des leçons.
        /// </summary>
        public async Task UpdateAsync()
        {
            // The query is always the list's type, so the page is built once.
            if (!this.IsVisible || this.IsPageValid())
            {
                return;
            }
            this.NavigateToList(CreateReader().Read, 177, Label);
        }
    }
}
