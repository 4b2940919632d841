using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SolriLix.Contracts;
using SolriLix.ScoresLists;
using SolriLix.Tests;

namespace SolriLix.Scores
{
    /// <summary>
    /// The quiz scores of the tested words of one HSK level, wrong ones first, coloured as in the
    /// quiz results.
    /// </summary>
    public partial class ScoresView : UserControl, IUpdate
    {
        private readonly App App = Application.Current as App;

        public static readonly DependencyProperty LevelProperty =
            DependencyProperty.Register("Level", typeof(int), typeof(ScoresView), new PropertyMetadata(1));

        /// <summary>
        /// The level shown, at first the quiz level; its button is highlighted.
        /// </summary>
        public int Level
        {
            get { return (int)GetValue(LevelProperty); }
            set { SetValue(LevelProperty, value); }
        }

        public ScoresView()
        {
            InitializeComponent();
            Level = Properties.Settings.Default.TestHskLevel;
            DataContext = this;
        }

        public Task UpdateAsync()
        {
            // The level's list in the quizzes' script, as the report reads it.
            var list = (App.B as ITestDictionary).GetListHsk(Level, Properties.Settings.Default.IsTraditionalTests);
            ListView.ItemsSource = App.DicScores
                .Where(kvp => kvp.Value.N > 0 && list.Contains(kvp.Key))
                .Select(kvp => new TestEntry(kvp.Value.S, kvp.Value.N, kvp.Value.T) { Chinese = kvp.Key, Traditional = kvp.Key, Simplified = kvp.Key })
                .OrderByDescending(e => e.S)
                .ThenBy(e => e.T)
                .ToList();
            return Task.CompletedTask;
        }

        private async void Level_Click(object sender, RoutedEventArgs e)
        {
            Level = int.Parse((sender as Button).Content as string);
            await UpdateAsync();
        }

        private async void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            await SmartListView.SelectionChanged(sender as ListView);
        }
    }
}
