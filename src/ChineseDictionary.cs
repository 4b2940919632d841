using System;
using SolriLix.Contracts;
using SolriLix.Dictionaries;

namespace SolriLix
{
    /// <summary>
    /// A known dictionary, registered under its key whether or not it opens.
    /// </summary>
    public class ChineseDictionary
    {
        public IChineseDictionary Dictionary { get; }

        /// <summary>
        /// The dictionary as a plug-in that checks its own updates, when it is one.
        /// </summary>
        public IChineseDictionaryPlugin Plugin { get; set; }

        public bool IsOpened { get; private set; }

        public ChineseDictionary(string key, IChineseDictionary dictionary)
        {
            Dictionary = dictionary;
        }

        /// <summary>
        /// A dictionary whose data is missing or out of date throws or returns false, and then
        /// stays unopened.
        /// </summary>
        public bool Open()
        {
            try
            {
                IsOpened = Dictionary.Open();
            }
            catch (Exception)
            {
                IsOpened = false;
            }

            return IsOpened;
        }
    }
}
