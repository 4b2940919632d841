/*
 * Defines the contract every Chinese dictionary implements: opening and speed control, descriptive
 * metadata, an index that is searched and read entry by entry, word-ID lookups for traditional and
 * simplified forms, and per-entry extras strings. IIndexEntry is the record that GetIndexEntry
 * fills in for the caller. ITestDictionary adds HSK word lists. Searches packs a search method and
 * a search target into a single value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SolriLix.Contracts
{
    public enum Variants { Simplified, Traditional, }
    
    public interface IChineseDictionary
    {
        bool Open();

        void SetSpeed(Speeds speed, string mode);

        Speeds GetSpeed();

        #region IDictionaryData

        string ID { get; }

        string Name { get; }

        string ShortName { get; }

        string Publisher { get; }

        string Description { get; }

        string Version { get; }

        DateTime Date { get; }

        int NumEntries { get; }

        string GetCredits();

        string Logo { get; }

        string UrlPublisher { get; }

        string UrlCredits { get; }

        string UrlUpdates { get; }

        string UrlSupport { get; }

        #endregion

        string Tags { get; }

        string LabelTags { get; }

        string LabelListItems { get; }

        string GetSubItems(string tag);

        void OpenIndex();

        int ReadIndex(string needle, string sSearch, Searches options);

        void CloseIndex();

        /// <summary>
        /// An entry in the index
        /// </summary>
        bool GetIndexEntry(int idEntry, IIndexEntry e);

        int GetIdWordTraditional(string w);

        int GetIdWordSimplified(string w);

        int[] GetIdEntriesMain(string w);

        int[] GetIdEntriesAll(string wSearch, bool fast = false);

        /// <summary>
        /// Traditional variant for word at index #
        /// </summary>
        string GetTraditionalWord(int idTraditional, string w);

        /// <summary>
        /// Simplified variant for word at index #
        /// </summary>
        string GetSimplifiedWord(int idSimplified, string w);

        /// <summary>
        /// Maximum length that lead character has in dictionary
        /// </summary>
        int GetMaxLength(int c);

        bool IsPureTraditionalLookup { get; }

        string GetExtrasTraditional(int id);

        string GetExtrasSimplified(int id);
    }

    public interface IIndexEntry
    {
        string Traditional { get; set; }
        string Simplified { get; set; }
        string Pinyin { get; set; }
        string Meaning { get; set; }
        string MeaningTrad { get; set; }
        int IdTraditional { get; set; }
        int IdSimplified { get; set; }
        string Tags { get; set; }
    }
    
    /// <summary>
    /// Extends IChineseDictionary for HSK testing
    /// </summary>
    public interface ITestDictionary : IChineseDictionary
    {
        void OpenHsk(int level, bool isTraditional);

        string ReadHsk();

        void CloseHsk();
        
        /// <summary>
        /// Returns a set, so a word listed more than once at a level appears only once.
        /// </summary>
        HashSet<string> GetListHsk(int level, bool isTraditional);
    }
    
    /// <summary>
    /// The low four bits (mask Method = 15) hold one method value rather than independent flags,
    /// since Start = 3 equals Exact | Anywhere. The high four bits (mask By = 240) hold the target.
    /// For example, ByMeaning | Start = 35: 35 &amp; Method gives 3 (Start) and 35 &amp; By gives
    /// 32 (ByMeaning).
    /// </summary>
    [Flags]
    public enum Searches
    {
        None = 0,

        Exact = 1,
        Anywhere = 2,
        Start = 3,
        End = 4,
        Method = 15,

        ByChinese = 16,
        ByMeaning = 32,

        By = 240,
    }

    public enum Speeds
    {
        None = 0,
        ParseAndLookup = 1,
        /// <summary>
        /// Drive includes the ParseAndLookup bit, so a bitwise test for ParseAndLookup is also true
        /// for Drive.
        /// </summary>
        Drive = ParseAndLookup | 2 | 4 | 8, // 15
    }

    public interface IUpdate
    {
        Task UpdateAsync();
    }
}
