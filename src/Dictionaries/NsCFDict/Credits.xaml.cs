using System.Windows.Controls;

namespace SolriLix.Dictionaries.NsCFDict
{
    /// <summary>
    /// The dictionary's description; CreditsView shows its name, publisher and UrlCredits.
    /// </summary>
    public partial class Credits : UserControl
    {
        public Credits()
        {
            InitializeComponent();
        }
    }
}
