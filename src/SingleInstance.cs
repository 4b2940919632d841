using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

namespace SolriLix
{
    /// <summary>
    /// Keeps one running instance per Guid: a named mutex held for the life of the process tells
    /// the first instance, which reads the arguments of later ones from a named pipe.
    /// </summary>
    public class SingleInstance
    {
        #region Private Members

        private readonly string m_name;

        private readonly Mutex m_mutex;

        private readonly bool m_isFirstInstance;

        private readonly int m_timeout = 5000;

        #endregion Private Members

        public SingleInstance(Guid identifier)
        {
            m_name = identifier.ToString();
            m_mutex = new Mutex(true, m_name, out m_isFirstInstance);
        }

        public bool IsFirstInstance
        {
            get { return m_isFirstInstance; }
        }

        /// <summary>
        /// Raised on the listening thread, once for each string a later instance passes.
        /// </summary>
        public event EventHandler<SingleInstanceGenericEventArgs<string>> ArgumentsReceived;

        #region Public Methods

        public void ListenForArgumentsFromSuccessiveInstances()
        {
            var thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        public void PassArgumentsToFirstInstance(string argument)
        {
            using (var client = new NamedPipeClientStream(".", m_name, PipeDirection.Out))
            {
                client.Connect(m_timeout);
                using (var writer = new StreamWriter(client))
                {
                    writer.Write(argument);
                }
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// One connection carries one string; a failed connection is dropped and the next awaited.
        /// </summary>
        private void Listen()
        {
            while (true)
            {
                try
                {
                    using (var server = new NamedPipeServerStream(m_name, PipeDirection.In))
                    {
                        server.WaitForConnection();
                        using (var reader = new StreamReader(server))
                        {
                            string data = reader.ReadToEnd();
                            ArgumentsReceived?.Invoke(this, new SingleInstanceGenericEventArgs<string> { Data = data });
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        #endregion Private Methods
    }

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
