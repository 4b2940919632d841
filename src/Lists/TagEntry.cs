/*
 * A tag with an ID and Description fixed at construction and an IsChecked flag that can be bound:
 * every assignment to IsChecked notifies listeners.
 */
using System.ComponentModel;

namespace SolriLix.Lists
{
    /// <summary>
    /// A dictionary tag offered in the search's tag popups.
    /// </summary>
    public class TagEntry : INotifyPropertyChanged
    {
        private bool m_isChecked;

        public event PropertyChangedEventHandler PropertyChanged;

        public TagEntry(string id, string desc)
        {
            ID = id;
            Description = desc;
        }

        public string ID { get; }
        public string Description { get; }

        public bool IsChecked
        {
            get { return m_isChecked; }
            // Raises PropertyChanged on every set, including one that leaves the value unchanged.
            set { m_isChecked = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked")); }
        }
    }
}
