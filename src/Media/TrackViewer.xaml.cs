/*
 * Shows a track's rank on the board's ruler, shifted right in proportion to its position within
 * the media's duration. MediaTrack is the plain data each label is built from.
 */
using System.Windows;

namespace SolriLix.Media
{
    public partial class TrackViewer
    {
        public TrackViewer(MediaBoard Board, MediaTrack Track)
        {
            InitializeComponent();
            Text = Track.Rank.ToString();
            // The offset scales the position to the ruler width. For example, position 30 with
            // WidthRuler 600 and Duration 120 gives 30*600/120 = 150.
            var x = Track.Position * Board.WidthRuler / Board.Duration;
            Margin = new Thickness(x, 0, 0, 0);
        }
    }

    public class MediaTrack
    {
        public int Rank { get; set; }
        public int Begin { get; set; }
        public int Position { get; set; }
        public int End { get; set; }
        public bool IsEnd { get; set; }
        public bool IsSilence { get; set; }

        public MediaTrack(int Rank, int Begin, int Position, int End, bool IsEnd, bool IsSilence)
        {
            this.Rank = Rank;
            this.Begin = Begin;
            this.Position = Position;
            this.End = End;
            this.IsEnd = IsEnd;
            this.IsSilence = IsSilence;
        }
    }
}
