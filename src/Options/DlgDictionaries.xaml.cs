using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolriLix.Properties;

namespace SolriLix.Options
{
    /// <summary>
    /// Chooses and orders the active dictionaries (Settings.ActiveDictionaries) among the opened
    /// ones; the first checked one becomes the main dictionary.
    /// </summary>
    public partial class DlgDictionaries : Window
    {
        private App App = Application.Current as App;

        public DlgDictionaries()
        {
            InitializeComponent();

            // The active keys come first, in their settings order, then the other opened
            // dictionaries, unchecked.
            string[] active = Settings.Default.ActiveDictionaries.Replace(';', ' ').Split(new char[] {});

            foreach (string key in active.Concat(App.ChineseDictionaries.Keys).Distinct())
            {
                if (App.ChineseDictionaries.ContainsKey(key) && App.ChineseDictionaries[key].IsOpened)
                {
                    // Clicking the name selects the row, clicking the box checks it.
                    var row = new StackPanel { Orientation = Orientation.Horizontal, Tag = key };
                    row.Children.Add(new CheckBox { IsChecked = active.Contains(key), Margin = new Thickness(0, 0, 5, 0) });
                    row.Children.Add(new TextBlock { Text = App.ChineseDictionaries[key].Dictionary.Name });
                    ListDictionaries.Items.Add(row);
                }
            }
        }

        #region Event Handlers

        private void Up_Click(object sender, RoutedEventArgs e)
        {
            Move(-1);
        }

        private void Down_Click(object sender, RoutedEventArgs e)
        {
            Move(1);
        }

        private async void Ok_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.ActiveDictionaries = string.Join
                (
                    " ",
                    ListDictionaries.Items
                        .OfType<StackPanel>()
                        .Where(row => (row.Children[0] as CheckBox).IsChecked == true)
                        .Select(row => row.Tag)
                );

            // The settings are read back by UpdateDictionaries, which refreshes the views.
            await App.UpdateAsync();

            DialogResult = true;
        }

        #endregion

        /// <summary>
        /// Moves the selected dictionary by offset places, staying inside the list.
        /// </summary>
        private void Move(int offset)
        {
            int index = ListDictionaries.SelectedIndex;
            int target = index + offset;

            if (index < 0 || target < 0 || target >= ListDictionaries.Items.Count)
                return;

            object item = ListDictionaries.Items[index];
            ListDictionaries.Items.RemoveAt(index);
            ListDictionaries.Items.Insert(target, item);
            ListDictionaries.SelectedIndex = target;
        }
    }
}
