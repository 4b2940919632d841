/*
 * Holds app-wide state as plain properties. Each setter stores the value and then raises
 * PropertyChanged with the property's name, so that bindings and subscribers read the new value.
 * The event is raised even when the value is unchanged. Handlers run on whichever thread did the
 * assignment. Listeners pick out what they need by name, as the home view does with
 * "NumNotifications".
 */
using System.ComponentModel;
using System.Windows;

namespace SolriLix
{
    /// <summary>
    /// State of the whole application, bound by the main window (resource "AppContext"). Worker
    /// threads write it too, so it is a plain INotifyPropertyChanged and not a DependencyObject.
    /// </summary>
    public class AppContext : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts Visible so that the loader shows before any code sets it; the other fields start
        /// at false, 0 or null.
        /// </summary>
        private Visibility m_loaderVisibility = Visibility.Visible;
        private bool m_isAppInited;
        private bool m_isTab;
        private int m_numActiveDictionaries;
        private string m_firstActiveDictionary;
        private string m_secondActiveDictionary;
        private int m_numNotifications;
        private bool m_isActiveRefText;
        private bool m_isHover;

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes raising the event with no subscriber do nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // Loader shown until the start-up is complete

        public Visibility LoaderVisibility
        {
            get { return m_loaderVisibility; }
            // Each name string must match its property exactly; a misspelled one leaves bindings
            // on that property stale with no error.
            set { m_loaderVisibility = value; OnPropertyChanged("LoaderVisibility"); }
        }
        public bool IsAppInited
        {
            get { return m_isAppInited; }
            set { m_isAppInited = value; OnPropertyChanged("IsAppInited"); }
        }
        public bool IsTab
        {
            get { return m_isTab; }
            set { m_isTab = value; OnPropertyChanged("IsTab"); }
        }

        // Dictionaries

        public int NumActiveDictionaries
        {
            get { return m_numActiveDictionaries; }
            set { m_numActiveDictionaries = value; OnPropertyChanged("NumActiveDictionaries"); }
        }
        public string FirstActiveDictionary
        {
            get { return m_firstActiveDictionary; }
            set { m_firstActiveDictionary = value; OnPropertyChanged("FirstActiveDictionary"); }
        }
        public string SecondActiveDictionary
        {
            get { return m_secondActiveDictionary; }
            set { m_secondActiveDictionary = value; OnPropertyChanged("SecondActiveDictionary"); }
        }

        // Notifications

        public int NumNotifications
        {
            get { return m_numNotifications; }
            // Each assignment notifies, even one that repeats the current count, so a listener
            // that rebuilds on this name rebuilds every time.
            set { m_numNotifications = value; OnPropertyChanged("NumNotifications"); }
        }

        // Text view

        public bool IsActiveRefText
        {
            get { return m_isActiveRefText; }
            set { m_isActiveRefText = value; OnPropertyChanged("IsActiveRefText"); }
        }
        public bool IsHover
        {
            get { return m_isHover; }
            set { m_isHover = value; OnPropertyChanged("IsHover"); }
        }
    }
}
