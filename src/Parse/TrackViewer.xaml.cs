/*
 * Hyperlink labelled with a track number. When clicked, it asks its MainTextView to play from a
 * stored position or, when that position is negative, by track rank.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SolriLix.Parse {
    public partial class TrackViewer : Hyperlink {

        private MainTextView m_refText  ;
        private int m_rank ;
        private int m_position;

        public TrackViewer (MainTextView refText, int rank, int position) {
            InitializeComponent();
            m_refText = refText;
            m_rank = rank;
            m_position = position;
            // The link shows its track number, which UpdateTextTracks counts as well.
            Inlines.Add(rank.ToString());
        }

        private void Hyperlink_Click (object sender, RoutedEventArgs e) {
            // Any position of 0 or more takes priority over the rank.
            if(m_position >= 0) {
                m_refText.PlayByPosition(m_position);
            }
            else {
                m_refText.PlayByTrack(m_rank);
            }
        }
    }
}
