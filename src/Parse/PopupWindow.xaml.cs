/*
 * A popup window placed next to a character shown in a document viewer. The constructor records
 * the rightmost screen edge across all monitors and puts the window at a default spot below the
 * top of the main window. MovePopup later moves it beneath the character at a TextPointer and
 * keeps its right edge within that recorded edge. Hovering over the close hyperlink swaps its
 * image between two icons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SolriLix.Parse
{
    /// <summary>
    /// Logique d'interaction pour PopupWindow.xaml
    /// </summary>
    public partial class PopupWindow : Window
    {
        private App App = Application.Current as App;
        /// <summary>
        /// The rightmost x coordinate of any screen, computed once when the window is built.
        /// </summary>
        private int m_xMax = 0;
        public PopupWindow()
        {
            InitializeComponent();

            var screens = System.Windows.Forms.Screen.AllScreens;
            foreach (var screen in screens)
            {
                int maxX = screen.Bounds.X + screen.Bounds.Width;
                if (maxX > m_xMax)
                    m_xMax = maxX;
            }

            this.Left = 100;
            // Starts 9/20 of the main window's height below its top; for example, a top of 0 and a
            // height of 800 give 360.
            this.Top = App.MainWindow.Top + 9 * App.MainWindow.ActualHeight/20;
        }

        private void OnEnterClose(object sender, RoutedEventArgs e)
        {
            // The hyperlink's first inline is expected to be an InlineUIContainer that holds an
            // Image.
            Hyperlink hyperlink = e.OriginalSource as Hyperlink;

            ((hyperlink.Inlines.FirstInline as InlineUIContainer).Child as Image).Source = new BitmapImage(new Uri("pack://application:,,,/Shared/Images/popup/closeMedium.png"));
        }

        private void OnLeaveClose(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = e.OriginalSource as Hyperlink;

            ((hyperlink.Inlines.FirstInline as InlineUIContainer).Child as Image).Source = new BitmapImage(new Uri("pack://application:,,,/Shared/Images/popup/close.png"));
        }

        public void MovePopup(Visual viewer, TextPointer pointer)
        {try
            {
                // If any step here throws, the window is left where it was. An empty character
                // rectangle also leaves it unmoved.
                Rect r = pointer.GetCharacterRect(pointer.LogicalDirection);
                if (r.IsEmpty) return;
                Point p = new Point(r.X, r.Y);
                p = viewer.PointToScreen(p);

                // Left is clamped so the window does not pass the rightmost screen edge. Example:
                // with m_xMax 1920, Width 400 and p.X 1700, Left becomes 1520.
                if (p.X + Width < m_xMax)
                    Left = p.X;
                else
                    Left = m_xMax - Width;
                // Placing the window one and a half character heights below the character's top
                // keeps it off the line being read.
                Top = p.Y + r.Height * 1.5;
            }
            catch  
            {}
        }

        void Close_Click(object sender, RoutedEventArgs e)
        {
            // Gives focus back to the owner window.
            Owner.Activate();
        }
    }
}
