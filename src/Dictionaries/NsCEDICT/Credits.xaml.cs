using System.Windows;
using System.Windows.Controls;

namespace SolriLix.Dictionaries.NsCEDICT
{
    /// <summary>
    /// Logique d'interaction pour Credits.xaml
    /// </summary>
    public partial class Credits : UserControl
    {
        /// <summary>
        /// Built fresh on each GetCredits call and serialized through XamlWriter.
        /// </summary>
        public Credits()
        {
            InitializeComponent();
        }
    }
}
