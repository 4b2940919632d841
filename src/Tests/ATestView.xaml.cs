/*
 * Runs one test session in the view: each question starts with its answers hidden, a reveal click
 * shows the word and the answer buttons, and an answer click records the choice and then either
 * moves on or shows the result panel. The model arrives through DataContext changes and must be
 * set before any click, because every handler uses it.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using SolriLix.Report;
using System.Threading.Tasks;

namespace SolriLix.Tests
{
    public partial class ATestView : TestBaseView
    {
        #region Fields
        public ATestModel Model;
        #endregion

        App App = Application.Current as App;

        public ATestView(TestsView Frame)
        {
            InitializeComponent();

            Result.Frame = this.Frame = Frame;
            Result.Visibility = Visibility.Collapsed;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Model = e.NewValue as ATestModel;
        }

        /// <summary>
        /// The chosen value comes from the clicked button's Tag, so each answer button needs an
        /// integer string there. Once Rank reaches Count, the session ends with the result.
        /// </summary>
        async private void Answer_Click(object sender, RoutedEventArgs e)
        {
            int answer = int.Parse((e.OriginalSource as Button).Tag as string);
            Model.SetAnswer(answer);

            if (Model.Rank < Model.Count)
            {
                NextQuestion();
            } else {
              await ShowResultAsync();
            }
        }

        async private void Reveal_Click(object sender, RoutedEventArgs args)
        {
            await App.ShowWordAsync(Model.RefEntry.Traditional, Model.RefEntry.Simplified, true);

            ButtonShow.Visibility = Visibility.Collapsed;
            Answers.Visibility = Visibility.Visible;
            Choice3.Focus();
        }

        public void NextQuestion()
        {
            Model.NextQuestion();

            Update(Pinyin);

            ButtonShow.Visibility = Visibility.Visible;
            Answers.Visibility = Visibility.Collapsed;
            ButtonShow.Focus();
        }

        async private Task ShowResultAsync()
        {
            await SetResultAsync(Result);
            Questions.Visibility = Visibility.Collapsed;
            Result.Visibility = Visibility.Visible;
        }     
    }
}
