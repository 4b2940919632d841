using System;

namespace SolriLix.History
{
    /// <summary>
    /// A row of the history screen: a dictionary entry of a word, when it was last shown and the
    /// period (HistoryTools.GetGroupingPeriod) it falls in.
    /// </summary>
    public class HistoryEntry : Lists.ListEntry
    {
        public DateTime TimeStamp { get; set; }
        public int Period { get; set; }

        public HistoryEntry(int rankActiveDictionary, DateTime timeStamp, int period)
        {
            RankActiveDictionary = rankActiveDictionary;
            TimeStamp = timeStamp;
            Period = period;
        }
    }
}
