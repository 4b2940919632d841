/*
 * Drives the meaning test screen. It takes its BTestModel from the DataContext and shows each
 * question's choice list. On a click it records the pick, shows the word, and swaps the list for a
 * coloured verdict. Answer_Click then moves to the next question or, after the last one, fills and
 * shows the result view.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace SolriLix.Tests
{
    public partial class BTestView : TestBaseView
    {
        public BTestModel Model;
        private App App = Application.Current as App;

        public BTestView(TestsView Frame) : base()
        {
            InitializeComponent();

            // The same TestsView becomes the Frame of this view and of the embedded result view,
            // so both navigate through it.
            Result.Frame = this.Frame = Frame;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Model stays null until a BTestModel arrives as DataContext; TestsView sets it before
            // the first NextQuestion call.
            Model = e.NewValue as BTestModel;
        }

        private void TestBaseView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                // Focus is queued at ContextIdle so it runs after higher-priority dispatcher work
                // on the newly shown view.
                Dispatcher.BeginInvoke(
                    DispatcherPriority.ContextIdle,
                    new Action(delegate ()
                    {
                        Focus();
                     }
            ));
            }
        }

        private async void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Reads the list's selected item; a release with no row selected is ignored.
            if (!(ListChoices.SelectedItem is BChoice selected))
                return;

            await CheckAnswerAsync(selected.Choice);
        }

        private async Task CheckAnswerAsync(int choice)
        {
            // SetAnswer runs first because it sets Model.Step, which chooses the images and border
            // colour below.
            Model.SetAnswer(choice);

            // Reads the second whitespace-separated token of the reference entry's Ids as
            // hexadecimal: Ids of "5 1A" gives index 26.
            int index = Convert.ToInt32(Model.RefEntry.Ids.Split()[1], 16);
            IndexEntry entry = new IndexEntry();
            Model.m_cdxTest.GetIndexEntry(index, entry);

            await App.ShowWordAsync(entry.Traditional, entry.Simplified, true);

            // Any Step other than Correct or NotSure shows the red verdict.
            switch (Model.Step)
            {
                case Steps.Correct:
                    ImageRed.Visibility = Visibility.Hidden;
                    ImageYellow.Visibility = Visibility.Hidden;
                    ImageGreen.Visibility = Visibility.Visible;
                    Border.BorderBrush = Brushes.LightBlue;
                    break;
                case Steps.NotSure:
                    ImageRed.Visibility = Visibility.Hidden;
                    ImageYellow.Visibility = Visibility.Visible;
                    ImageGreen.Visibility = Visibility.Hidden;
                    Border.BorderBrush = Brushes.Gold;
                    break;
                case Steps.Incorrect:
                default:
                    ImageRed.Visibility = Visibility.Visible;
                    ImageYellow.Visibility = Visibility.Hidden;
                    ImageGreen.Visibility = Visibility.Hidden;
                    Border.BorderBrush = Brushes.Red;
                    break;
            }

            // The choice list stays hidden until NextQuestion shows it again, so no second pick
            // can be made on this question.
            ListChoices.Visibility = Visibility.Hidden;
            CorrectAnswer.Visibility = Visibility.Visible;
            Result.Visibility = Visibility.Hidden;

            return;
        }


        private async void Answer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await NextStepAsync();
            }
            catch (Exception ex)
            {
                await App.ShowErrorAsync(ex, null);
            }
        }

        private async Task NextStepAsync()
        {
            // More questions remain while Rank is below Count; otherwise the results are shown.
            if (Model.Rank < Model.Count)
            {
                NextQuestion();
            }
            else
            {
                await ShowResultAsync();
            }
        }

        public void NextQuestion()
        {
            Model.ListChoices.Clear();

            Model.NextQuestion();

            // Setting ItemsSource to null first forces a rebind, since the same List instance is
            // reused and raises no change events.
            ListChoices.ItemsSource = null;
            ListChoices.ItemsSource = Model.ListChoices;
            ListChoices.Visibility = Visibility.Visible;

            CorrectAnswer.Visibility = Visibility.Hidden;

            Result.Visibility = Visibility.Hidden;

            // Clears the border after showing the correct answer
            Border.BorderBrush = Brushes.LightBlue;

            // Replays or hides the pinyin element according to the settings.
            Update(Pinyin);
        }

        private async Task ShowResultAsync()
        {
            await SetResultAsync(Result);

            CorrectAnswer.Visibility = Visibility.Hidden;

            Result.Visibility = Visibility.Visible;
        }
     }
}
