namespace SolriLix.Series
{
    using System.Threading.Tasks;
    using SolriLix.Contracts;

    /// <summary>
    /// Affiche les 858 séries phonétiques de Wieger.
    /// </summary>
    public partial class WiegerPhon858 : SeriesBase, IUpdate
    {
        /// <summary>
        /// The title of a phonetic series, before its number.
        /// </summary>
        internal const string Label = "<span class='fr'>Série phonétique</span><span class='en'>Phonetic series</span>";

        /// <summary>
        /// Initialise une instance de la classe <see cref="WiegerPhon858"/>.
        /// </summary>
        public WiegerPhon858()
        {
            this.InitializeComponent();
            this.Query = "type=phon858";
        }

        /// <summary>
        /// Opens the phonetic series of the data folder, shared\p.dat with its index r.dat: record
        /// n - 1 is series n.
        /// </summary>
        internal static IRWieger CreateReader()
        {
            return IRWieger.Create(App.GetDirData() + @"\shared", "p", "r", false);
        }

        /// <summary>
        /// Actualise l'affichage des séries.
        /// </summary>
        public async Task UpdateAsync()
        {
            // The query is always the list's type, so the page is built once.
            if (!this.IsVisible || this.IsPageValid())
            {
                return;
            }
            this.NavigateToList(CreateReader().Read, 858, Label);
        }
    }
}
