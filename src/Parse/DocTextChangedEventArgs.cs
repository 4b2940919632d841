/*
 * Routed event arguments that carry two public flags, one telling whether a document's text
 * changed and one whether its media changed, both set by the constructor.
 */
using System.Windows;

namespace SolriLix.Parse
{
    public class DocTextChangedEventArgs : RoutedEventArgs
    {
        public bool IsTextChanged;
        public bool IsMediaChanged;
        public DocTextChangedEventArgs(
            RoutedEvent routedEvent, object source, 
            bool isTextChanged, bool isMediaChanged) : base(routedEvent, source)
        {
            IsTextChanged = isTextChanged;
            IsMediaChanged = isMediaChanged;
        }
    }
}
