/*
 * Hosts the test screens by swapping its Content between the tests home, a test view, and, through
 * a test view, its result view. Create sets the model and shows home. Each start method records
 * the test type and builds the test model. If the test is empty it warns and keeps the current
 * screen; otherwise it shows the view and its first question. StartNextTest repeats the last type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SolriLix.Properties;

namespace SolriLix.Tests
{
    public partial class TestsView : UserControl
    {
        private App App = Application.Current as App;
        private TestsModel Model;

        /// <summary>
        /// Private so callers go through Create, which sets Model before ShowTestsHome uses it.
        /// </summary>
        private TestsView()
        {
            InitializeComponent();
        }

        public static TestsView Create()
        {
            TestsView view = new TestsView();
            view.Model = new TestsModel();
            view.ShowTestsHome();
            return view;
        }

        public void ShowTestsHome()
        {
            TestHomeView view = TestHomeView.Create();
            view.DataContext = Model;
            view.Frame = this;
            this.Content = view;
        }
        public void StartATest()
        {
            Model.TestType = "A";

            ATestModel model = ATestModel.Create();
            
            if(model.ListTest.Count == 0)
            {
                string message = FindResource("s_FileHasNoChineseWords") as string;

                MessageBox.Show(message, Settings.Default.AppName, MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }

            ATestView view = new ATestView(this);
            view.DataContext = model;

            Content = view;
            view.NextQuestion();
        }

        /// <summary>
        /// Callers cannot await an async void method, so failures are caught here and passed to
        /// App.ShowErrorAsync.
        /// </summary>
        public async void StartBTestAsync()
        {
            try
            {
                Model.TestType = "B";

                BTestModel model = BTestModel.Create();

                if (model.ListTest.Count == 0)
                {
                    string message = FindResource("s_FileHasNoChineseWords") as string;

                    MessageBox.Show(message, Settings.Default.AppName, MessageBoxButton.OK, MessageBoxImage.Warning);

                    return;
                }

                BTestView view = new BTestView(this);
                // DataContext is set before NextQuestion because the view's Model field is filled
                // from that change.
                view.DataContext = model;

                Content = view;
                view.NextQuestion();
            }
            catch (Exception ex)
            {
                await App.ShowErrorAsync(ex, null);
            }
        }

        public void StartNextTest()
        {
            switch (Model.TestType)
            {
                case "A":
                    StartATest();
                    break;
                case "B":
                // Any other value, including null before any test has started, starts test B.
                default:
                    StartBTestAsync();
                    break;
            }
        }
    }
}
