using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SolriLix.Contracts;
using SolriLix.ScoresLists;

namespace SolriLix.Hsk
{
    /// <summary>
    /// The HSK words of one level (App.DictHsk), each with its entry in the main dictionary.
    /// </summary>
    public partial class HskView : UserControl, IUpdate
    {
        private App App = Application.Current as App;

        private int m_level = 1;

        public HskView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the list of the chosen level; a word the main dictionary does not know is
        /// shown alone.
        /// </summary>
        public async Task UpdateAsync()
        {
            var list = new List<IndexEntry>();
            foreach (var pair in App.DictHsk)
            {
                if (pair.Value.Level != m_level)
                    continue;

                var entry = new IndexEntry();
                int[] ids = App.B.GetIdEntriesMain(pair.Key);
                if (ids == null || !entry.GetEntry(App.B, ids[0]))
                {
                    entry.Traditional = entry.Simplified = pair.Key;
                }
                list.Add(entry);
            }
            ListWords.ItemsSource = list;
        }

        private async void Level_Click(object sender, RoutedEventArgs e)
        {
            m_level = int.Parse((sender as Button).Tag as string);
            await UpdateAsync();
        }

        private async void ListWords_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            await SmartListView.SelectionChanged(sender as ListView);
        }
    }
}
