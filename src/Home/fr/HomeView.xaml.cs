namespace SolriLix.Home.fr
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
