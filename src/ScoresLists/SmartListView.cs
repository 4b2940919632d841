using System.Threading.Tasks;
using System.Windows.Controls;

namespace SolriLix.ScoresLists
{
    /// <summary>
    /// The ListView twin of SmartDataGrid.
    /// </summary>
    public static class SmartListView
    {
        /// <summary>
        /// Shows the selected entry in the lookup pane.
        /// </summary>
        public static async Task SelectionChanged(ListView list)
        {
            await Lists.SmartDataGrid.ShowSelectedAsync(list);
        }
    }
}
