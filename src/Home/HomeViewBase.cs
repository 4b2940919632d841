using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using SolriLix.Contracts;

namespace SolriLix.Home
{
    /// <summary>
    /// The home view of each language: its data context is the list of notifications gathered by
    /// the update checks, whose links open in the browser.
    /// </summary>
    public class HomeViewBase : UserControl, IUpdate
    {
        private App App = Application.Current as App;

        public HomeViewBase()
        {
            AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(Link_RequestNavigate));

            // Notifications come after the view is first shown, some from worker threads.
            App.Context.PropertyChanged += Context_PropertyChanged;
        }

        public Task UpdateAsync()
        {
            // A copy, so that the bound list is rebuilt at each update.
            DataContext = App.ListNotifications.ToList();

            return Task.CompletedTask;
        }

        private void Context_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "NumNotifications")
            {
                Dispatcher.InvokeAsync(UpdateAsync);
            }
        }

        private void Link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
