/*
 * Holds the state of a test results view: a source list of test entries, per-score counters and
 * two derived lists for display. Init stores the source list, Reset expands it into ListAll and
 * recounts, ShowScore filters ListAll into ListCurrent for ShownScore, and SetScoreAsync records a
 * new score and shifts the counts. Score 3 maps to red, 1 to green and 2 (or, in Reset, any other
 * value) to yellow. Property setters raise PropertyChanged so bound views refresh, but the two
 * lists are plain lists that raise no change events.
 */
using SolriLix.Ratings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace SolriLix.Tests
{
    public class ResultModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Add uses this to reach App.B when resolving ids; it is null if the running application
        /// object is not an App.
        /// </summary>
        private App App = Application.Current as App;

        private int m_shownScore;
        private int m_nTotal;
        private int m_nRed;
        private int m_nYellow;
        private int m_nGreen;

        /// <summary>
        /// Source entries set by Init; Reset enumerates this list, so Init must run first.
        /// </summary>
        public List<TestEntry> m_list;
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int ShownScore
        {
            get => m_shownScore;
            set
            {
                m_shownScore = value;
                OnPropertyChanged("ShownScore");
            }
        }
        public int NTotal
        {
            get => m_nTotal;
            set
            {
                m_nTotal = value;
                OnPropertyChanged("NTotal");
            }
        }
        public int NRed
        {
            get => m_nRed;
            set
            {
                m_nRed = value;
                OnPropertyChanged("NRed");
            }
        }
        public int NYellow
        {
            get => m_nYellow;
            set
            {
                m_nYellow = value;
                OnPropertyChanged("NYellow");
            }
        }
        public int NGreen
        {
            get => m_nGreen;
            set
            {
                m_nGreen = value;
                OnPropertyChanged("NGreen");
            }
        }

        private Brush m_colorBorderList;
        public Brush ColorBorderList
        {
            get => m_colorBorderList;
            set
            {
                m_colorBorderList = value;
                OnPropertyChanged("ColorBorderList");
            }
        }

        // Init
        public void Init(List<TestEntry> list)
        {
            m_list = list;
        }

        /// <summary>
        /// ListAll holds one entry per resolved id from every source entry; ListCurrent is the
        /// subset whose score equals ShownScore, rebuilt by ShowScore and trimmed by SetScoreAsync.
        /// </summary>
        public List<TestEntry> ListCurrent = new List<TestEntry>();
        public List<TestEntry> ListAll = new List<TestEntry>();

        // Reset
        public void Reset()
        {
            ListAll.Clear();
            ListCurrent.Clear();
            NRed = NYellow = NGreen = 0;
            // Counts are taken per source entry, not per expanded id, so NTotal can differ from
            // ListAll.Count when an entry carries several ids or none of them resolve.
            int red = 0, yellow = 0, green = 0, total = 0;

            foreach (var e in m_list)
            {
                ++total;
                Add(e);
                // For example, source entries with S values 3, 1, 2 and 0 give red 1, green 1 and
                // yellow 2.
                switch (e.S)
                {
                    case 3:
                        ++red;
                        break;
                    case 1:
                        ++green;
                        break;
                    default:
                        ++yellow;
                        break;
                }
            }
            NTotal = total;
            NRed = red;
            NYellow = yellow;
            NGreen = green;
        }
        private void Add(TestEntry e)
        {
            // ids starts with a space, so skip 1st string from split
            var rgs = e.Ids.Split();
            var bFirst = true;
            foreach (var s in rgs)
            {
                if (bFirst)
                {
                    bFirst = false;
                    continue;
                }
                // Each remaining token is parsed as hexadecimal, so "1A" gives id 26; a token that
                // is not hex makes Convert throw, which aborts Reset.
                var id = Convert.ToInt32(s, 16);
                // The new entry copies S, N and T from the source, so every expanded entry keeps
                // the source score; it is kept only if GetEntry reports success against App.B.
                var entry = new TestEntry(e.S, e.N, e.T);
                if (entry.GetEntry(App.B, id))
                {
                    // The settings flag picks which script fills Chinese for display.
                    if (Properties.Settings.Default.IsTraditionalTests)
                        entry.Chinese = entry.Traditional;
                    else
                        entry.Chinese = entry.Simplified;

                    ListAll.Add(entry);
                }
            }
        }
        public void ShowScore()
        {
            // Only 1, 2 and 3 change the border; any other ShownScore leaves the previous brush in
            // place, though ListCurrent is still rebuilt.
            switch (m_shownScore)
            {
                case 3:
                    ColorBorderList = Brushes.Red;
                    break;
                case 2:
                    ColorBorderList = Brushes.Gold;
                    break;
                case 1:
                    ColorBorderList = Brushes.Green;
                    break;
            }

            ListCurrent.Clear();
            foreach (var e in ListAll)
            {
                if (e.S == ShownScore)
                    ListCurrent.Add(e);
            }
        }

        public async Task SetScoreAsync(string simplified, int score)
        {
            // Only the given string is ever added, so the counters move at most once per call,
            // however many entries share that string.
            var hSimplified = new HashSet<string>();
            // The score is stored before any in-memory entry changes, so if this call throws, the
            // lists and counts stay as they were.
            await RatingsTools.SetScoreAsync(simplified, score);
            foreach (var e in ListAll)
            {
                if (e.Simplified != simplified)
                    continue;

                e.UpdateScore(score);
                // Each matching entry leaves ListCurrent whatever the new score, so it drops out
                // of the view until ShowScore runs again.
                ListCurrent.Remove(e);
                if (hSimplified.Contains(simplified))
                    continue;

                hSimplified.Add(simplified);
                // The old bucket comes from ShownScore rather than the entry's previous score; for
                // example, with ShownScore 3 and score 1, NRed drops by one and NGreen rises by
                // one.
                switch (ShownScore)
                {
                    case 1:
                        --NGreen;
                        break;
                    case 2:
                        --NYellow;
                        break;
                    case 3:
                        --NRed;
                        break;
                }

                switch (score)
                {
                    case 3:
                        ++NRed;
                        break;
                    case 2:
                        ++NYellow;
                        break;
                    case 1:
                        ++NGreen;
                        break;
                }
            }
        }
    }
}
