using System.Windows.Controls;

namespace SolriLix.Dictionaries.NsCFDict
{
    /// <summary>
    /// The dictionary's source: its name, description and UrlCredits.
    /// </summary>
    public partial class Credits : UserControl
    {
        public Credits()
        {
            InitializeComponent();
        }
    }
}
