/*
 * Routed event arguments that carry a StringCollection, Files, alongside the routed event and its
 * source.
 */
using System.Collections.Specialized;
using System.Windows;

namespace SolriLix.Parse {
    public class NewLinksEventArgs : RoutedEventArgs {
        public StringCollection Files;

        public NewLinksEventArgs (RoutedEvent routedEvent, object source, StringCollection files) : base(routedEvent, source) {
            Files = files ;
        }
    }
}
