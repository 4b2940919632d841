/*
 * A WPF dialog for choosing how to search for a missing document: each button stores its choice in
 * searchMode and closes the window with a true dialog result.
 */
using System.Windows;

namespace SolriLix.Parse
{
    /// <summary>
    /// Logique d'interaction pour DlgMissingDocument.xaml
    /// </summary>
    public partial class DlgMissingDocument : Window
    {
        public enum SearchModes { Computer, Internet }

        /// <summary>
        /// Holds Computer, the enum's default, if the window closes without a button click, so
        /// callers should read it only after ShowDialog returns true.
        /// </summary>
        public SearchModes searchMode;

        public DlgMissingDocument()
        {
            InitializeComponent();
        }

        private void SearchComputer_Click(object sender, RoutedEventArgs e)
        {
            this.searchMode = SearchModes.Computer;

            // Setting DialogResult closes a window shown with ShowDialog, and ShowDialog then
            // returns true.
            DialogResult = true;
        }

        private void SearchInternet_Click(object sender, RoutedEventArgs e)
        {
            this.searchMode = SearchModes.Internet;

            DialogResult = true;
        }
    }
}
