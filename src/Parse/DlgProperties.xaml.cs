using System.Windows;

namespace SolriLix.Parse
{
    /// <summary>
    /// Shows the path and the size of the open text file.
    /// </summary>
    public partial class DlgProperties : Window
    {
        public DlgProperties()
        {
            InitializeComponent();
        }
    }
}
