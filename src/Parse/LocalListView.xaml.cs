/*
 * Shows the list entries whose parses cover one clicked character of the parsed text, and
 * highlights the matching spans in the main text view. Update reads that position's entries from
 * the ParseModel and ranks them. It then works out a primary span and an overflow span, passes
 * both to MainTextView.SetSelection and rebinds the grid. SelectLocalWordAsync opens the longest
 * listed word and relies on Update having stored the MainTextView first. The remaining handlers
 * pass grid events and the rating, copy, undo and redo commands to SmartDataGrid, and the column
 * toggles to PropertiesSettings.
 */
using SolriLix.Lists;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SolriLix.Parse
{
    /// <summary>
    /// Interaction logic for LocalListView.xaml
    /// </summary>
    public partial class LocalListView : UserControl
    {
        /// <summary>
        /// Current application cast to App; the as operator leaves this null if the running
        /// Application is of another type.
        /// </summary>
        private App App = Application.Current as App;

        /// <summary>
        /// Stored by Update; SelectLocalWordAsync uses it afterwards to give focus back to the
        /// document view.
        /// </summary>
        private MainTextView m_mainTextView;

        /// <summary>
        /// One list reused across Update calls: cleared and refilled each time, and bound as the
        /// grid's ItemsSource.
        /// </summary>
        private List<ListEntry> m_list = new List<ListEntry>();

        public LocalListView()
        {
            InitializeComponent();
            SmartDataGrid.SetContextMenu(DataGridWords);
        }

        /// <summary>
        /// Rebuilds the list for the clicked hanzi; a null hanzi returns at once, leaving the list,
        /// the grid and the selection untouched.
        /// </summary>
        public void Update(MainTextView mainTextView, Hanzi hanzi)
        {
            if (hanzi == null)
            {
                return;
            }
            m_mainTextView = mainTextView;
            m_list.Clear();
            var parseModel = mainTextView.ParseModel;
            // A position without parse info still gets a one-character selection, with -1 and 0
            // for the overflow span and false as the last flag. The method then returns before the
            // grid is rebound.
            if (!parseModel.PosInfo.ContainsKey(hanzi.Position))
            {
                m_mainTextView.SetSelection(hanzi.Position, 1, -1, 0, hanzi, false);
                return;
            }
            // Entries are separated by whitespace, and each reads
            // "listIndex,parseIndex,parseLength": an index into ListAll, then the start and length
            // of that parse in the text. int.Parse throws on a non-numeric field.
            string posList = parseModel.PosInfo[hanzi.Position];
            var hashWords = new HashSet<string>();
            int textLimitFirst = -1;
            int textLimitLength = 0;
            int lengthLimitFirst = -1;
            int lengthLimitLength = 0;
            foreach (string entry in posList.Split())
            {
                // Split() with no arguments gives empty strings for runs of whitespace, and the
                // same entry text can repeat; both are skipped so each entry is listed once.
                if (entry.Length == 0 || hashWords.Contains(entry))
                {
                    continue;
                }
                hashWords.Add(entry);
                var indices = entry.Split(',');
                int listIndex = int.Parse(indices[0]);
                var listEntry = parseModel.ListAll[listIndex];
                // The rank in the Length column is ten times the character count, plus one when
                // the word starts with the clicked character. A two-character word starting there
                // gets 21, one that only contains it gets 20, and a three-character word gets 30
                // or 31. The descending sort therefore puts longer words first and breaks ties
                // toward words that begin at the click.
                listEntry.Length = 10 * listEntry.Traditional.Length;
                if (listEntry.Traditional[0] == hanzi.Text[0])
                {
                    listEntry.Length++;
                }
                m_list.Add(listEntry);
                int parseIndex = int.Parse(indices[1]);
                int parseLength = int.Parse(indices[2]);
                // The first listed entry defines the primary span; later entries can only widen
                // the overflow span.
                if (m_list.Count == 1)
                {
                    textLimitFirst = parseIndex;
                    textLimitLength = parseLength;
                }
                else
                {
                    // An entry counts only when it ends past the primary span. With a primary span
                    // at 5, length 2 (end 7), an entry at 6, length 3 ends at 9 and opens the
                    // overflow span at 6, length 3. An entry at 4, length 4 then ends at 8, which
                    // is not past 9, so nothing changes. The overflow start stays where the first
                    // overflowing entry put it.
                    if (parseIndex + parseLength > textLimitFirst + textLimitLength)
                    {
                        if (lengthLimitFirst < 0)
                        {
                            lengthLimitFirst = parseIndex;
                        }
                        if (parseIndex + parseLength > lengthLimitFirst + lengthLimitLength)
                        {
                            // The extended span runs from the first overflowing parse's start to
                            // the furthest end reached.
                            lengthLimitLength = parseIndex + parseLength - lengthLimitFirst;
                        }
                    }
                }
            }
            
            // Parses that start at the other characters of the primary span can also run past its
            // end, so each of those positions is scanned with the same overflow rule, without
            // adding list entries. When no entry was found, the span is -1 with length 0 and this
            // loop runs zero times.
            for (int pos = textLimitFirst + 1; pos < textLimitFirst + textLimitLength; pos++)
            {
                foreach (var entry in parseModel.PosInfo[pos].Split())
                {
                    if (entry.Length == 0)
                    {
                        continue;
                    }
                    var indices = entry.Split(',');
                    int parseIndex = int.Parse(indices[1]);
                    int parseLength = int.Parse(indices[2]);
                    if (parseIndex + parseLength > textLimitFirst + textLimitLength)
                    {
                        if (lengthLimitFirst < 0)
                        {
                            lengthLimitFirst = parseIndex;
                        }
                        if (parseIndex + parseLength > lengthLimitFirst + lengthLimitLength)
                        {
                            lengthLimitLength = parseIndex + parseLength - lengthLimitFirst;
                        }
                    }
                }
            }
            // With no usable entries this passes -1 and 0 for the primary span as well as for the
            // overflow span.
            m_mainTextView.SetSelection(textLimitFirst, textLimitLength, lengthLimitFirst, lengthLimitLength, hanzi, true);

            // m_list is the same instance on every call, so assigning it again would not count as
            // a change; clearing ItemsSource first makes the grid rebind to the refilled list.
            DataGridWords.ItemsSource = null;
            DataGridWords.ItemsSource = m_list;
            SmartDataGrid.SetInitialRanks(DataGridWords, "Length", ListSortDirection.Descending);
            SmartDataGrid.SetFilter(DataGridWords);

            // An empty list hides the grid and shows the no-result warning in its place.
            if (m_list.Count > 0)
            {
                DataGridWords.Visibility = Visibility.Visible;
                WarningNoResult.Visibility = Visibility.Collapsed;
            }
            else
            {
                DataGridWords.Visibility = Visibility.Collapsed;
                WarningNoResult.Visibility = Visibility.Visible;
            }

            SmartDataGrid.UpdateRatings(DataGridWords);
        }

        /// <summary>
        /// Picks the grid item with the longest Traditional text, going through the items in their
        /// current view order; because the comparison is strict, the earliest item wins a tie. It
        /// shows that word through App.ShowWordAsync, then gives keyboard focus back to the
        /// document view. An empty grid does nothing.
        /// </summary>
        public async Task SelectLocalWordAsync()
        {
            if (DataGridWords.Items.Count == 0)
            {
                return;
            }
            ParseEntry selectedWord = null;
            foreach (ParseEntry item in DataGridWords.Items)
            {
                if (selectedWord == null)
                {
                    selectedWord = item;
                }
                else
                {
                    int itemLength = item.Traditional.Length;
                    int lengthSelected = selectedWord.Traditional.Length;
                    if (itemLength > lengthSelected)
                    {
                        selectedWord = item;
                    }
                }
            }
            await App.ShowWordAsync(selectedWord.Traditional, selectedWord.Simplified, true);
            m_mainTextView.DocumentView.Focus();
        }

        private async void PopupList_Click(object sender, RoutedEventArgs e)
        {
            // Clicks from other elements in the popup list are ignored; the hyperlink's Tag is
            // expected to hold the ParseEntry to show.
            if (e.OriginalSource is Hyperlink == false)
            {
                return;
            }
            var hyperlink = e.OriginalSource as Hyperlink;
            ParseEntry item = hyperlink.Tag as ParseEntry;
            await App.ShowWordAsync(item.Traditional, item.Simplified, true);
        }

        private async void DataGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            await SmartDataGrid.MouseUpAsync(sender as DataGrid);
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SmartDataGrid.SelectionChanged(sender as DataGrid);
        }

        private void DataGridWords_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SmartDataGrid.Sort(sender as DataGrid, e);
        }

        private void DataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs args)
        {
            SmartDataGrid.ContextMenuOpening(sender as DataGrid);
        }

        private void DataGrid_ContextMenuClosing(object sender, ContextMenuEventArgs args)
        {
            SmartDataGrid.ContextMenuClosing();
        }

        /// <summary>
        /// The four rating commands differ only in the value, 0 to 3, passed to
        /// SmartDataGrid.SetRatingAsync.
        /// </summary>
        private async void SetRating0Command_Executed(object sender, ExecutedRoutedEventArgs args)
        {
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

        /// <summary>
        /// Undo and redo are enabled only while SmartDataGrid reports a rating change it can undo
        /// or redo.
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

        private void ToggleColumnHskWordCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            PropertiesSettings.ToggleColumnHskWord();
        }

        private void ToggleColumnRatingCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PropertiesSettings.ToggleColumnRating();
        }
    }
}
