/*
 * Code-behind for a view with two grids: words on the left, and on the right either ListCharsMin
 * or ListCharsPlus, depending on the IsCharsMin checkbox. UpdateAsync compares the current
 * settings with cached copies to decide how much work to do. It can rebind the grids and reset
 * their sort ranks, reapply the dictionary filter and select the first item again, or only refresh
 * ratings. Sorting, selection, context menus, ratings with undo and redo, and copying are all
 * passed to SmartDataGrid along with the grid that raised the event. The column toggles go to
 * PropertiesSettings.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolriLix.Contracts;
using SolriLix.Lists;

namespace SolriLix.Parse
{
    /// <summary>
    /// Logique d'interaction pour MainListView.xaml
    /// </summary>
    public partial class MainListView : MainBaseView, IUpdate
    {
        private App App = Application.Current as App;

        public MainListView(ParseModel ParseModel)
          : base(ParseModel)
        {
            InitializeComponent();
            SmartDataGrid.SetContextMenu(DataGridLeft);
            SmartDataGrid.SetContextMenu(DataGridRight);

            // The checkbox is restored from the saved setting before the first update, so
            // UpdateAsync picks the matching character list.
            IsCharsMin.IsChecked = Properties.Settings.Default.IsCharsMin;
        }

        private void MainList_Loaded(object sender, RoutedEventArgs e)
        {
            DataGridLeft.Focus();
        }

        /// <summary>
        /// This starts as null, so the first update counts as a new filter unless the saved setting
        /// is also null.
        /// </summary>
        private string m_filterDictionaries;
        /// <summary>
        /// This stays null until the first update, so the first comparison never matches and the
        /// grids get bound.
        /// </summary>
        private bool? m_isCharsMin;
        public async Task UpdateAsync()
        {
            // The comparison happens before the cache is overwritten, so a change made since the
            // last call is detected exactly once.
            bool IsNewFilter = m_filterDictionaries != Properties.Settings.Default.FilterDictionaries;
            m_filterDictionaries = Properties.Settings.Default.FilterDictionaries;
            bool isSameOpening;
            if (!IsNewScan)
            {
                // A first call (m_isCharsMin still null) counts as a new opening, because null
                // never equals the checkbox state.
                isSameOpening = m_isCharsMin == IsCharsMin.IsChecked.Value;
            }
            else
                isSameOpening = false;
            // Updated after the comparison so that the next call compares against this state.
            m_isCharsMin = IsCharsMin.IsChecked;

            // ** Update Lists

            if (!isSameOpening)
            {
                // A rebind replaces the grid contents, so the sort ranks are reset right after.
                DataGridLeft.ItemsSource = ParseModel.ListWords;
                if (IsCharsMin.IsChecked.Value)
                    DataGridRight.ItemsSource = ParseModel.ListCharsMin;
                else
                    DataGridRight.ItemsSource = ParseModel.ListCharsPlus;
                SmartDataGrid.SetInitialRanks(DataGridLeft, "RankSimplified", ListSortDirection.Ascending);
                SmartDataGrid.SetInitialRanks(DataGridRight, "RankSimplified", ListSortDirection.Ascending);
                // Cleared here so that later updates can skip rebinding unless the checkbox
                // changes.
                IsNewScan = false;
            }

            // The filter is reapplied and the first item selected again when the lists were
            // rebound or the filter changed. Otherwise only the ratings refresh. Example: clicking
            // IsCharsMin makes isSameOpening false, so the grids rebind, are filtered and get a
            // new selection.
            if (!isSameOpening || IsNewFilter)
            {
                SmartDataGrid.SetFilter(DataGridLeft);
                SmartDataGrid.SetFilter(DataGridRight);

                await SelectFirstWordAsync();
            }

            SmartDataGrid.UpdateRatings(DataGridLeft);
            SmartDataGrid.UpdateRatings(DataGridRight);
        }

        public async Task SelectFirstWordAsync()
        {
            // Before the main window exists there is nothing to select.
            if (App.MainWindow == null)
                return;
            // The left grid is preferred; if it is empty the right one is used, and if both are
            // empty nothing is selected.
            DataGrid DataGridLeftOrRight = DataGridLeft;
            if (DataGridLeftOrRight.Items.Count == 0)
                DataGridLeftOrRight = DataGridRight;
            if (DataGridLeftOrRight.Items.Count == 0)
                return;

            await SmartDataGrid.SelectFirstItemAsync(DataGridLeftOrRight);
        }

        // Full character => Select and show hanzi information
        private async void DataGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            await SmartDataGrid.MouseUpAsync(sender as DataGrid);
        }

        // Simplified character => Select and show hanzi information
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SmartDataGrid.SelectionChanged(sender as DataGrid);
        }

        private void DataGridWords_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SmartDataGrid.Sort(sender as DataGrid, e);
        }

        // ** Context Menus

        private void DataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs args)
        {
            SmartDataGrid.ContextMenuOpening(sender as DataGrid);
        }

        private void DataGrid_ContextMenuClosing(object sender, ContextMenuEventArgs args)
        {
            SmartDataGrid.ContextMenuClosing();
        }

        private async void SetRating0Command_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            // The four rating commands differ only in the value passed, from 0 to 3.
            await SmartDataGrid.SetRatingAsync(sender as DataGrid, 0);
        }

        private async void SetRating1Command_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            await SmartDataGrid.SetRatingAsync(sender as DataGrid, 1);
        }

        private async void SetRating2Command_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            await SmartDataGrid.SetRatingAsync(sender as DataGrid, 2);
        }

        private async void SetRating3Command_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            await SmartDataGrid.SetRatingAsync(sender as DataGrid, 3);
        }

        private void CopyCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            SmartDataGrid.CopyCommand_Executed(sender as DataGrid);
        }

        private void UndoCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The undo and redo history for ratings is kept by SmartDataGrid, not by this view.
            e.CanExecute = SmartDataGrid.CanUndoRating();
        }

        private async void UndoCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            await SmartDataGrid.UndoRatingAsync();
        }

        private void RedoCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SmartDataGrid.CanRedoRating();
        }

        private async void RedoCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            await SmartDataGrid.RedoRatingAsync();
        }

        // ** Properties

        private void ToggleColumnHskWordCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            PropertiesSettings.ToggleColumnHskWord();
        }

        private void ToggleColumnHskCharsCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            PropertiesSettings.ToggleColumnHskChars();
        }

        private void ToggleColumnHskOldCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            PropertiesSettings.ToggleColumnHskOld();
        }

        private void ToggleColumnRatingCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PropertiesSettings.ToggleColumnRating();
        }

        // ** Export

        private void ExportSeparateWordsCommand_Executed(object sender, RoutedEventArgs e)
        {
            ExportSeparateWords();
        }

        private async void IsCharsMin_Click(object sender, RoutedEventArgs e)
        {
            // The setting is saved first; because m_isCharsMin now differs from the checkbox,
            // UpdateAsync rebinds the right grid to the other character list.
            Properties.Settings.Default.IsCharsMin = IsCharsMin.IsChecked.Value;
            await UpdateAsync();
        }
    }
}
