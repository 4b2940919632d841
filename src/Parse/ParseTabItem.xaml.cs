/*
 * Tab item that passes parse requests, the close check and refreshes on to the ParseView it hosts.
 */
using SolriLix.Contracts;
using System.Windows;
using System.Threading.Tasks;
using SolriLix.TabItems;

namespace SolriLix.Parse {
    public partial class ParseTabItem : CloseableTabItem, IUpdate {
        App App = Application.Current as App;

        public ParseTabItem () {
            InitializeComponent ( );
        }

        public void ParseText (string text) {
            ParseView.ParseText(text);
        }

        public void ParseFile (string path) {
            ParseView.ParseFile(path);
        }

        /// <summary>
        /// The view's Closing result is returned as the tab's own answer.
        /// </summary>
        public override bool Closing ( ) {
            return (Content as ParseView).Closing();
        }

        public async Task UpdateAsync ( ) {
            await (Content as ParseView).UpdateAsync();
        }
    }
}
