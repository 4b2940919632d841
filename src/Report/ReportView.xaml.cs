/*
 * Lists the report for levels 1 to 6. Changing the grading scale or the test name rebuilds the
 * list.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SolriLix.Contracts;
using SolriLix.Properties;
using System.Collections.Generic;

namespace SolriLix.Report
{
    public partial class ReportView : UserControl, IUpdate
    {
        #region Fields

        App App = Application.Current as App;

        public List<EntryReport> ReportList = new List<EntryReport>();

        #endregion

        #region Methods

        public ReportView()
        {
            InitializeComponent();
            // ReportList is a plain List with no change notification, so UpdateAsync must call
            // Items.Refresh after rebuilding it.
            ReportListBox.ItemsSource = ReportList;
        }

        public async Task UpdateAsync()
        {
            ReportList.Clear();
            for (int level = 1; level <= 6; level++)
            {
                EntryReport report = EntryReport.Create(level, true);
                ReportList.Add(report);
            }
            ReportListBox.Items.Refresh();
        }

        private async void Grading_Click(object sender, RoutedEventArgs e)
        {
            int grading;
            // Steps the scale through 5, 100, 20, 10 and back to 5. Any other value goes to 100.
            switch (Settings.Default.Grading)
            {
                default:
                case 5:
                    grading = 100;
                    break;

                case 100:
                    grading = 20;
                    break;

                case 20:
                    grading = 10;
                    break;

                case 10:
                    grading = 5;
                    break;
            }
            Settings.Default.Grading = grading;
            await UpdateAsync();
        }

        private async void TestName_Click(object sender, RoutedEventArgs e)
        {
            PropertiesSettings.ToggleTestName();
            await UpdateAsync();
        }
        #endregion
    }
}
