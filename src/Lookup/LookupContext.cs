/*
 * Remembers the word pair and settings that a lookup result was built for, so a caller can tell
 * whether that result is still current. SetData stores the traditional and simplified text
 * together with the ActiveDictionaries and LangWieger settings, and IsValidData returns false once
 * any of these differ. SetVariants and IsValidVariants track the IsTraditionalVariants setting
 * separately, so each check is refreshed by its own setter.
 */
using System.Linq;

namespace SolriLix.Lookup
{
    public class LookupContext
    {
        private string m_traditional;
        private string m_simplified;
        private string m_activeDictionaries;
        private string m_langWieger;
        private bool m_isTraditionalVariants;

        /// <summary>
        /// Settings are read at the moment of the call. After SetData("a", "b"), changing
        /// ActiveDictionaries makes IsValidData("a", "b") return false.
        /// </summary>
        public void SetData(string traditional, string simplified)
        {
            m_traditional = traditional;
            m_simplified = simplified;
            m_activeDictionaries = Properties.Settings.Default.ActiveDictionaries;
            m_langWieger = Properties.Settings.Default.LangWieger;
        }

        public bool IsValidData(string traditional, string simplified)
        {
            // Strings are compared by value, and a null stored field matches only a null argument.
            if (m_traditional != traditional || m_simplified != simplified)
            {
                return false;
            }
            if (m_activeDictionaries != Properties.Settings.Default.ActiveDictionaries)
            {
                return false;
            }
            if (m_langWieger != Properties.Settings.Default.LangWieger)
            {
                return false;
            }
            return true;
        }

        public void SetVariants()
        {
            m_isTraditionalVariants = Properties.Settings.Default.IsTraditionalVariants;
        }

        /// <summary>
        /// Before SetVariants is called the stored flag is false, so this returns true whenever the
        /// setting is false.
        /// </summary>
        public bool IsValidVariants()
        {
            return m_isTraditionalVariants == Properties.Settings.Default.IsTraditionalVariants;
        }
    }
}
