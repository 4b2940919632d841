/*
 * Holds one tab's key, title, icon and document index, raising PropertyChanged with the property's
 * name on every set so bound views refresh, even when the value is unchanged. The four-argument
 * constructor treats the title as a resource key looked up in the running application.
 */
namespace SolriLix
{
    using System.ComponentModel;

    public class TabModel : INotifyPropertyChanged
    {

        protected string m_key;
        public string Key
        {
            get
            {
                return m_key;
            }
            set
            {
                m_key = value;
                OnPropertyChanged("Key");
            }
        }

        private string m_title;
        public string Title
        {
            get
            {
                return m_title;
            }
            set
            {
                m_title = value;
                OnPropertyChanged("Title");
            }
        }

        private string m_icon;
        public string Icon
        {
            get
            {
                return m_icon;
            }
            set
            {
                m_icon = value;
                OnPropertyChanged("Icon");
            }
        }

        private int m_docIndex = 0;
        public int DocIndex
        {
            get
            {
                return m_docIndex;
            }
            set
            {
                m_docIndex = value;
                OnPropertyChanged("DocIndex");
            }
        }
        /// <summary>
        /// Read once per instance by the field initializer; the as cast yields null when the
        /// current application is not an App.
        /// </summary>
        App App = System.Windows.Application.Current as App;

        public TabModel()
        {
        }

        public TabModel(string Key,int DocIndex, string Title, string Icon)
        {
            this.Key = Key;
            this.DocIndex = DocIndex;
            // A null Title leaves m_title null and raises no Title change; otherwise the
            // resource's value replaces the key, becoming null if that value is not a string.
            if (Title != null)
                this.Title = this.App.FindResource(Title) as string;


            this.Icon = Icon;
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }

}
