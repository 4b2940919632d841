/*
 * Numbered marker control that stores a rank, a position and two flags, and colours itself from
 * those flags when enabled. The rank is shown as text and kept in sync by SetRank; the position is
 * only stored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace SolriLix.Parse
{
    public partial class TrackMarker : UserControl
    {
        /// <summary>
        /// The fields are public and can be set directly, but only SetRank also updates the
        /// displayed number.
        /// </summary>
        public int Rank;
        public int Position;
        public bool IsEnd;
        public bool IsSilence;

        public TrackMarker(int Rank, int Position, bool IsEnd, bool IsSilence)
        {
            this.Rank = Rank;
            this.Position = Position;
            this.IsEnd = IsEnd;
            this.IsSilence = IsSilence;
            InitializeComponent();
            textBlock.Text = Rank.ToString();
        }

        public void SetRank(int rank)
        {
            this.Rank = rank;
            textBlock.Text = rank.ToString();
        }

        public void SetPosition(int position)
        {
            Position = position;
        }

        public void Enable(bool enable)
        {
            if(enable)
            {
                // End markers are blue, silence markers grey and others red; the end flag wins
                // when both flags are set. Disabled markers all use salmon and tomato, whatever
                // their flags.
                if (IsEnd)
                    grid.Background = Brushes.Blue;
                else if (IsSilence)
                    grid.Background = Brushes.Gray;
                else
                    grid.Background = Brushes.Red;
                textBlock.Foreground = Brushes.White;
            }
            else
            {
                grid.Background = Brushes.LightSalmon;
                textBlock.Foreground = Brushes.Tomato;
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("TextMarker.Delete_Click");
        }
    }
}
