using System;
using System.Windows;
using System.Windows.Controls;

namespace SolriLix.TabItems
{
    /// <summary>
    /// A tab whose header ends with a close button. The button raises CloseTabEvent, which bubbles
    /// up to the window that decides whether the tab closes.
    /// </summary>
    public class CloseableTabItem : BaseTabItem
    {
        public static readonly RoutedEvent CloseTabEvent = EventManager.RegisterRoutedEvent(
            "CloseTab", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CloseableTabItem));

        /// <summary>
        /// The header declared in XAML is set by then; it is moved into a panel that adds the close
        /// button after it.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            var header = Header as UIElement;
            Header = null;
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            if (header != null)
                panel.Children.Add(header);
            var button = new Button { Content = "×", Padding = new Thickness(2, 0, 2, 0), Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            button.Click += (sender, args) => RaiseEvent(new RoutedEventArgs(CloseTabEvent, this));
            panel.Children.Add(button);
            Header = panel;
        }
    }
}
