/*
 * Shared base for the test screens. It keeps the TestsView used for navigation, replays the pinyin
 * reveal for each question, and fills a ResultView when a test ends.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SolriLix.Properties;

namespace SolriLix.Tests
{
    public class TestBaseView : UserControl
    {
        public TestsView Frame;
        private System.Windows.Media.Animation.Storyboard m_storyboardPinyin;
        private App App = Application.Current as App;

        public TestBaseView () : base() { }

        protected void Close_Click(object sender, RoutedEventArgs e)
        {
            Frame.ShowTestsHome();
        }

        protected void Update(FrameworkElement pinyin)
        {
            if (Settings.Default.TestShowPinyin)
            {
                // The storyboard is found once and reused; later calls stop it first so each
                // question restarts the reveal.
                if (m_storyboardPinyin == null)
                {
                    m_storyboardPinyin = FindResource("StoryboardPinyin") as System.Windows.Media.Animation.Storyboard;
                }
                else
                {
                    m_storyboardPinyin.Stop();
                }
                m_storyboardPinyin.Begin(pinyin);
            }
            else
            {
                pinyin.Visibility = Visibility.Hidden;
            }
        }

        protected async Task SetResultAsync(ResultView Result)
        {

            TestBaseModel model = DataContext as TestBaseModel;

            // Scores are updated before Result.Init reads ListTest, and the grade report is
            // updated after both.
            await model.UpdateScoresAsync();

            Result.Init(model.ListTest);

            Report.ReportTools.UpdateCurrentGrade();
        }
    }
}
