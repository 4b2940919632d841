/*
 * Turns the recorded lookup history into grid rows: UpdateAsync runs GetList on a background task,
 * binds the resulting m_list to DataGridWords, and then lets SmartDataGrid sort, filter, select
 * and rate the rows. GetList reads at most m_countMax history items, stops at the first one older
 * than m_daysMax days, and looks each word up in every dictionary of App.ListDictionaries. m_list
 * is written by the background task and read only after it is awaited, so GetList must finish
 * before ItemsSource is set. The remaining handlers forward grid events and commands to
 * SmartDataGrid or PropertiesSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolriLix.Contracts;
using SolriLix.Lists;
using SolriLix.Search;

namespace SolriLix.History
{
    /// <summary>
    /// Interaction logic for HistoryView.xaml
    /// </summary>
    public partial class HistoryView : UserControl, IUpdate
    {
        private readonly App App = Application.Current as App;
        private List<HistoryEntry> m_list;
        private ListContext m_context = new ListContext();
        /// <summary>
        /// Caps how many history items are examined; with 1500 items only the first 1000 are read.
        /// </summary>
        private readonly int m_countMax = 1000;
        /// <summary>
        /// An item whose date is more than this many days before today ends the scan.
        /// </summary>
        private readonly int m_daysMax = 365;

        public HistoryView()
        {
            InitializeComponent();
            SmartDataGrid.SetContextMenu(DataGridWords);
        }

        /// <summary>
        /// The list is built off the UI thread; the code after the await touches DataGridWords, so
        /// it relies on resuming in the caller's context, which must be the UI thread.
        /// </summary>
        public async Task UpdateAsync()
        {
            await Task.Run(() => { GetList(); });

            DataGridWords.ItemsSource = m_list;

            // The initial order is newest first by TimeStamp, and the filter is applied before
            // anything is selected.
            SmartDataGrid.SetInitialRanks(DataGridWords, "TimeStamp", ListSortDirection.Descending);
            SmartDataGrid.SetFilter(DataGridWords);

            // The first row is selected only if rows remain after filtering.
            if (DataGridWords.Items.Count > 0)
            {
                DataGridWords.SelectedIndex = 0;
            }
            SmartDataGrid.UpdateRatings(DataGridWords);
        }

        private void GetList()
        {
            // Fill list of HistoryEntry items.

            m_list = new List<HistoryEntry>();
            List<HistoryItem> history = HistoryTools.GetSortedWords();

            int count = history.Count;
            if (count > m_countMax)
            {
                count = m_countMax;
            }

            // Ids are per dictionary, so each is kept with its dictionary's position, across all
            // history items: an entry reached by several words appears once, under its first and
            // newest lookup.
            HashSet<(int, int)> set = new HashSet<(int, int)>();

            for (int i = 0; i < count; i++)
            {
                HistoryItem item = history[i];
                string chinese = item.Chinese;
                // Each history word is converted to the search reference that the dictionaries are
                // queried with.
                string search = VarTools.GetSearchReference(chinese);

                DateTime timestamp = item.TimeStamp;

                // Limit to last days.

                DateTime date = timestamp.Date;
                // The delta is the whole number of days between the item's date and today. An item
                // from 400 days ago gives 400 > 365, and the loop breaks rather than skips, so
                // every item after it is dropped too; this depends on the order GetSortedWords
                // returns.
                int delta = (DateTime.Now.Date - date).Days;
                if (delta > m_daysMax)
                {
                    break;
                }

                // Group into periods.

                int period = HistoryTools.GetGroupingPeriod(delta);

                // Write all results to list.

                int dictionaryIndex = 0;

                bool hasItems = false;

                foreach (IChineseDictionary dictionary in App.ListDictionaries)
                {
                    ++dictionaryIndex;

                    // Null means the dictionary has no match. Any non-null array, even an empty
                    // one, marks the word as found.
                    int[] ids = dictionary.GetIdEntriesAll(search, false);
                    if (ids != null)
                    {
                        hasItems = true;

                        foreach (int id in ids)
                        {
                            if (!set.Contains((dictionaryIndex, id))) // Unique.
                            {
                                set.Add((dictionaryIndex, id));
                                var entry = new HistoryEntry(dictionaryIndex, timestamp, period);
                                // Filling an entry from the dictionary happens only for a pair not
                                // yet seen, so a duplicate id costs no lookup.
                                entry.GetEntry(dictionary, id);
                                m_list.Add(entry);
                            }
                        }
                    }
                }

                // A word that no dictionary returned still gets a row. Its raw text serves as both
                // traditional and simplified, and the dictionary index is the dictionary count, or
                // 0 if there are no dictionaries.
                if (!hasItems) // Not found in dictionaries.
                {
                    var entry = new HistoryEntry(dictionaryIndex, timestamp, period);
                    entry.Traditional = entry.Simplified = chinese;
                    m_list.Add(entry);
                }
            }
        }
        
        private void DataGridWords_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Column sorting is driven from the preview mouse-up, with the event handed to
        /// SmartDataGrid.
        /// </summary>
        private void DataGridWords_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SmartDataGrid.Sort(sender as DataGrid, e);
        }
        
        private async void DataGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            await SmartDataGrid.MouseUpAsync(DataGridWords);
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SmartDataGrid.SelectionChanged(DataGridWords);
        }

        private void DataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs args)
        {
            SmartDataGrid.ContextMenuOpening(DataGridWords);
        }

        private void DataGrid_ContextMenuClosing(object sender, ContextMenuEventArgs args)
        {
            SmartDataGrid.ContextMenuClosing();
        }

        /// <summary>
        /// Ratings 0 to 3 are written through SmartDataGrid for the grid's current selection.
        /// </summary>
        private async void SetRating0Command_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            await SmartDataGrid.SetRatingAsync(DataGridWords, 0);
        }
        private async void SetRating1Command_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            await SmartDataGrid.SetRatingAsync(DataGridWords, 1);
        }
        private async void SetRating2Command_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            await SmartDataGrid.SetRatingAsync(DataGridWords, 2);
        }
        private async void SetRating3Command_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            await SmartDataGrid.SetRatingAsync(DataGridWords, 3);
        }
        private void CopyCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            SmartDataGrid.CopyCommand_Executed(DataGridWords);
        }
        /// <summary>
        /// WPF queries this to enable or disable undo; it reflects SmartDataGrid's rating history.
        /// </summary>
        private void UndoCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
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
        /// <summary>
        /// Each toggle command flips a column-visibility setting through PropertiesSettings.
        /// </summary>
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
    }
}
