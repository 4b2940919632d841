using System.Windows;
using System.Windows.Controls;

namespace SolriLix.Controls
{
    /// <summary>
    /// The lookup pane's header: the word shown, and Back and Forward through the words looked up.
    /// </summary>
    public partial class HeaderLookup : UserControl
    {
        private App App = Application.Current as App;

        public HeaderLookup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the traditional form, and the simplified one after it when it differs.
        /// </summary>
        public void Update(string traditional, string simplified)
        {
            Word.Text = (traditional == simplified || simplified == null) ? traditional : traditional + " (" + simplified + ")";
        }

        async void Back_Click(object sender, RoutedEventArgs e)
        {
            await App.GoBackAsync();
        }

        async void Forward_Click(object sender, RoutedEventArgs e)
        {
            await App.GoForwardAsync();
        }
    }
}
