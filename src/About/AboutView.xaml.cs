/*
 * Fills the About view's name and version texts: the private constructor, reached only through
 * Create, copies the name from the settings and has App format the executing assembly's version.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using SolriLix.Properties;

namespace SolriLix.About
{
    /// <summary>
    /// The program's name and version.
    /// </summary>
    public partial class AboutView : UserControl
    {
        private App App = Application.Current as App;

        private AboutView()
        {
            InitializeComponent();

            AppName.Text = Settings.Default.AppName;
            VersionText.Text = App.FormatVersion(Assembly.GetExecutingAssembly().GetName().Version);
        }

        public static AboutView Create()
        {
            return new AboutView();
        }
    }
}
