/*
 * Word search screen: the text box and buttons pick a search method on SearchModel, and
 * DoSearchAsync runs the model's search off the UI thread, then rebinds and re-ranks the grid,
 * filters it, and sets selection and the no-result message. The B and C tag popups copy the
 * checked tag IDs into the model before searching again, as do the clear buttons and the AND
 * boxes. Grid events and commands go to SmartDataGrid, and column toggles go to
 * PropertiesSettings. UpdateAsync, from IUpdate, runs a full search or only a refilter, depending
 * on what ListContext reports.
 */
using SolriLix.Contracts;
using SolriLix.Lists;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolriLix.Search
{
  public partial class SearchView : UserControl, IUpdate
  {
    /// <summary>
    /// Replaced whenever the DataContext changes, so handlers always act on the bound model.
    /// </summary>
    public SearchModel Model;

    private App App = Application.Current as App;

    /// <summary>
    /// Tracks whether the data and the filter are still valid; only UpdateAsync reads and refreshes
    /// it.
    /// </summary>
    readonly private ListContext m_context = new ListContext();

    public SearchView()
    {
      InitializeComponent();

      // Instanciate Model and register it as the data context.
      this.Model = new SearchModel();
      this.DataContext = this.Model;

      // Setups ContextMenu.
      SmartDataGrid.SetContextMenu(DataGridWords);
    }

    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Any new SearchModel context gets its tag lists loaded here.
      this.Model = e.NewValue as SearchModel;
      this.Model.InitTags();
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      SearchText.SelectAll();
      SearchText.Focus();
    }

    /// <summary>
    /// Both flags are read before Update so they describe the state before this refresh.
    /// </summary>
    public async Task UpdateAsync()
    {
      bool data = m_context.IsValidData();
      bool filter = m_context.IsValidFilter();

      m_context.Update();

      // Stale data needs a full search, which also reapplies the filter; a stale filter alone only
      // needs SetFilter. Ratings are refreshed either way.
      if (!data) { await DoSearchAsync(); }
      else if (!filter) { SmartDataGrid.SetFilter(DataGridWords); }

      SmartDataGrid.UpdateRatings(DataGridWords);
    }

    /// <summary>
    /// Each keystroke copies the text to the model and to the SearchText setting; no search is run
    /// here.
    /// </summary>
    private void SearchText_TextChanged(object sender = null, TextChangedEventArgs e = null)
    {
      Model.UpdateSearchText(SearchText.Text);
      Properties.Settings.Default.SearchText = SearchText.Text;
    }

    public async Task SearchAsync(string w)
    {
      // Setting Text raises TextChanged, so the model gets the word before the search below.
      SearchText.Text = w;
      Model.SetMethod(Searches.Anywhere);
      await DoSearchAsync();
    }

    /// <summary>
    /// Optional parameters let TopPanel_KeyDown call this handler directly.
    /// </summary>
    private async void SearchAnywhere_Click(object sender = null, RoutedEventArgs e = null)
    {
      Model.SetMethod(Searches.Anywhere);
      await DoSearchAsync();
      SetSelection();
    }

    private async void SearchStart_Click(object sender, RoutedEventArgs e)
    {
      Model.SetMethod(Searches.Start);
      await DoSearchAsync();
      SetSelection();
    }

    private async void SearchEnd_Click(object sender, RoutedEventArgs e)
    {
      Model.SetMethod(Searches.End);
      await DoSearchAsync();
      SetSelection();
    }

    private async void SearchExact_Click(object sender = null, RoutedEventArgs e = null)
    {
      Model.SetMethod(Searches.Exact);
      await DoSearchAsync();
      SetSelection();
    }

    /// <summary>
    /// DoSearch runs on a thread-pool thread; the await resumes on the UI thread, so the grid can
    /// be touched afterwards.
    /// </summary>
    private async Task DoSearchAsync()
    {
      await Task.Run(() => Model.DoSearch());

      // "Refresh" the DataGrid (otherwise the DataGrid is not updated (in casting the SortDescriptions to null)).
      DataGridWords.ItemsSource = null;
      // Clearing ItemsSource first makes the grid rebind even when ListCurrent is the same
      // collection.
      DataGridWords.ItemsSource = Model.ListCurrent;

      // New results start sorted by Length, shortest first.
      SmartDataGrid.SetInitialRanks(DataGridWords, "Length", ListSortDirection.Ascending);
      SmartDataGrid.SetFilter(DataGridWords);
      SetSelection();

      // The No result message shows when no row is left after the filter.
      NoResult.Visibility = DataGridWords.Items.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// With no rows, focus goes back to the text box with its text selected, so the user can type
    /// over it at once.
    /// </summary>
    private void SetSelection()
    {
      if (DataGridWords.Items.Count > 0)
      {
        // Select the first entry.
        DataGridWords.SelectedIndex = 0;
        return;
      }

      SearchText.SelectAll();
      SearchText.Focus();
    }

    private void TopPanel_KeyDown(object sender, KeyEventArgs e)
    {
      // Only Return starts a search, and only when there is text; it then runs as an Anywhere
      // search.
      if (e.Key != Key.Return) { return; }
      if (SearchText.Text.Length == 0) { return; }

      SearchAnywhere_Click();
    }

    private void ClearSearchText_Click(object sender, RoutedEventArgs e)
    {
      // This raises TextChanged, which empties the model text and the setting, but no new search
      // runs.
      SearchText.Text = String.Empty;
      SearchText.Focus();
    }

    private void TagsB_Click(object sender, RoutedEventArgs e)
    {
      PopupB.IsOpen = true;
      // Nulling ItemsSource before reassigning makes the list redraw with the current IsChecked
      // state of each tag.
      ListPopupB.ItemsSource = null;
      ListPopupB.ItemsSource = Model.ListTagsB;
    }

    private void TagsC_Click(object sender, RoutedEventArgs e)
    {
      PopupC.IsOpen = true;
      ListPopupC.ItemsSource = null;
      ListPopupC.ItemsSource = Model.ListTagsC;
    }

    /// <summary>
    /// TagsUserB is rebuilt from scratch, so tags unchecked in the popup are dropped.
    /// </summary>
    private async void PopupB_Closed(object sender, EventArgs e)
    {
      Model.TagsUserB.Clear();
      foreach (var tag in Model.ListTagsB)
      {
        if (!tag.IsChecked) { continue; }
        Model.TagsUserB.Add(tag.ID);
      }

      // Updates the search.
      RecapTagsB.DataContext = null;
      ClearTagsB.DataContext = null;
      // Reassigning the same object would not refresh bindings, so the null step above forces the
      // recap and clear controls to rebind.
      RecapTagsB.DataContext = ClearTagsB.DataContext = Model;

      await DoSearchAsync();
    }

    /// <summary>
    /// Same steps as PopupB_Closed, for the C tags.
    /// </summary>
    private async void PopupC_Closed(object sender, EventArgs e)
    {
      Model.TagsUserC.Clear();
      foreach (var tag in Model.ListTagsC)
      {
        if (!tag.IsChecked) { continue; }
        Model.TagsUserC.Add(tag.ID);
      }

      // Updates the search.
      RecapTagsC.DataContext = null;
      ClearTagsC.DataContext = null;
      RecapTagsC.DataContext = ClearTagsC.DataContext = Model;

      await DoSearchAsync();
    }

    /// <summary>
    /// The model resets the B tags, and after the rebind the search runs with no B tag filter.
    /// </summary>
    private async void ClearTagsB_Click(object sender, RoutedEventArgs e)
    {
      Model.ClearTagsB();

      // Updates the search.
      RecapTagsB.DataContext = null;
      ClearTagsB.DataContext = null;
      RecapTagsB.DataContext = ClearTagsB.DataContext = Model;

      await DoSearchAsync();
    }

    /// <summary>
    /// Same as ClearTagsB_Click, for the C tags.
    /// </summary>
    private async void ClearTagsC_Click(object sender, RoutedEventArgs e)
    {
      Model.ClearTagsC();

      // Updates the search.
      RecapTagsC.DataContext = null;
      ClearTagsC.DataContext = null;
      RecapTagsC.DataContext = ClearTagsC.DataContext = Model;

      await DoSearchAsync();
    }

    private async void IsAndB_Changed(object sender, RoutedEventArgs e)
    {
      // The box shows IsAndB; when ClearTagsB has already reset it, its own search follows.
      bool isAnd = (sender as CheckBox).IsChecked == true;
      // Skips when the model already holds the box's value, so a change pushed from the model does
      // not run a second search.
      if (Model.IsAndB == isAnd) { return; }
      Model.IsAndB = isAnd;

      // Updates the search.
      RecapTagsB.DataContext = null;
      ClearTagsB.DataContext = null;
      RecapTagsB.DataContext = ClearTagsB.DataContext = Model;

      await DoSearchAsync();
    }

    private async void IsAndC_Changed(object sender, RoutedEventArgs e)
    {
      // The box shows IsAndC; when ClearTagsC has already reset it, its own search follows.
      bool isAnd = (sender as CheckBox).IsChecked == true;
      // Same guard as IsAndB_Changed, for the C tags.
      if (Model.IsAndC == isAnd) { return; }
      Model.IsAndC = isAnd;

      // Updates the search.
      RecapTagsC.DataContext = null;
      ClearTagsC.DataContext = null;
      RecapTagsC.DataContext = ClearTagsC.DataContext = Model;

      await DoSearchAsync();
    }

    private void CloseWarning_Click(object sender, RoutedEventArgs e)
    {
      // Hiding the warning only needs the model flag cleared; the binding does the rest.
      Model.IsWarning = false;
    }

    /// <summary>
    /// Grid mouse, selection, sort and context-menu events all go to SmartDataGrid for the grid
    /// that sent them.
    /// </summary>
    private async void DataGrid_MouseUp(object sender, MouseButtonEventArgs args)
    {
      await SmartDataGrid.MouseUpAsync(sender as DataGrid);
    }

    private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs args)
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
    /// Each rating command from 0 to 3 passes its own fixed value to SetRatingAsync.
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
    /// Undo and Redo are enabled only while SmartDataGrid reports rating history in that direction.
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
      // Column visibility toggles go to PropertiesSettings.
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
