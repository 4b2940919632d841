using System.Windows.Controls;

namespace SolriLix.Disclaimer
{
    /// <summary>
    /// The disclaimer, in the program's language.
    /// </summary>
    public partial class DisclaimerView : UserControl
    {
        private DisclaimerView()
        {
            InitializeComponent();
        }

        public static DisclaimerView Create()
        {
            return new DisclaimerView();
        }
    }
}
