namespace SolriLix.Lists
{
    /// <summary>
    /// A dictionary entry shown in a word grid, with the values of its columns.
    /// </summary>
    public class ListEntry : IndexEntry
    {
        /// <summary>
        /// 1-based position of the entry's dictionary among the active dictionaries.
        /// </summary>
        public int RankActiveDictionary { get; set; }

        /// <summary>
        /// Sort key of the lists, set by each list that fills it.
        /// </summary>
        public int Length { get; set; }

        // Columns filled by SmartDataGrid.UpdateRatings

        public string Chinese { get; set; }
        public int Rating { get; set; }
        public string HskWord { get; set; }
        public string HskChars { get; set; }
        public string HskOld { get; set; }
    }
}
