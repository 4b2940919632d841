namespace SolriLix.Home.en
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : HomeViewBase
    {
        public HomeView()
        {
            InitializeComponent();
        }
    }
}
