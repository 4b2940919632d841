using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SolriLix.Contracts;

namespace SolriLix
{
    /// <summary>
    /// Static entry points that act on the application's main window; every call goes through the
    /// single MainWindow field below.
    /// </summary>
    public static class ViewController
    {
        /// <summary>
        /// Read once when the class is first used, so the main window must already exist and be a
        /// MainWindow, else calls throw.
        /// </summary>
        private static MainWindow MainWindow = Application.Current.MainWindow as MainWindow;

        /// <summary>Changes control in the MasterPane of SolriLix. Refreshes the new view if it supports updating.
        /// </summary>
        public static async Task SetMasterViewAsync(UserControl view)
        {
            // The view is placed first so it is already shown while its update runs.
            MainWindow.MasterPane.Child = view;

            if (view is IUpdate)
            {
                await (view as IUpdate).UpdateAsync();
            }
        }

        /// <summary>"Refreshes" data in the "current" control (MasterPane.Child) of SolriLix.
        /// </summary>
        public static async Task UpdateAsync()
        {
            var view = MainWindow.MasterPane.Child;

            if (view is IUpdate)
            {
                await (view as IUpdate).UpdateAsync();
            }

            if (MainWindow.LookupView != null)
            {
                await MainWindow.LookupView.UpdateAsync();
            }

            // Runs last, after both views have finished updating.
            MainWindow.UpdateComboDictionaries();
        }
    }
}
