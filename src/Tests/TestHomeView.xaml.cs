/*
 * Test start page that restyles its option buttons from saved settings whenever it becomes
 * visible. The selected choice gets full opacity and 15 pt, and the rest are dimmed to 0.3 and 14
 * pt. Option clicks write a setting and refresh the affected buttons. The two start buttons check
 * the options before asking the hosting Frame to begin a test, so the host must assign Frame
 * before either is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolriLix.Tests
{
  public partial class TestHomeView : UserControl
  {
    public TestsView Frame;

    #region Constructor
    public static TestHomeView Create()
    {
      return new TestHomeView();
    }

    App App = Application.Current as App;

    private TestHomeView()
    {
      InitializeComponent();
    }
    #endregion
    #region Events handlers
    private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      bool visible = (bool)e.NewValue;
      if (!visible) return;
      
      Update();
    }

    private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      ScrollViewer sv = (ScrollViewer)sender;
      // Wheel-up gives a positive Delta, so subtracting it scrolls up by the raw delta in pixels.
      // Marking the event handled stops the default scroll from also applying.
      sv.ScrollToVerticalOffset(sv.VerticalOffset - e.Delta);
      e.Handled = true;
    }

    /// <summary>
    /// Full refresh, used on visibility and on variant, name or level changes; count and order
    /// clicks refresh only their own button group.
    /// </summary>
    private void Update()
    {
      UpdateVariants();
      UpdateHskLevel();
      UpdateCount();
      UpdateOrder();
      Report.ReportTools.UpdateCurrentGrade();
    }

    private void UpdateVariants()
    {
      if (Properties.Settings.Default.IsTraditionalTests)
      { 
        Simplified.Opacity = 0.3;
        Simplified.FontSize = 14.0;
        Traditional.Opacity = 1.0;
        Traditional.FontSize = 15.0;
      } else { 
        Simplified.Opacity = 1.0;
        Simplified.FontSize = 15.0;
        Traditional.Opacity = 0.3;
        Traditional.FontSize = 14.0;
      }
    }

    private void UpdateHskLevel()
    {
      int level = Properties.Settings.Default.TestHskLevel;
      for (int i = 1; i <= 6; i++)
      {
        // Buttons are looked up by name from Level1 to Level6, so the XAML must define all six.
        // With level 3, only Level3 is emphasized.
        Button button = this.FindName("Level" + i.ToString()) as Button;
        if (i == level)
        {
          button.Opacity = 1.0;
          button.FontSize = 15.0;
        } else {
          button.Opacity = 0.3;
          button.FontSize = 14.0;
        }
      }
    }

    private void UpdateCount()
    {
      int count = Properties.Settings.Default.TestCount;
      UpdateButtonCount(5, count);
      UpdateButtonCount(10, count);
      UpdateButtonCount(20, count);

    }

    /// <summary>
    /// Applies the same emphasis rule to the Count5, Count10 and Count20 buttons. A saved count of
    /// 10 highlights only Count10, and a value matching none of them leaves all three dimmed.
    /// </summary>
    private void UpdateButtonCount(int count, int currentCount)
    {
      Button button = this.FindName("Count" + count.ToString()) as Button;
      if (count == currentCount)
      {
        button.Opacity = 1.0;
        button.FontSize = 15.0;
      } else {
        button.Opacity = 0.3;
        button.FontSize = 14.0;
      }
    }

    private void UpdateOrder()
    {
      int order = Properties.Settings.Default.TestOrder;
      for (int i = 1; i <= 5; i++)
        UpdateButtonOrder(i, order);
    }

    private void UpdateButtonOrder(int order, int currentOrder)
    {
      Button button = this.FindName("Order" + order.ToString()) as Button;
      if (order == currentOrder)
      {
        button.Opacity = 1.0;
        button.FontSize = 15.0;
      } else {
        button.Opacity = 0.3;
        button.FontSize = 14.0;
      }
    }

    private void TestName_Click(object sender, RoutedEventArgs e)
    {
      PropertiesSettings.ToggleTestName();
      Update();
    }

    private void Traditional_Click(object sender, RoutedEventArgs e)
    {
      PropertiesSettings.SetTestHskTraditional();
      Update();
    }

    private void Simplified_Click(object sender, RoutedEventArgs e)
    {
      PropertiesSettings.SetTestHskSimplified();
      Update();
    }

    /// <summary>
    /// The level comes from the button's Tag string, so each level button's Tag must parse as an
    /// integer.
    /// </summary>
    private void HskLevel_Click(object sender, RoutedEventArgs e)
    {
      string level = (sender as Button).Tag as string;
      Properties.Settings.Default.TestHskLevel = int.Parse(level);
      Update();
    }

    private void Count_Click(object sender, RoutedEventArgs e)
    {
      string count = (sender as Button).Tag as string;
      Properties.Settings.Default.TestCount = int.Parse(count);
      UpdateCount();
    }

    private void Order_Click(object sender, RoutedEventArgs e)
    {
      string order = (sender as Button).Tag as string;
      Properties.Settings.Default.TestOrder = int.Parse(order);
      UpdateOrder();
    }

    private void ATest_Click(object sender, RoutedEventArgs e)
    {
      if (!CheckOptions()) return;
      
      Frame.StartATest();
    }

    private void BTest_Click(object sender, RoutedEventArgs e)
    {
      if (!CheckOptions()) return;

      Frame.StartBTestAsync();
    }
    #endregion

    /// <summary>
    /// Returns false after an informational message when App.B.ID matches one of two blocked cases:
    /// the first only for levels above 3, the second at any level.
    /// </summary>
    private bool CheckOptions()
    {
      if (App.B.ID == "cfacil" && Properties.Settings.Default.TestHskLevel > 3)
      {
        MessageBox.Show(FindResource("s_CFacilTestsLevels") as string,
          Properties.Settings.Default.AppName,
          MessageBoxButton.OK, MessageBoxImage.Information);
        return false;
      }

      if (App.B.ID == "ddb")
      {
        MessageBox.Show(FindResource("s_DDB: no tests available!") as string,
          Properties.Settings.Default.AppName,
          MessageBoxButton.OK, MessageBoxImage.Information);
        return false;
      }

      return true;
    }
  }
}
