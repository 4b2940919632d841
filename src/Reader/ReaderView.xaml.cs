/*
 * Forwards an update request to the content of the selected tab of its tab control, awaiting that
 * content's own update when it implements IUpdate; otherwise nothing is updated.
 */
namespace SolriLix.Reader
{
    using SolriLix.Contracts;
    using System.Threading.Tasks;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ReaderView.xaml
    /// </summary>
    public partial class ReaderView : UserControl, IUpdate
    {
        public ReaderView()
        {
            InitializeComponent();
        }

        public async Task UpdateAsync()
        {
            int selectedIndex = TabControl.SelectedIndex;
            // SelectedIndex is -1 when no tab is selected, so there is nothing to update.
            if (selectedIndex < 0)
            {
                return;
            }
            var item = TabControl.Items[selectedIndex] as TabItem;
            var content = item.Content;
            // Tab content that does not implement IUpdate is skipped and the task completes
            // without work.
            if (content is IUpdate)
            {
                await ((IUpdate)content).UpdateAsync();
            }
        }
    }
}
