/*
 * Dialog for editing an address. OK stores the box's text in Url and closes with a true result.
 * The link opens the current text through the shell, and does nothing while the box is empty.
 */
using System.Windows;
using System.Diagnostics;

namespace SolriLix.Parse {
    public partial class DlgUrl : Window {

        public string Url;

        public DlgUrl (string url) {
            InitializeComponent();
            TbUrl.Text = url;
            TbUrl.SelectAll();
        }

        private void Ok_Click(object sender, RoutedEventArgs e) {
            Url = TbUrl.Text;
            DialogResult = true;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e) {
            if(TbUrl.Text.Length == 0) return;
            Process.Start(new ProcessStartInfo(TbUrl.Text) { UseShellExecute = true });
        }
    }
}
