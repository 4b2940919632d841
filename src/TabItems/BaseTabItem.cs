using System.Windows.Controls;

namespace SolriLix.TabItems
{
    /// <summary>
    /// A tab of the reader that may refuse to close, for instance to save its document first.
    /// </summary>
    public class BaseTabItem : TabItem
    {
        /// <summary>
        /// Returns true when the tab may close.
        /// </summary>
        public virtual bool Closing()
        {
            return true;
        }

        /// <summary>
        /// Removes the tab from its TabControl; the tab model is left to the caller.
        /// </summary>
        public void Close()
        {
            ItemsControl.ItemsControlFromItemContainer(this).Items.Remove(this);
        }
    }
}
