/*
 * Builds the credits list once, in the constructor, which is reached only through Create. It goes
 * through the dictionaries whose Open succeeded, in the order of App.ChineseDictionaries.Values.
 * For each one it adds a bold name, a publisher line prefixed by the s_CreditsPublisher resource,
 * the dictionary's credits parsed from its XAML string, and a link. A dictionary opened later
 * appears only in a new view.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace SolriLix.Credits
{
    /// <summary>
    /// The credits of each opened dictionary: its name, its publisher, the credits it gives as
    /// XAML and a link to its credits page.
    /// </summary>
    public partial class CreditsView : UserControl
    {
        private App App = Application.Current as App;

        private CreditsView()
        {
            InitializeComponent();

            foreach (ChineseDictionary cd in App.ChineseDictionaries.Values.Where(d => d.IsOpened))
            {
                string url = cd.Dictionary.UrlCredits;
                var link = new Hyperlink(new Run(url));
                // The url is declared inside the loop, so each lambda captures its own
                // dictionary's address; UseShellExecute has the system open it with the default
                // handler.
                link.Click += (sender, e) => Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });

                ListCredits.Children.Add(new TextBlock(new Bold(new Run(cd.Dictionary.Name))) { FontSize = 18, Margin = new Thickness(0, 10, 0, 0) });
                ListCredits.Children.Add(new TextBlock(new Run(FindResource("s_CreditsPublisher") + " " + cd.Dictionary.Publisher)));
                ListCredits.Children.Add(XamlReader.Parse(cd.Dictionary.GetCredits()) as UIElement);
                ListCredits.Children.Add(new TextBlock(link));
            }
        }

        public static CreditsView Create()
        {
            return new CreditsView();
        }
    }
}
