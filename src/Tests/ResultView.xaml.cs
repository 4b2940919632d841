/*
 * Shows the scored words after a test. Init hands the entries to ResultModel and opens the red
 * group if it has any, else the yellow group, else the green group. Each colour button sets
 * ShownScore to 3, 2 or 1, rebinds the list and shows its first word. Next and Close navigate
 * through the owning TestsView.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SolriLix.ScoresLists;

namespace SolriLix.Tests
{
    /// <summary>
    /// Interaction logic for ResultView.xaml
    /// </summary>
    public partial class ResultView : UserControl
    {
        private App App = Application.Current as App;
        private ResultModel Model = new ResultModel();

        /// <summary>
        /// Assigned by the test view that embeds this result view.
        /// </summary>
        public TestsView Frame;

        public ResultView()
        {
            InitializeComponent();

            DataContext = Model;
        }

        public void Init(List<TestEntry> list)
        {
            Model.Init(list);

            ResetScore();
        }

        private void ResetScore()
        {
            Model.Reset();

            // The click handlers ignore their arguments, so null is passed. Because they are async
            // void, Init returns before the list update finishes.
            if (Model.NRed > 0)
            {
                Red_Click(null, null);
            }
            else if (Model.NYellow > 0)
            {
                Yellow_Click(null, null);
            }
            else
            {
                Green_Click(null, null);
            }
        }

        private async Task UpdateScoreAsync()
        {
            Model.ShowScore();

            ListView.ItemsSource = null;
            // Cleared first so the list rebinds even if ListCurrent is the same instance.
            ListView.ItemsSource = Model.ListCurrent;

            if (ListView.Items.Count > 0)
            {
                // The first row of the shown group is displayed as the current word.
                TestEntry entry = ListView.Items[0] as TestEntry;
                await App.ShowWordAsync(entry.Traditional, entry.Simplified, true);
            }
        }

        private async void Red_Click(object sender, RoutedEventArgs e)
        {
            Model.ShownScore = 3;

            await UpdateScoreAsync();
        }

        private async void Yellow_Click(object sender, RoutedEventArgs e)
        {
            Model.ShownScore = 2;

            await UpdateScoreAsync();
        }

        private async void Green_Click(object sender, RoutedEventArgs e)
        {
            Model.ShownScore = 1;

            await UpdateScoreAsync();
        }

        private async void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            await SmartListView.SelectionChanged(sender as ListView);
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            Frame.StartNextTest();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Frame.ShowTestsHome();
        }
    }
}
