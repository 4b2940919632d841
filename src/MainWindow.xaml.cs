/*
 * Builds and drives the application's main window. The constructor replaces the application's
 * merged resource dictionaries with the language dictionary and two shared ones, then builds the
 * XAML and registers one routed handler for tab closing. When the window loads, it fetches the
 * shared AppContext, shows the home view, and builds the dictionaries and then the hanzi index on
 * worker threads. After that it opens any startup file, refreshes the UI, hides the loader and
 * marks the app initialized. Most menu handlers write a setting, forward to an async App method,
 * or both. Tab closing keeps FrameTabs and App.TabModels in step, and a tab that refuses to close
 * also stops the window from closing.
 */
using SolriLix.FontChooser;
using SolriLix.Lookup;
using SolriLix.Options;
using SolriLix.Parse;
using SolriLix.Properties;
using SolriLix.TabItems;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SolriLix
{
    /// <summary>
    /// Application main window.
    /// Inspired by http://www.codeproject.com/Articles/29450/BrowserLayout-Two-doc-views-sharing-navigation-a
    /// and practical-wpf.com/mvvmdemo/index.php
    /// and https://www.codeproject.com/Articles/24041/SmartTabControl-A-More-Intelligent-WPF-Tab-Cont
    ///     (a TabControl with TabItem's that will resize to fit the available space)
    /// and http://www.codeproject.com/Articles/19424/Another-Approach-to-a-WPF-Customizable-Tab-User-Co
    ///     (A TabUserControl)
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set by CreatePopup once the dictionaries are built during Window_Loaded, so it is null
        /// before then; this window is its Owner.
        /// </summary>
        public PopupWindow m_popupWindow;
        public int NText = 0;           // Dictionary entry index in the Texts file.
        public int NList = 0;           // Dictionary entry index in the popup list.
        /// <summary>
        /// Window_Closing checks this for null before walking its items, and CloseTab reads its
        /// item count after a tab is removed.
        /// </summary>
        public TabControl FrameTabs;

        #region menu handlers

        /// <summary>
        /// Toggles simplified hanzi view.
        /// </summary>
        private void ViewSimplifiedCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the setting changes here; the ViewSimplified_Click handler for the same choice
            // also awaits App.UpdateAsync.
            Settings.Default.IsTraditionalVariants = false;
        }

        /// <summary>
        /// Toggles traditional hanzi view.
        /// </summary>
        private void ViewTraditionalCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // As with the simplified command, the view is not refreshed here.
            Settings.Default.IsTraditionalVariants = true;
        }

        public async void Hsk_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewHskAsync();
        }

        #endregion // menu handler

        /// <summary>
        /// List of all UserControls, among which at most one is visible in the MasterPane.
        /// </summary>
        private List<UserControl> ViewItems = new List<UserControl>();

        /// <summary>
        /// An easier to read alias of the global Application object.
        /// Odd: is not always assigned in constructor.
        /// </summary>
        private App App = Application.Current as App;

        public MainWindow()
        {
            try
            {
                // Clearing first keeps dictionaries from an earlier merge out of the lookup chain.
                // WPF searches merged dictionaries from last to first, so a key defined in
                // SharedNot wins over Shared, and Shared wins over the language dictionary.
                App.Resources.MergedDictionaries.Clear();
                string lang = Settings.Default.Lang;
                var dictionary = new ResourceDictionary();
                // This is a pack path into the referenced Langs assembly; for example, Lang "fr"
                // gives "/Langs;component/fr/Dictionary.xaml".
                dictionary.Source = new Uri("/Langs;component/" + lang + "/Dictionary.xaml", UriKind.Relative);
                App.Resources.MergedDictionaries.Add(dictionary);
                dictionary = new ResourceDictionary();
                dictionary.Source = new Uri("Shared/Lists/Dictionary.xaml", UriKind.Relative);
                App.Resources.MergedDictionaries.Add(dictionary);
                dictionary = new ResourceDictionary();
                dictionary.Source = new Uri("SharedNot/Lists/Dictionary.xaml", UriKind.Relative);
                App.Resources.MergedDictionaries.Add(dictionary);

                // This runs after the merge so that resource lookups made while the XAML loads can
                // find the localized strings.
                InitializeComponent();

                // CloseTabEvent is a routed event raised by each CloseableTabItem, so this single
                // window-level handler serves every tab.
                AddHandler(CloseableTabItem.CloseTabEvent, new RoutedEventHandler(CloseTab));
                App.ForegroundB = Settings.Default.ForegroundB.ToString();
                App.ForegroundC = Settings.Default.ForegroundC.ToString();
            }
            catch (Exception ex)
            {
                // Any failure in resource loading or XAML construction ends here, before the
                // window ever shows.
                MessageBox.Show("MainWindow: initialization failed.\n\n" + ex.Message,
                    Settings.Default.AppName, MessageBoxButton.OK, MessageBoxImage.Stop);
                if (ex is ReflectionTypeLoadException)
                {
                    // Only the first loader exception is shown, which is enough to name the
                    // assembly or type that failed to load.
                    MessageBox.Show((ex as ReflectionTypeLoadException).LoaderExceptions[0].Message,
                        "LoaderExceptions", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                // The process is ended outright with exit code 0 because the window cannot work
                // without its resources.
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Shows a warning when method names are still readable.
        /// </summary>
        private void CheckObfuscation()
        {
            if (MethodBase.GetCurrentMethod().Name == "CheckObfuscation")
            {
                Obfuscation.Text += " ! App ! ";
                WarningNotObfuscated.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Opens the file given on the command line, if any.
        /// </summary>
        public async Task OnAppInitedAsync()
        {
            // The Synchronizer is created before the startup-file checks, so it exists even when
            // no file was given.
            App.Sync = new Synchronizer();
            string path = App.StartupFile;
            if (path == null)
            {
                return;
            }
            if (!File.Exists(path))
            {
                MessageBox.Show("Le fichier '" + path + "'\nest absent ou a été déplacé.",
                    Settings.Default.AppName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The extension is lowercased, so "TEXT.WEN" also matches; any other extension in a
            // startup file is ignored here, while OpenFileAsync also accepts ".yin".
            if (Path.GetExtension(path).ToLower() == ".wen")
            {
                await App.ShowTabTextByPathAsync(path);
            }
        }

        private async void OpenCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.Title = Settings.Default.AppName;
            // The filter has two entries, "<label> (*.wen)|*.wen|<label> (*.yin)|*.yin", where
            // each label is a localized resource string.
            dlg.Filter = FindResource("s_ChineseTexts")?.ToString() + " (*.wen)|*.wen|" + FindResource("s_TracksFiles")?.ToString() + " (*.yin)|*.yin";
            dlg.FilterIndex = 0;
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            // ShowDialog returns a nullable bool, and both a cancel and a null result leave
            // without opening anything.
            if (dlg.ShowDialog() != true)
            {
                return;
            }
            await OpenFileAsync(dlg.FileName);
        }

        public async Task OpenFileAsync(string path)
        {
            // The path is lowercased first, so ".WEN" also matches. A tracks file opens in the track
            // editor; other extensions do nothing.
            if (Path.GetExtension(path.ToLower()) == ".wen")
            {
                // Files opened from the menu go through ParseFileAsync, while a startup file goes
                // straight to ShowTabTextByPathAsync.
                await App.ParseFileAsync(path);
            }
            else if (Path.GetExtension(path.ToLower()) == ".yin")
            {
                await App.ShowTabTracksByPathAsync(path);
            }
        }

        public void ShowLookupPane()
        {
            // Equal star widths split the remaining space 1:1 on either side of the 5‑pixel
            // splitter, and the lookup view is moved into the right-hand column.
            ColumnLeft.Width = new GridLength(1, GridUnitType.Star);
            ColumnSplitter.Width = new GridLength(5);
            ColumnRight.Width = new GridLength(1, GridUnitType.Star);
            Grid.SetColumn(LookupView, 2);
            Grid.SetRow(LookupView, 0);
            LookupView.Visibility = Visibility.Visible;
            // The chosen side is remembered in settings.
            Settings.Default.LookupPosition = "Right";
        }

        #region tabs

        private async void CloseTab(object source, RoutedEventArgs args)
        {
            // OriginalSource is the tab that raised CloseTabEvent; its DataContext is the TabModel
            // held in App.TabModels.
            var tab = args.OriginalSource as CloseableTabItem;
            var model = tab.DataContext as TabModel;
            // Closing() acts as a veto: when it returns false, the tab and its model are both left
            // in place.
            if (tab.Closing())
            {
                tab.Close();
                // The model is removed as well as the tab, so App.TabModels stays in step with the
                // visible tabs.
                App.TabModels.Items.Remove(model);

                App.CheckTabs();
                // When the last tab closes, the home view is shown so the main area is not left
                // empty.
                if (FrameTabs.Items.Count == 0)
                {
                    await App.ShowViewHomeAsync();
                }
            }
        }

        #endregion // Tabs

        public void ShowLoader()
        {
            // App.Context is assigned in Window_Loaded; unlike HideLoader, this does not check it
            // for null, so it must not be called before then.
            App.Context.LoaderVisibility = Visibility.Visible;
        }

        public void HideLoader()
        {
            // These guards let HideLoader run harmlessly before Window_Loaded has set the context.
            if (App != null && App.Context != null)
            {
                App.Context.LoaderVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Loads an entry in the popup window.
        /// </summary>
        public async Task ShowWordAsync(string traditional, string simplified, bool addToHistory)
        {
            // A hidden pane is first opened on the right, which also rewrites the column widths
            // and the LookupPosition setting.
            if (!LookupView.IsVisible)
            {
                ShowLookupPane();
            }
            await LookupView.ShowWordAsync(traditional, simplified, addToHistory);
        }

        #region settings handlers

        private async void ShowMainText_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowMainTextAsync();
        }

        private async void ShowMainList_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowMainListAsync();
        }

        public void CreatePopup()
        {
            // Each call replaces any earlier popup reference with a new window owned by this one.
            m_popupWindow = new PopupWindow();
            m_popupWindow.Owner = this;
        }

        public void UpdateComboDictionaries()
        {
            // I cannot find any XAML pattern to center a combobox text.
            if (App.Context == null)
            {
                return;
            }

            // Each TextBlock item is widened to the combo's full Width, which gives its XAML text
            // alignment the whole box to work with.
            for (int i = 0; i < cbDictionaries.Items.Count; i++)
            {
                var cbItem = cbDictionaries.Items[i] as ComboBoxItem;
                if (cbItem.Content is TextBlock)
                {
                    (cbItem.Content as TextBlock).Width = cbDictionaries.Width;
                }
            }
            string filter = Settings.Default.FilterDictionaries;
            // The item layout depends on the dictionary count. With 1 dictionary, item 0 is always
            // selected; with 2, items 1–2 are matched; with 0 or 3 and more, items 3–4 are
            // matched. For example, with 2 dictionaries and filter "ALL_FOUND", an item 2 tagged
            // "ALL_FOUND" gives SelectedIndex 2. If no Tag matches, the selection is left
            // unchanged.
            switch (App.ListDictionaries.Count)
            {
                case 1:
                    cbDictionaries.SelectedIndex = 0;
                    break;
                case 2:
                    for (int i = 1; i <= 2; i++)
                    {
                        var cbItem = cbDictionaries.Items[i] as ComboBoxItem;
                        if (cbItem.Tag as string == filter)
                        {
                            cbDictionaries.SelectedIndex = i;
                        }
                    }
                    break;
                default:
                    for (int i = 3; i <= 4; i++)
                    {
                        var cbItem = cbDictionaries.Items[i] as ComboBoxItem;
                        if (cbItem.Tag as string == filter)
                        {
                            cbDictionaries.SelectedIndex = i;
                        }
                    }
                    break;
            }
        }

        private async void Dictionaries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems[0] is the newly selected ComboBoxItem. Setting SelectedIndex in
            // UpdateComboDictionaries also raises this event.
            var cbItem = e.AddedItems[0] as ComboBoxItem;
            string filter = cbItem.Tag as string;
            // Only these two filter tags are forwarded to the App; selecting any other item does
            // nothing here.
            if (filter == "FIRST_FOUND" || filter == "ALL_FOUND")
            {
                await App.SetFilterDictionariesAsync(filter);
            }
        }

        private async void ShowAllDictionaries_Click(object sender, RoutedEventArgs e)
        {
            // The setting is written directly and the UI refreshed, without going through
            // SetFilterDictionariesAsync.
            Settings.Default.FilterDictionaries = "ALL_FOUND";
            await App.UpdateAsync();
        }

        private async void ShowFirstFoundDictionary_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.FilterDictionaries = "FIRST_FOUND";
            await App.UpdateAsync();
        }

        #endregion

        #region menu handlers

        private async void Series_Click(object sender, RoutedEventArgs e)
        {
            // A null query opens the series view without a type; the handlers below pass a
            // "type=…" query instead. Every series handler passes true as the second argument.
            await App.ShowViewSeriesAsync(null, true);
        }
        private async void Phon858_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewSeriesAsync("type=phon858", true);
        }
        private async void Etym177_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewSeriesAsync("type=etym177", true);
        }
        private async void Kangxi214_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewSeriesAsync("type=kangxi214", true);
        }

        private async void WiegerSeries_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewSeriesAsync("type=wieger_series", true);
        }

        private async void KanjiNetworks_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewSeriesAsync("type=howell_series", true);
        }

        private async void KangxiSeries_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewSeriesAsync("type=kangxi_series", true);
        }

        private async void About_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewAboutAsync();
        }

        private void ActiveDictionaries_Click(object sender, RoutedEventArgs e)
        {
            // The window is modal, so this blocks until the dialog is closed; its result is not
            // used.
            var wnd = new DlgDictionaries();
            wnd.Owner = this;
            wnd.ShowDialog();
        }

        public void ChineseFont_Click(object sender = null, RoutedEventArgs e = null)
        {
            SetChineseFont();
        }

        public void SetChineseFont()
        {
            // The FontChooser.dll is provided "as is" and cannot be modified.
            // This trick splits the problem : 
            // 1) in a temp TextBlock (any visual element would do),
            //    Chooser.SetPropertiesFromObject(Temp); initializes Chooser's controls
            // 2) Chooser.ShowDialog();    the user select its font
            // 3) Chooser.ApplyPropertiesToObject(Temp);   get back user choice
            FontChooser.FontChooser windowFontChooser = new FontChooser.FontChooser();
            windowFontChooser.Owner = this;

            var temp = new TextBlock();
            // The temporary block is seeded from the current settings, so the chooser opens on the
            // current font and size.
            temp.FontFamily = new FontFamily(Settings.Default.FontHanzi);
            temp.FontSize = Settings.Default.SizeHanzi;
            windowFontChooser.SetPropertiesFromObject(temp);

            var result = windowFontChooser.ShowDialog();
            if (result.Value)
            {
                windowFontChooser.ApplyPropertiesToObject(temp);
                // FontFamily.Source is the family name string, which is what the settings store
                // and what a new FontFamily is rebuilt from.
                string sFont = temp.FontFamily.Source;
                double fontSize = temp.FontSize;

                // App.FontHanzi takes the new family for the running app, and the settings keep it
                // for later reads. Nothing here calls Settings.Save.
                App.FontHanzi = new FontFamily(sFont);

                Settings.Default.FontHanzi = sFont;
                Settings.Default.SizeHanzi = fontSize;
            }
        }

        // https://www.codeproject.com/Articles/214619/Colors-ListBox-in-WPF.aspx  Using ListBoxes in WPF.
        // https://www.codeproject.com/Articles/161871/Fast-Color-Picker-for-WPF   Using ColorPicker in WPF.
        private void Colors_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is modal and owned by this window; its result is not read.
            var wnd = new DlgColors();
            wnd.Owner = this;
            wnd.ShowDialog();
        }

        private async void Credits_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewCreditsAsync();
        }

        private async void Disclaimer_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewDisclaimerAsync();
        }

        private async void History_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewHistoryAsync();
        }

        private async void Home_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewHomeAsync();
        }

        public void Quit_Click(object sender, RoutedEventArgs e)
        {
            // Close raises Window_Closing, where any tab can still cancel the shutdown.
            this.Close();
        }

        private async void Ratings_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewRatingsAsync();
        }

        private async void Search_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewSearchAsync(null);
        }

        private async void ViewTraditional_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.IsTraditionalVariants = true;
            await App.UpdateAsync();
        }

        private async void ViewSimplified_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.IsTraditionalVariants = false;
            await App.UpdateAsync();
        }

        public void SetLangEnglish_Click(object sender, RoutedEventArgs e)
        {
            SetLang("en");
        }

        public void SetLangFrench_Click(object sender, RoutedEventArgs e)
        {
            SetLang("fr");
        }

        private void SetLang(string lang)
        {
            // CultureInfo is supposed to manage language automatically with OS,
            // but it does not manage multilanguage wpf apps.
            // The only way to change language is a reboot.
            MessageBox.Show(FindResource($"s__ApplicationWillRestart_{lang}") as string,
                Settings.Default.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
            Settings.Default.Lang = lang;
            // The settings are saved before restarting, so the new process reads the new Lang when
            // its constructor merges the language dictionary.
            Settings.Default.Save();
            // A new instance of the same executable is started with the argument "/L" plus the
            // code, for example "/Lfr", and then this one shuts down.
            Process.Start(Environment.ProcessPath, "/L" + lang);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// English Wieger path names.
        /// </summary>
        private void SetWiegerEnglish_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.LangWieger = "en";
        }

        /// <summary>
        /// French Wieger path names.
        /// </summary>
        private void SetWiegerFrench_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.LangWieger = "fr";
        }

        private async void ShowTexts_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewTextsAsync();
        }

        #endregion  // menu handlers.

        #region event handlers

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Any other state, including minimized, records the window as not maximized.
            if (WindowState == WindowState.Maximized)
            {
                Settings.Default.IsWindowMaximized = true;
            }
            else
            {
                Settings.Default.IsWindowMaximized = false;
            }
        }

        /// <summary>
        /// All tabs need sometimes to save their data e.g.Series.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (FrameTabs != null)
            {
                // The loop walks from the last index down, so the remaining indices stay valid if
                // closing a tab removes it from Items.
                for (int i = FrameTabs.Items.Count - 1; i >= 0; i--)
                {
                    // Every item in FrameTabs is expected to be a BaseTabItem whose DataContext is
                    // a TabModel.
                    var tabItem = FrameTabs.Items[i] as BaseTabItem;
                    var tabModel = tabItem.DataContext as TabModel;
                    // The first tab that refuses to close cancels the whole window close. For
                    // example, with tabs 0–2 where tab 1 refuses, tab 2 is already closed while
                    // tabs 0 and 1 remain open.
                    if (tabItem.Closing())
                    {
                        tabItem.Close();
                        App.TabModels.Items.Remove(tabModel);
                    }
                    else
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Some events are raised because of ShowViewHome()/ShowContentView(),
        /// they are not caught by Window_Loaded.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The context must be in place before any code below uses App.Context, including
            // UpdateComboDictionaries and HideLoader.
            App.Context = FindResource("AppContext") as AppContext;
            App.FontHanzi = new FontFamily(Settings.Default.FontHanzi);

            // Show home panel immediately.
            await App.ShowViewHomeAsync();

            // Dictionary loading runs on a worker thread so the home view stays responsive, and it
            // is awaited before the popup is created.
            await Task.Run(() =>
            {
                App.InitDictionaries();
            });

            // Too late if placed in initialization. As document tabs probably loaded a Spinner, we can't freeze that.
            CreatePopup();

            CheckObfuscation();

            try
            {
                // Index full hanzi <=> components. Needs all hanzi.
                await Task.Run(() =>
                {
                    // The index is built only after InitDictionaries has completed, because it
                    // needs all the hanzi.
                    App.InitIndex();
                });
            }
            catch (Exception ex)
            {
                // On failure the method returns early: no startup file is opened, the loader stays
                // visible and IsAppInited stays false.
                await App.ShowErrorAsync(ex, FindResource("s_InitializationFailed") as string);
                return;
            }

            // A startup file is opened only once the dictionaries and index are ready.
            await OnAppInitedAsync();

            await CompleteInitializationAsync();

            // Unlock for background initialization.
            App.CompleteInitialization();

            // The flag is set last, so it becomes true only after every earlier step has
            // succeeded.
            App.Context.IsAppInited = true;
        }

        /// <summary>
        /// Cancel native mouse wheel behavior on main tab's ScrollViewer, 
        /// because a scrollviewer is not a MouseWheelEventHandler.
        /// Did not work when registered as an handler with +=.
        /// Reassign view after switching content (Series, etc.) => distinct method.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            // A wheel notch up has a positive Delta, so subtracting it scrolls up; for example,
            // one notch of 120 at offset 500 asks for offset 380. ScrollToVerticalOffset keeps the
            // request within the scrollable range.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            // Marking the event handled stops the ScrollViewer from also running its own wheel
            // scrolling, so each notch scrolls only once.
            e.Handled = true;
        }

        #endregion

        /// <summary>
        /// Hiding loader must be done after last binding operation Loading => Main.
        /// </summary>
        private async Task CompleteInitializationAsync()
        {
            await App.UpdateAsync(); // Refresh UI.
            // The loader is hidden only after the refresh finishes, so it covers the UI until the
            // refreshed bindings are in place.
            HideLoader();
        }

        public void Hsk1_Click(object sender, RoutedEventArgs e)
        {

        }

        public void Hsk12_Click(object sender, RoutedEventArgs e)
        {

        }

        public void Hsk13_Click(object sender, RoutedEventArgs e)
        {

        }

        public void Hsk14_Click(object sender, RoutedEventArgs e)
        {

        }

        public void Hsk15_Click(object sender, RoutedEventArgs e)
        {

        }

        public void Hsk16_Click(object sender, RoutedEventArgs e)
        {

        }

        public void HskOld1_Click(object sender, RoutedEventArgs e)
        {

        }

        public void HskOld12_Click(object sender, RoutedEventArgs e)
        {

        }

        public void HskOld13_Click(object sender, RoutedEventArgs e)
        {

        }

        public void HskOld14_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Like the other view items, the report, scores and tests handlers each await a single App
        /// method that shows their view.
        /// </summary>
        private async void Report_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewReportAsync();
        }

        private async void Scores_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewScoresAsync();
        }

        private async void Tests_Click(object sender, RoutedEventArgs e)
        {
            await App.ShowViewTestsAsync();
        }
    }
}
