using System;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

namespace SolriLix
{
    /// <summary>
    /// Marshals open-file requests onto the thread whose synchronization context was captured at
    /// construction.
    /// </summary>
    public class Synchronizer
    {
        #region Private Members

        private readonly SynchronizationContext m_syncContext;

        private App App = System.Windows.Application.Current as App;

        #endregion Private Members

        /// <summary>
        /// Must be constructed on the UI thread; elsewhere the captured context may be null and
        /// Post would fail.
        /// </summary>
        public Synchronizer()
        {
            // Capture the current synchronization context. In our case the
            // synchronization context is DispatcherSynchronizationContext, because
            // the Synchronizer is created on the main UI thread, which had
            // created a DispatcherSynchronizationContext earlier.
            m_syncContext = SynchronizationContext.Current;
        }

        #region Public Methods

        /// <summary>
        /// Returns at once; the file is opened later on the captured context's thread.
        /// </summary>
        public void OnOpenFile(string path)
        {
            m_syncContext.Post(
                o =>
                {
                    OpenFile(path);
                },
                null);
        }

        #endregion Public Methods

        #region Private Methods

        private void OpenFile(string path)
        {
            var window = App.MainWindow as MainWindow;
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
            // Toggling Topmost lifts the window above others without leaving it pinned on top.
            window.Topmost = true;  // important
            window.Topmost = false; // important
            window.Focus();         // important
            window.OpenFileAsync(path);
        }

        #endregion Private Methods
    }

    #region Additional Classes

    /// <summary>
    /// Provides data for a second instance event.
    /// </summary>
    /// <typeparam name="TEventDataType">Event data type.</typeparam>
    public class SingleInstanceGenericEventArgs<TEventDataType> : EventArgs
    {
        public TEventDataType Data { get; set; }
    }

    #endregion Additional Classes
}
