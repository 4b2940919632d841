namespace SolriLix.Lists
{
    /// <summary>
    /// Snapshots the settings a word list depends on: those that change its rows apart from those
    /// that only change its filter.
    /// </summary>
    public class ListContext
    {
        private string m_activeDictionaries;
        private bool m_isTraditionalVariants;
        private string m_filterDictionaries;

        /// <summary>
        /// False until the first Update, and after any change of the active dictionaries or
        /// variants.
        /// </summary>
        public bool IsValidData()
        {
            return m_activeDictionaries == Properties.Settings.Default.ActiveDictionaries
                && m_isTraditionalVariants == Properties.Settings.Default.IsTraditionalVariants;
        }

        public bool IsValidFilter()
        {
            return m_filterDictionaries == Properties.Settings.Default.FilterDictionaries;
        }

        public void Update()
        {
            m_activeDictionaries = Properties.Settings.Default.ActiveDictionaries;
            m_isTraditionalVariants = Properties.Settings.Default.IsTraditionalVariants;
            m_filterDictionaries = Properties.Settings.Default.FilterDictionaries;
        }
    }
}
