using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace SolriLix.Media
{
    /// <summary>
    /// Plays a media file over a ruler of its tracks. In Reader mode the ruler shows the rank of
    /// each track and playback pauses at the end of the track it started in; in Active mode the
    /// tracks are markers that can be added (F6, F7 silence, F8 end), dragged and deleted.
    /// </summary>
    public partial class MediaBoard : UserControl
    {
        public enum Modes
        {
            Reader,
            Active,
        }

        private const double HeightRuler = 44;
        private const double HeightVideoMax = 240;
        private const int StepMove = 1000;

        public IMediaFrame Frame;
        public List<MediaTrack> Tracks = new List<MediaTrack>();
        /// <summary>
        /// Length of the media in ms, 0 until it has opened.
        /// </summary>
        public double Duration;

        private Modes m_mode;
        private string m_pathMedia;
        private bool m_isPlaying;
        /// <summary>
        /// Position in ms where playback pauses, or -1 to play on.
        /// </summary>
        private int m_stop = -1;
        private DispatcherTimer m_timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };

        public MediaBoard()
        {
            InitializeComponent();
            m_timer.Tick += Timer_Tick;
        }

        public double WidthRuler
        {
            get { return Ruler.ActualWidth; }
        }

        /// <summary>
        /// Tracks that can be played: the end marks are left out.
        /// </summary>
        public int NumTracks
        {
            get { return Tracks.Count(track => !track.IsEnd); }
        }

        private int PositionPlayer
        {
            get { return (int)Player.Position.TotalMilliseconds; }
        }

        // ** Loading

        /// <summary>
        /// A new file drops the tracks of the previous one; the frame adds its own when the media
        /// has opened.
        /// </summary>
        public void SetMediaFile(string pathMedia)
        {
            if (pathMedia == m_pathMedia)
                return;
            m_pathMedia = pathMedia;
            PausePlayer();
            Duration = 0;
            Tracks.Clear();
            ShowTracks();
            Player.Source = pathMedia == null ? null : new Uri(pathMedia);
            // In manual mode the media opens, and MediaOpened comes, once it is paused or played.
            if (pathMedia != null)
                Player.Pause();
        }

        /// <summary>
        /// A reader with no media hides the board; the track editor shows it even empty.
        /// </summary>
        public void Update(string pathMedia, Modes mode)
        {
            SetMode(mode);
            Visibility = pathMedia == null && mode == Modes.Reader ? Visibility.Collapsed : Visibility.Visible;
            SetMediaFile(pathMedia);
        }

        public void SetMode(Modes mode)
        {
            m_mode = mode;
        }

        public double GetHeight()
        {
            return HeightRuler + (Player.HasVideo ? Math.Min(Player.NaturalVideoHeight, HeightVideoMax) : 0);
        }

        public void UpdateAxis()
        {
            Axis.X2 = WidthRuler;
            ShowTracks();
            ShowPosition();
        }

        private void Ruler_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateAxis();
        }

        private void Player_MediaOpened(object sender, RoutedEventArgs e)
        {
            Duration = Player.NaturalDuration.HasTimeSpan ? Player.NaturalDuration.TimeSpan.TotalMilliseconds : 0;
            Frame.Media_Opened();
            UpdateAxis();
        }

        /// <summary>
        /// Playback pauses at the end of the media, and when the board leaves the screen, for
        /// instance on a change of tab.
        /// </summary>
        private void Player_MediaEnded(object sender, RoutedEventArgs e)
        {
            PausePlayer();
        }

        private void Board_Unloaded(object sender, RoutedEventArgs e)
        {
            PausePlayer();
        }

        // ** Tracks

        /// <summary>
        /// Inserts a track in time order. A negative position, an end mark with no time, stands
        /// for the end of the media. The caller shows the tracks afterwards.
        /// </summary>
        public void AddTrack(int position, bool isEnd, bool isSilence)
        {
            if (position < 0)
                position = (int)Duration;
            int index = Tracks.FindIndex(track => track.Position > position);
            Tracks.Insert(index < 0 ? Tracks.Count : index, new MediaTrack(0, 0, position, 0, isEnd, isSilence));
            SetTracks();
        }

        /// <summary>
        /// Ranks the tracks from 1 and bounds each by its neighbours, the first by 0 and the last
        /// by the end of the media: a marker moves only between them.
        /// </summary>
        private void SetTracks()
        {
            for (int i = 0; i < Tracks.Count; ++i)
            {
                Tracks[i].Rank = i + 1;
                Tracks[i].Begin = i > 0 ? Tracks[i - 1].Position : 0;
                Tracks[i].End = i < Tracks.Count - 1 ? Tracks[i + 1].Position : (int)Duration;
            }
        }

        public void ShowTracks()
        {
            Marks.Children.Clear();
            if (Duration <= 0 || WidthRuler <= 0)
                return;
            foreach (MediaTrack track in Tracks)
            {
                if (m_mode == Modes.Active)
                    Marks.Children.Add(new TrackMarker(this, track));
                else
                    Marks.Children.Add(new TrackViewer(this, track));
            }
        }

        private void ChangeTracks()
        {
            SetTracks();
            ShowTracks();
            Frame.Media_TracksChanged();
        }

        public void Marker_Changed(TrackMarker marker)
        {
            marker.Track.Position = marker.Position;
            ChangeTracks();
        }

        public void DeleteTrack(MediaTrack track)
        {
            Tracks.Remove(track);
            ChangeTracks();
        }

        /// <summary>
        /// Leaves the single track at 0 that every media starts with.
        /// </summary>
        public void ResetTracks()
        {
            Tracks.Clear();
            AddTrack(0, false, false);
            ChangeTracks();
        }

        public bool IsInEditBoard(MouseEventArgs e)
        {
            Point point = e.GetPosition(this);
            return point.X >= 0 && point.X <= ActualWidth && point.Y >= 0 && point.Y <= ActualHeight;
        }

        private void Board_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The track editor takes the keyboard so that F6, F7 and F8 reach its bindings; a reader
            // leaves it to the text.
            if (m_mode == Modes.Active)
                Focus();
        }

        private void AddTrackCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_mode == Modes.Active && Duration > 0;
        }

        private void AddTrackCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AddTrack(PositionPlayer, false, false);
            ChangeTracks();
        }

        private void AddTrackSilenceCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AddTrack(PositionPlayer, false, true);
            ChangeTracks();
        }

        private void AddTrackEndCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AddTrack(PositionPlayer, true, false);
            ChangeTracks();
        }

        // ** Playback

        /// <summary>
        /// Plays from the current position. A reader pauses at the end of the track holding that
        /// position, so after a pause at the end of a track the next one plays.
        /// </summary>
        public void Play()
        {
            MediaTrack track = Tracks.LastOrDefault(item => item.Position <= PositionPlayer);
            m_stop = m_mode == Modes.Reader && track != null ? track.End : -1;
            StartPlayer();
        }

        public void Play(MediaTrack track)
        {
            Player.Position = TimeSpan.FromMilliseconds(track.Position);
            m_stop = track.End;
            StartPlayer();
        }

        private void StartPlayer()
        {
            Player.Play();
            m_isPlaying = true;
            m_timer.Start();
            ButtonPlay.Content = "❚❚";
        }

        public void PlayByPosition(int position)
        {
            Player.Position = TimeSpan.FromMilliseconds(position);
            Play();
        }

        public void PlayByTrack(int rank)
        {
            if (rank >= 1 && rank <= Tracks.Count)
                Play(Tracks[rank - 1]);
        }

        public void PausePlayer()
        {
            Player.Pause();
            m_isPlaying = false;
            m_timer.Stop();
            ButtonPlay.Content = "▶";
        }

        public void TogglePlayer()
        {
            if (m_isPlaying)
                PausePlayer();
            else
                Play();
        }

        private void ButtonPlay_Click(object sender, RoutedEventArgs e)
        {
            TogglePlayer();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (m_stop >= 0 && PositionPlayer >= m_stop)
                PausePlayer();
            ShowPosition();
        }

        private void ShowPosition()
        {
            PlayCursor.X1 = PlayCursor.X2 = Duration > 0 ? PositionPlayer * WidthRuler / Duration : 0;
        }

        // ** Moves

        /// <summary>
        /// Moves the player to a position in ms; a playing player goes on from there.
        /// </summary>
        private void MoveTo(double position)
        {
            Player.Position = TimeSpan.FromMilliseconds(Math.Max(0, Math.Min(position, Duration)));
            ShowPosition();
            if (m_isPlaying)
                Play();
        }

        private void Ruler_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks on a marker are the marker's.
            if (e.OriginalSource == Ruler && WidthRuler > 0)
                MoveTo(e.GetPosition(Ruler).X * Duration / WidthRuler);
        }

        public void MoveBackward()
        {
            MoveTo(PositionPlayer - StepMove);
        }

        public void MoveForward()
        {
            MoveTo(PositionPlayer + StepMove);
        }

        private void MoveToTrack(int index)
        {
            if (index >= 0 && index < Tracks.Count)
                MoveTo(Tracks[index].Position);
        }

        public void MoveToFirstTrack()
        {
            MoveToTrack(0);
        }

        public void MoveToPreviousTrack()
        {
            MoveToTrack(Tracks.FindLastIndex(track => track.Position <= PositionPlayer) - 1);
        }

        public void MoveToNextTrack()
        {
            MoveToTrack(Tracks.FindLastIndex(track => track.Position <= PositionPlayer) + 1);
        }

        public void MoveToLastTrack()
        {
            MoveToTrack(NumTracks - 1);
        }
    }
}
