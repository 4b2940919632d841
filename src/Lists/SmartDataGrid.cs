using SolriLix.Hsk;
using SolriLix.Properties;
using SolriLix.Ratings;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace SolriLix.Lists
{
    /// <summary>
    /// What every word grid shares: its columns and context menu, sort and filter, ratings, and
    /// the selected word shown in the lookup pane.
    /// </summary>
    public static class SmartDataGrid
    {
        // Commands: the instances of AppCommands under the names the views use

        public static RoutedUICommand ToggleColumnHskWordCommand => AppCommands.ToggleColumnHskWord;
        public static RoutedUICommand ToggleColumnHskCharsCommand => AppCommands.ToggleColumnHskChars;
        public static RoutedUICommand ToggleColumnHskOldCommand => AppCommands.ToggleColumnHskOld;
        public static RoutedUICommand ToggleColumnRatingCommand => AppCommands.ToggleColumnRating;
        public static RoutedUICommand SetRating0Command => AppCommands.SetRating0;
        public static RoutedUICommand SetRating1Command => AppCommands.SetRating1;
        public static RoutedUICommand SetRating2Command => AppCommands.SetRating2;
        public static RoutedUICommand SetRating3Command => AppCommands.SetRating3;

        /// <summary>
        /// Header, entry property and the setting that shows it, of each optional column.
        /// </summary>
        private static readonly string[,] m_optionalColumns =
        {
            { "HSK", "HskWord", "IsColumnHskWordVisible" },
            { "HSK chars", "HskChars", "IsColumnHskCharsVisible" },
            { "Old HSK", "HskOld", "IsColumnHskOldVisible" },
            { "Rating", "Rating", "IsColumnRatingVisible" },
        };

        private static DataGrid m_contextGrid;

        // Setup

        /// <summary>
        /// Gives the grid its read-only columns the first time. Turning generation off also drops
        /// the columns it made from the entries' properties.
        /// </summary>
        private static void SetColumns(DataGrid grid)
        {
            if (!grid.AutoGenerateColumns)
            {
                return;
            }
            grid.AutoGenerateColumns = false;
            grid.IsReadOnly = true;
            AddColumn(grid, "Chinese", "Chinese");
            AddColumn(grid, "Pinyin", "Pinyin");
            AddColumn(grid, "Meaning", "Meaning").Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            for (int i = 0; i < m_optionalColumns.GetLength(0); i++)
            {
                var column = AddColumn(grid, m_optionalColumns[i, 0], m_optionalColumns[i, 1]);
                BindingOperations.SetBinding(column, VisibilityAttachedProperty.VisibilityProperty, new Binding(m_optionalColumns[i, 2]) { Source = Settings.Default });
            }
        }

        /// <summary>
        /// Header clicks are sorted by Sort, not by the grid itself.
        /// </summary>
        private static DataGridColumn AddColumn(DataGrid grid, string header, string path)
        {
            var column = new DataGridTextColumn { Header = header, Binding = new Binding(path), SortMemberPath = path, CanUserSort = false };
            grid.Columns.Add(column);
            return column;
        }

        /// <summary>
        /// Ratings, clipboard, undo and redo, and the optional columns. Each item acts on the grid.
        /// </summary>
        public static void SetContextMenu(DataGrid grid)
        {
            var menu = new ContextMenu();
            AddMenuItem(menu, grid, AppCommands.SetRating0, "Not rated");
            AddMenuItem(menu, grid, AppCommands.SetRating1, "Known");
            AddMenuItem(menu, grid, AppCommands.SetRating2, "Not sure");
            AddMenuItem(menu, grid, AppCommands.SetRating3, "Unknown");
            menu.Items.Add(new Separator());
            AddMenuItem(menu, grid, ApplicationCommands.Copy, null);
            AddMenuItem(menu, grid, ApplicationCommands.Undo, null);
            AddMenuItem(menu, grid, ApplicationCommands.Redo, null);
            menu.Items.Add(new Separator());
            RoutedUICommand[] toggles = { AppCommands.ToggleColumnHskWord, AppCommands.ToggleColumnHskChars, AppCommands.ToggleColumnHskOld, AppCommands.ToggleColumnRating };
            for (int i = 0; i < toggles.Length; i++)
            {
                AddMenuItem(menu, grid, toggles[i], m_optionalColumns[i, 0]).SetBinding(MenuItem.IsCheckedProperty, new Binding(m_optionalColumns[i, 2]) { Source = Settings.Default, Mode = BindingMode.OneWay });
            }
            grid.ContextMenu = menu;
        }

        /// <summary>
        /// A null header leaves the command's own text.
        /// </summary>
        private static MenuItem AddMenuItem(ContextMenu menu, DataGrid grid, ICommand command, string header)
        {
            var item = new MenuItem { Command = command, CommandTarget = grid };
            if (header != null)
            {
                item.Header = header;
            }
            menu.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Sorts by the given entry property, which Sort keeps as the last key.
        /// </summary>
        public static void SetInitialRanks(DataGrid grid, string column, ListSortDirection direction)
        {
            SetColumns(grid);
            foreach (var c in grid.Columns)
            {
                c.SortDirection = null;
            }
            grid.Items.SortDescriptions.Clear();
            grid.Items.SortDescriptions.Add(new SortDescription(column, direction));
            UpdateRatings(grid);
        }

        /// <summary>
        /// FIRST_FOUND keeps, for each word, only the entries of the first active dictionary that
        /// has it; ALL_FOUND keeps every entry.
        /// </summary>
        public static void SetFilter(DataGrid grid)
        {
            if (Settings.Default.FilterDictionaries != "FIRST_FOUND")
            {
                grid.Items.Filter = null;
                return;
            }
            var first = new Dictionary<string, int>();
            foreach (ListEntry e in grid.ItemsSource)
            {
                string word = GetWord(e);
                if (!first.ContainsKey(word) || e.RankActiveDictionary < first[word])
                {
                    first[word] = e.RankActiveDictionary;
                }
            }
            // The grid keeps this filter when its ItemsSource or the variants change, until the
            // next SetFilter: a word it did not count then passes.
            grid.Items.Filter = o => !first.TryGetValue(GetWord(o as ListEntry), out int rank) || rank == (o as ListEntry).RankActiveDictionary;
        }

        /// <summary>
        /// The form that the variants setting shows, and under which words are rated.
        /// </summary>
        private static string GetWord(ListEntry e)
        {
            return Settings.Default.IsTraditionalVariants ? e.Traditional : e.Simplified;
        }

        /// <summary>
        /// Fills the computed columns of every entry (word, rating, HSK levels) and redraws the
        /// rows.
        /// </summary>
        public static void UpdateRatings(DataGrid grid)
        {
            if (grid.ItemsSource == null)
            {
                return;
            }
            var app = Application.Current as App;
            foreach (ListEntry e in grid.ItemsSource)
            {
                e.Chinese = GetWord(e);
                e.Rating = app.DicScores.TryGetValue(e.Chinese, out RatingsItem item) ? item.S : 0;
                // Levels above 6 count as none; the old levels 1 to 4 are written 甲, 乙, 丙 and 丁.
                app.DictHsk.TryGetValue(e.Simplified, out HskWord hsk);
                e.HskWord = (hsk != null && hsk.Level <= 6) ? hsk.Level.ToString() : "";
                e.HskOld = (hsk != null && 1 <= hsk.LevelOld && hsk.LevelOld <= 4) ? "甲乙丙丁".Substring(hsk.LevelOld - 1, 1) : "";
                e.HskChars = string.Concat(e.Simplified.Select(c => app.DictHsk.TryGetValue(c.ToString(), out HskWord h) && h.Level <= 6 ? h.Level.ToString() : "-"));
            }
            grid.Items.Refresh();
        }

        // Selection

        /// <summary>
        /// Shows the selected entry in the lookup pane.
        /// </summary>
        internal static async Task ShowSelectedAsync(Selector list)
        {
            if (list.SelectedItem is IndexEntry entry)
            {
                await (Application.Current as App).ShowWordAsync(entry.Traditional, entry.Simplified, true);
            }
        }

        public static async Task SelectFirstItemAsync(DataGrid grid)
        {
            // A new selection is shown by SelectionChanged.
            if (grid.SelectedIndex != 0)
            {
                grid.SelectedIndex = 0;
            }
            else
            {
                await ShowSelectedAsync(grid);
            }
            grid.ScrollIntoView(grid.SelectedItem);
        }

        /// <summary>
        /// Shows the row clicked, also when it was already selected.
        /// </summary>
        public static async Task MouseUpAsync(DataGrid grid)
        {
            await ShowSelectedAsync(grid);
        }

        /// <summary>
        /// A selection made with the keyboard or by the code is shown at once; one made with the
        /// mouse is shown by MouseUpAsync when the button is released.
        /// </summary>
        public static async void SelectionChanged(DataGrid grid)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed || Mouse.RightButton == MouseButtonState.Pressed)
            {
                return;
            }
            await ShowSelectedAsync(grid);
        }

        /// <summary>
        /// A click on a column header (not on its resize gripper) sorts by that column, ascending
        /// then descending, and then by the initial rank.
        /// </summary>
        public static void Sort(DataGrid grid, MouseButtonEventArgs e)
        {
            var source = e.OriginalSource as DependencyObject;
            while (source != null && !(source is DataGridColumnHeader))
            {
                if (source is Thumb)
                {
                    return;
                }
                source = (source is Visual) ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }
            var column = (source as DataGridColumnHeader)?.Column;
            var sorts = grid.Items.SortDescriptions;
            if (column == null || sorts.Count == 0)
            {
                return;
            }
            var direction = (column.SortDirection == ListSortDirection.Ascending) ? ListSortDirection.Descending : ListSortDirection.Ascending;
            var initial = sorts[sorts.Count - 1];
            foreach (var c in grid.Columns)
            {
                c.SortDirection = null;
            }
            column.SortDirection = direction;
            sorts.Clear();
            sorts.Add(new SortDescription(column.SortMemberPath, direction));
            sorts.Add(initial);
        }

        // Context menu

        /// <summary>
        /// Checks the rating of the selected entry.
        /// </summary>
        public static void ContextMenuOpening(DataGrid grid)
        {
            if (grid.ContextMenu == null)
            {
                SetContextMenu(grid);
            }
            int rating = (grid.SelectedItem as ListEntry)?.Rating ?? -1;
            for (int i = 0; i <= 3; i++)
            {
                (grid.ContextMenu.Items[i] as MenuItem).IsChecked = (i == rating);
            }
            m_contextGrid = grid;
        }

        /// <summary>
        /// Gives the keyboard back to the grid, for the rating keys and Ctrl+C.
        /// </summary>
        public static void ContextMenuClosing()
        {
            m_contextGrid?.Focus();
            m_contextGrid = null;
        }

        // Ratings and clipboard

        /// <summary>
        /// Rates the words of the selected rows, as one undo step.
        /// </summary>
        public static async Task SetRatingAsync(DataGrid grid, int rating)
        {
            bool isNewStep = true;
            foreach (string word in grid.SelectedItems.Cast<ListEntry>().Select(GetWord).Distinct().ToList())
            {
                await RatingsTools.SetRatingAsync(word, rating, isNewStep);
                isNewStep = false;
            }
            UpdateRatings(grid);
        }

        /// <summary>
        /// One line per selected row: word, pinyin and meaning, separated by tabs.
        /// </summary>
        public static void CopyCommand_Executed(DataGrid grid)
        {
            Clipboard.SetText(string.Join("\r\n", grid.SelectedItems.Cast<ListEntry>().Select(e => GetWord(e) + "\t" + e.Pinyin + "\t" + e.Meaning)));
        }

        public static bool CanUndoRating()
        {
            return RatingsTools.CanUndo();
        }

        public static bool CanRedoRating()
        {
            return RatingsTools.CanRedo();
        }

        /// <summary>
        /// The current view and its grids then show the restored ratings.
        /// </summary>
        public static async Task UndoRatingAsync()
        {
            RatingsTools.Undo();
            await ViewController.UpdateAsync();
        }

        public static async Task RedoRatingAsync()
        {
            RatingsTools.Redo();
            await ViewController.UpdateAsync();
        }
    }
}
