using System.Collections.ObjectModel;

namespace SolriLix
{
    /// <summary>
    /// The models of the reader's tabs, kept in the same order as its tab items.
    /// </summary>
    public class ListTabModels
    {
        public ObservableCollection<TabModel> Items { get; } = new ObservableCollection<TabModel>();

        /// <summary>
        /// The number after the highest one in use, so that unsaved texts are numbered from 1.
        /// </summary>
        public int GetNextDocIndex()
        {
            int docIndex = 0;

            foreach (TabModel model in Items)
            {
                if (model.DocIndex > docIndex)
                {
                    docIndex = model.DocIndex;
                }
            }

            return docIndex + 1;
        }

        /// <summary>
        /// New tabs go after the open ones.
        /// </summary>
        public int GetInsertionIndex(TabModel model)
        {
            return Items.Count;
        }

        public int IndexOf(string key)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Key == key)
                {
                    return i;
                }
            }

            return -1;
        }

        // Keys: one per view type and file, or per view type and unsaved document

        public string GetKey(ViewTypes type, string path)
        {
            return type + ":" + path;
        }

        public string GetKey(ViewTypes type, int docIndex)
        {
            return type + "#" + docIndex;
        }
    }
}
