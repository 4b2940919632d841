using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SolriLix.Series;

namespace SolriLix.Controls
{
    /// <summary>
    /// The series frame's header: the series shown, and Back and Forward through the series
    /// history.
    /// </summary>
    public partial class HeaderSeries : UserControl
    {
        /// <summary>
        /// The frame that shows the series of the history.
        /// </summary>
        public FrameSeries FrameSeries { get; set; }

        public HeaderSeries()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the series of the query, e.g. "type=wieger_series&amp;c=仁&amp;mode=etym" as
        /// "Wieger 仁 etym".
        /// </summary>
        public void Update(string query)
        {
            Dictionary<string, string> values = SeriesTools.GetValues(query);
            string title = null;
            foreach (KeyValuePair<string, string> value in values)
            {
                title += value.Key == "type" ? GetTitle(value.Value) + " " : value.Value + " ";
            }
            Title.Text = title;
        }

        /// <summary>
        /// The name of each list, as on the frame's buttons.
        /// </summary>
        static string GetTitle(string type)
        {
            switch (type)
            {
                case "phon858": return "Phon 858";
                case "etym177": return "Etym 177";
                case "kangxi214": return "Kangxi 214";
                case "wieger_series": return "Wieger";
                case "howell_series": return "Howell";
                case "kangxi_series": return "Kangxi";
                default: return type;
            }
        }

        private async void Back_Click(object sender, RoutedEventArgs e)
        {
            string query = SeriesTools.GoBack();
            if (query != null)
                await FrameSeries.ShowSeriesAsync(query, false);
        }

        private async void Forward_Click(object sender, RoutedEventArgs e)
        {
            string query = SeriesTools.GoForward();
            if (query != null)
                await FrameSeries.ShowSeriesAsync(query, false);
        }
    }
}
