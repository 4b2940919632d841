/*
 * Places one track as a draggable marker on a media board's ruler, converting between milliseconds
 * and pixels with WidthRuler / Duration. The constructor turns the track's Begin and End into
 * pixel limits and positions the marker at Track.Position. Pressing the mouse captures it, moving
 * clamps the marker within those limits, and releasing converts the drop point back to
 * milliseconds, stores it in Position and notifies the board. A release outside the edit area puts
 * the marker back at Track.Position.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SolriLix.Media
{
    /// <summary>
    /// Logique d'interaction pour TrackMarker.xaml
    /// </summary>
    public partial class TrackMarker
    {
        private readonly MediaBoard Board;
        public MediaTrack Track;

        public double XMin;
        public double XMax;

        public int Position;
        public int PositionMove;

        private double m_delta = 0;
        private double m_global = 0;

        public TrackMarker(MediaBoard mediaBoard, MediaTrack track)
        {
            InitializeComponent();
            Board = mediaBoard;
            
            Track = track;

            // Pixel equals ms times WidthRuler over Duration; for example, Begin 2000 ms with
            // WidthRuler 800 and Duration 10000 gives XMin 160.
            XMin = track.Begin * Board.WidthRuler / Board.Duration;
            XMax = track.End * Board.WidthRuler / Board.Duration;

            SetPosition();

            this.textBlock.Text = track.Rank.ToString();
            Panel.SetZIndex(this, track.Rank);

            if (track.IsEnd)
            {
                this.Polygon.Fill = Brushes.Blue;
            }

            if (track.IsSilence)
            {
                this.Polygon.Fill = Brushes.DimGray;
            }

        }

        private void SetPosition()
        {
            var position = Track.Position * Board.WidthRuler / Board.Duration;

            // The 8-pixel shift centres the marker on the computed x, and the drag handlers add
            // the same 8 back.
            Margin = new System.Windows.Thickness(position - 8, 0, 0, 0);
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // double click
                Board.Play(Track);
                return;
            }

            // m_delta is the click's offset inside the marker, so dragging doesn't snap it to the
            // cursor; m_global is the press point, used on release to detect no movement.
            m_delta = e.GetPosition(this).X;
            m_global = e.GetPosition(Parent as System.Windows.UIElement).X;

            Mouse.Capture(this);
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (!IsMouseCaptured)
            {
                return;
            }

            var eventPosition = e.GetPosition(Parent as System.Windows.UIElement);

            double newX = eventPosition.X - m_delta + 8;

            if(newX < XMin)
            {
                newX = XMin;
            }
            else if(newX > XMax)
            {
                newX = XMax;
            }

            Margin = new System.Windows.Thickness(newX - 8, 0, 0, 0);

            // The No cursor stays set while the mouse is outside the edit area and is cleared on
            // release.
            Mouse.OverrideCursor = Board.IsInEditBoard(e) ? null : Cursors.No;
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsMouseCaptured)
            {
                return;
            }

            Mouse.Capture(null);
            Mouse.OverrideCursor = null;

            if (!Board.IsInEditBoard(e))
            {
                SetPosition();
                return;
            }

            var eventPosition = e.GetPosition(Parent as System.Windows.UIElement);

            // A release at the exact press x leaves Position unchanged and doesn't notify the
            // board.
            if(eventPosition.X == m_global)
            {
                return;
            }

            double newX = eventPosition.X - m_delta + 8;

            // position in ms
            int ms = (int)(Track.Begin + ((Track.End - Track.Begin) * (newX - XMin) / (XMax - XMin)));
            
            // The mapping is linear over XMin to XMax; with Begin 2000, End 4000, XMin 160, XMax
            // 320, a newX of 240 gives 3000 ms. The release point isn't clamped like in MouseMove,
            // so values beyond the limits are pinned to Begin or End here.
            if(newX <= XMin)
            {
                ms = Track.Begin;
            }
            else if (newX >= XMax)
            {
                ms = Track.End;
            }

            // Only Position receives the dropped time; Track.Position isn't changed here.
            Position = ms;

            // update markers' position
            Board.Marker_Changed(this);
        }

        private void DeleteTrack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Board.DeleteTrack(Track);
        }

        private void DeleteAllTracks_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Board.ResetTracks();
        }
    }
}
