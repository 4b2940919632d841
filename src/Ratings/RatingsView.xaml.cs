/*
 * Builds and shows the grid of rated words. UpdateAsync takes every word in App.DicScores with S
 * above 0 and builds the rows in GetList on a background task. It then binds the rows to the grid,
 * ranks them by Rating in descending order and applies the filter. Selection, sorting, the context
 * menu, copying, rating, undo and redo are all passed to SmartDataGrid, and column toggles go to
 * PropertiesSettings.
 */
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

namespace SolriLix.Ratings
{
    /// <summary>
    /// The rated words (S from 1 to 3), most unknown first, with their dictionary entries.
    /// </summary>
    public partial class RatingsView : UserControl, IUpdate
    {
        private readonly App App = Application.Current as App;
        private List<ListEntry> m_list;

        public RatingsView()
        {
            InitializeComponent();
            SmartDataGrid.SetContextMenu(DataGridWords);
        }

        public async Task UpdateAsync()
        {
            // Words with S of 0 are left out. The keys are copied into a list here, so the
            // background task reads a fixed list rather than DicScores itself.
            var words = App.DicScores.Where(kvp => kvp.Value.S > 0).Select(kvp => kvp.Key).ToList();
            // GetList assigns m_list. The grid reads it only after this await, so it always gets
            // the finished list.
            await Task.Run(() => { GetList(words); });

            DataGridWords.ItemsSource = m_list;
            SmartDataGrid.SetInitialRanks(DataGridWords, "Rating", ListSortDirection.Descending);
            SmartDataGrid.SetFilter(DataGridWords);
        }

        /// <summary>
        /// One row per entry of each word in each active dictionary, or one bare row for a word
        /// that none has.
        /// </summary>
        private void GetList(List<string> words)
        {
            m_list = new List<ListEntry>();
            foreach (string word in words)
            {
                string search = VarTools.GetSearchReference(word);
                // The row count before this word lets the check below tell whether any dictionary
                // added a row for it.
                int count = m_list.Count;
                // Dictionaries are ranked from 1 in the order of App.ListDictionaries. For
                // example, entries of the second dictionary get RankActiveDictionary 2.
                int rank = 0;
                foreach (IChineseDictionary dictionary in App.ListDictionaries)
                {
                    ++rank;
                    // A null result from the lookup counts as no entries.
                    foreach (int id in dictionary.GetIdEntriesAll(search, false) ?? new int[0])
                    {
                        var entry = new ListEntry { RankActiveDictionary = rank };
                        entry.GetEntry(dictionary, id);
                        m_list.Add(entry);
                    }
                }
                if (m_list.Count == count)
                {
                    // The word fills both scripts, so a rated word that no dictionary has still
                    // gets a row.
                    m_list.Add(new ListEntry { Traditional = word, Simplified = word });
                }
            }
        }

        private async void DataGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            await SmartDataGrid.MouseUpAsync(DataGridWords);
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SmartDataGrid.SelectionChanged(DataGridWords);
        }

        private void DataGridWords_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SmartDataGrid.Sort(DataGridWords, e);
        }

        private void DataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            SmartDataGrid.ContextMenuOpening(DataGridWords);
        }

        private void DataGrid_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            SmartDataGrid.ContextMenuClosing();
        }

        /// <summary>
        /// The grid's commands: clipboard, undo and redo, and the ratings, whose value is the last
        /// digit of the command's name (SetRating0 to SetRating3).
        /// </summary>
        private async void GridCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Copy)
            {
                SmartDataGrid.CopyCommand_Executed(DataGridWords);
            }
            else if (e.Command == ApplicationCommands.Undo)
            {
                await SmartDataGrid.UndoRatingAsync();
            }
            else if (e.Command == ApplicationCommands.Redo)
            {
                await SmartDataGrid.RedoRatingAsync();
            }
            else
            {
                // Any command other than Copy, Undo or Redo lands here. Subtracting '0' from the
                // last character of the name gives its digit: "SetRating2" gives '2' - '0' = 2.
                await SmartDataGrid.SetRatingAsync(DataGridWords, (e.Command as RoutedUICommand).Name.Last() - '0');
            }
        }

        private void UndoRedoCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Any command other than Undo is treated as Redo.
            e.CanExecute = (e.Command == ApplicationCommands.Undo) ? SmartDataGrid.CanUndoRating() : SmartDataGrid.CanRedoRating();
        }

        private void ToggleColumnCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == AppCommands.ToggleColumnHskWord)
            {
                PropertiesSettings.ToggleColumnHskWord();
            }
            else if (e.Command == AppCommands.ToggleColumnHskChars)
            {
                PropertiesSettings.ToggleColumnHskChars();
            }
            else if (e.Command == AppCommands.ToggleColumnHskOld)
            {
                PropertiesSettings.ToggleColumnHskOld();
            }
            else
            {
                // Any command not matched above toggles the Rating column.
                PropertiesSettings.ToggleColumnRating();
            }
        }
    }
}
