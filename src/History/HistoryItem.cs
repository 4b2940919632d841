using System;

namespace SolriLix.History
{
    /// <summary>
    /// A word shown in the lookup pane, and when.
    /// </summary>
    public class HistoryItem
    {
        public string Traditional { get; set; }
        public string Simplified { get; set; }
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// The form the history screen looks up; the traditional one when no simplified is given.
        /// </summary>
        public string Chinese
        {
            get { return Simplified ?? Traditional; }
        }
    }
}
