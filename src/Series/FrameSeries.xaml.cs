/*
 * Shows one of six series views at a time, chosen by the "type" value parsed from a query string,
 * and keeps the tab buttons, language buttons and header in step with it. ShowSeriesAsync stores
 * the query, saves it as the last series, may add it to history, and then calls UpdateAsync.
 * UpdateAsync picks the matching child, selects it through SelectItemAsync, and refreshes the
 * header and the language buttons. When the control loads, every child is collapsed and the last
 * saved query is shown again. The constructor is private, so instances come only from Create.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SolriLix.Series
{
	public partial class FrameSeries : UserControl, Contracts.IUpdate
    {
        //////////////////////////////
        /// Section: Attributes
        //////////////////////////////
        string m_query;
        /// <summary>
        /// These two fields track the visible child and its tab button. They stay null until the
        /// first selection, so SelectItemAsync has nothing to clear the first time.
        /// </summary>
        UserControl m_selectedItem = null;
        Button m_selectedBtnItem = null;

        //////////////////////////////
        /// Section: Constants
        //////////////////////////////
        static App App = App.Current as App;

        //////////////////////////////
        /// Section: Constructors
        //////////////////////////////
        private FrameSeries()
        {
            InitializeComponent();

            // Gives the header a reference back to this frame before any query is shown.
            Header.FrameSeries = this;
        }
        public static FrameSeries Create()
        {
            return new FrameSeries();
        }


        //////////////////////////////
        /// Section: Public functions
        //////////////////////////////
        public async Task ShowSeriesAsync(string query, bool addToHistory)
        {
            m_query = query;
            // The query is saved before the null check, so a null query also replaces the stored
            // last series.
            Properties.Settings.Default.LastSeries = m_query;

            // A null query still reaches UpdateAsync, which returns at once, but it is never added
            // to history.
            if (query != null && addToHistory)
                SeriesTools.AddToHistory(query);

            await UpdateAsync();
        }
        //////////////////////////////
        /// Section: Events
        //////////////////////////////
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Collapses every child and dims every tab button so none looks selected until
            // UpdateAsync picks one.
            ClearItem(Phon858, BtnPhon858);
            ClearItem(Etym177, BtnEtym177);
            ClearItem(Kangxi214, BtnKangxi214);
            ClearItem(WiegerSeries, BtnWiegerSeries);
            ClearItem(HowellSeries, BtnHowellSeries);
            ClearItem(KangxiSeries, BtnKangxiSeries);

            // m_query is already set here only if ShowSeriesAsync ran before loading; otherwise
            // the saved last series is restored. Either way it is added to history again.
            if (m_query == null)
                m_query = Properties.Settings.Default.LastSeries;

            await ShowSeriesAsync(m_query, true);
        }
        //////////////////////////////
        /// Section: Implemeting IUpdate functions
        //////////////////////////////
        public async Task UpdateAsync()
        {
            if (m_query == null)
                return;

            // Only the "type" key is read. A query without it, or with an unknown type, leaves the
            // current selection as it is but still updates the header and language buttons.
            Dictionary<string, string> values = SeriesTools.GetValues(m_query);

            if (values.ContainsKey("type"))
            {
                switch (values["type"])
                {
                    case "phon858":
                        // The list receives the whole query string, not only its type, and keeps
                        // it so its button can show it again later. It gets it before SelectItemAsync
                        // refreshes it.
                        Phon858.Query = m_query;
                        await SelectItemAsync(Phon858, BtnPhon858, true);
                        break;
                    case "etym177":
                        Etym177.Query = m_query;
                        await SelectItemAsync(Etym177, BtnEtym177, true);
                        break;
                    case "kangxi214":
                        Kangxi214.Query = m_query;
                        await SelectItemAsync(Kangxi214, BtnKangxi214, true);
                        break;
                    case "wieger_series":
                        // Unlike the first three lists, these views are selected and refreshed
                        // first and only then get the query, through ShowSeries rather than a
                        // Query property.
                        await SelectItemAsync(WiegerSeries, BtnWiegerSeries, true);
                        WiegerSeries.ShowSeries(m_query);
                        break;
                    case "howell_series":
                        await SelectItemAsync(HowellSeries, BtnHowellSeries, true);
                        HowellSeries.ShowSeries(m_query);
                        break;
                    case "kangxi_series":
                        await SelectItemAsync(KangxiSeries, BtnKangxiSeries, true);
                        KangxiSeries.ShowSeries(m_query);
                        break;
                }
            }
            Header.Update(m_query);
            // The active language button gets opacity 1.0 and size 15, the other 0.5 and 14, the
            // same styling SelectItemAsync and ClearItem give to tab buttons.
            if (Properties.Settings.Default.LangWieger == "fr")
            {
                BtnFR.Opacity = 1.0;
                BtnFR.FontSize = 15;
                BtnEN.Opacity = 0.5;
                BtnEN.FontSize = 14;
            }
            else
            {
                BtnFR.Opacity = 0.5;
                BtnFR.FontSize = 14;
                BtnEN.Opacity = 1.0;
                BtnEN.FontSize = 15;
            }
        }
        //////////////////////////////
        /// Section: Events
        //////////////////////////////
        private void ZoomSeriesMinus_Click(object sender, RoutedEventArgs e)
        {
            // One step is one slider tick, clamped to the slider's minimum; for example, size 12
            // with tick 2 and minimum 11 becomes 11. Only the setting is written here.
            double newValue = Properties.Settings.Default.SizeSeries - SliderSeries.TickFrequency;
            if (newValue < SliderSeries.Minimum)
                newValue = SliderSeries.Minimum;
            Properties.Settings.Default.SizeSeries = newValue;
        }
        private void ZoomSeriesPlus_Click(object sender, RoutedEventArgs e)
        {
            // Same step as zooming out, clamped to the slider's maximum instead.
            double newValue = Properties.Settings.Default.SizeSeries + SliderSeries.TickFrequency;
            if (newValue > SliderSeries.Maximum)
                newValue = SliderSeries.Maximum;
            Properties.Settings.Default.SizeSeries = newValue;
        }
        private async void Phon858_Click(object sender, RoutedEventArgs e)
        {
            // Each tab button shows again the query its child last held and adds it to history
            // again.
            await ShowSeriesAsync(Phon858.Query, true);
        }
        private async void Etym177_Click(object sender, RoutedEventArgs e)
        {
            await ShowSeriesAsync(Etym177.Query, true);
        }
        private async void Kangxi214_Click(object sender, RoutedEventArgs e)
        {
            await ShowSeriesAsync(Kangxi214.Query, true);
        }
        private async void WiegerSeries_Click(object sender, RoutedEventArgs e)
        {
            await ShowSeriesAsync(WiegerSeries.Query, true);
        }
        private async void HowellSeries_Click(object sender, RoutedEventArgs e)
        {
            await ShowSeriesAsync(HowellSeries.Query, true);
        }
        private async void KangxiSeries_Click(object sender, RoutedEventArgs e)
        {
            await ShowSeriesAsync(KangxiSeries.Query, true);
        }


        //////////////////////////////
        /// Section: Private functions
        /// ///////////////////////////
        private async Task SelectItemAsync(UserControl item, Button btnItem, bool showLang)
        {
            // Clearing the previous child first keeps a single child visible. Selecting the same
            // child again clears it and then shows it again.
            if (m_selectedItem != null)
                ClearItem(m_selectedItem, m_selectedBtnItem);
            m_selectedItem = item;
            m_selectedBtnItem = btnItem;
            item.Visibility = Visibility.Visible;
            btnItem.Visibility = Visibility.Visible;
            btnItem.Opacity = 1.0;
            btnItem.FontSize = 15;
            // Every call in this class passes true, so selecting a child always shows the language
            // buttons.
            if (showLang)
                BtnFR.Visibility = BtnEN.Visibility = Visibility.Visible;
            else
                BtnFR.Visibility = BtnEN.Visibility = Visibility.Collapsed;
            // The header is refreshed before the child's own update, and UpdateAsync refreshes it
            // again afterwards.
            Header.Update(m_query);
            // Each child passed here must implement Contracts.IUpdate, because the result of the
            // as cast is called directly.
            await (item as Contracts.IUpdate).UpdateAsync();
        }
        private void ClearItem(UserControl item, Button btnItem)
        {
            item.Visibility = Visibility.Collapsed;
            btnItem.Opacity = 0.5;
            btnItem.FontSize = 14;
        }
        private async void BtnEN_Click(object sender, RoutedEventArgs e)
        {
            // The setting is written first so the app-wide update that follows reads the new
            // language. This handler does not restyle the buttons itself.
            Properties.Settings.Default.LangWieger = "en";
            await App.UpdateAsync();
        }
        private async void BtnFR_Click(object sender, RoutedEventArgs e)
        {
            // Same as the English handler, with "fr".
            Properties.Settings.Default.LangWieger = "fr";
            await App.UpdateAsync();
        }
    }
}
