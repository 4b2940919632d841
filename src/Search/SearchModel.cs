/*
 * Holds the state behind a dictionary search and runs the search itself. UpdateSearchText trims
 * the typed text, sets the By flags to Chinese or meaning from its characters, and builds the
 * normalized needle that decides IsSearchEnabled. DoSearch then reads every dictionary's index
 * with that needle, loads each hit, filters entries of the first two dictionaries by the user's
 * selected tags and collects the rest in ListCurrent. Tag lists come from tab-separated text
 * parsed by InitTags, and every property setter raises PropertyChanged. VarTools maps the needle
 * through a per-character table loaded from a data file on first use.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Linq;
using System.ComponentModel;
using SolriLix;
using SolriLix.Lists;
using SolriLix.Contracts;
using SolriLix.Stats;
using SolriLix.Properties;

namespace SolriLix.Search
{
    public class SearchModel : INotifyPropertyChanged
    {
        /// <summary>
        /// DoSearch replaces this with a new list on each run that passes the enabled check, so a
        /// caller holding an older ListCurrent keeps the old results.
        /// </summary>
        private List<ListEntry> m_listCurrent = new List<ListEntry>();
        private NoDiacritics m_noDiacritics = new NoDiacritics();
        private string m_searchText;
        private string m_searchTextTrimmed;
        private bool m_isSearchEnabled;
        private bool m_isResult;
        private int m_count;
        private ListEntry m_selectedEntry;
        private Searches m_options;
        /// <summary>
        /// Built only by CheckNeedle, which runs from UpdateSearchText, so changing Options later
        /// does not rebuild it until the text is updated again.
        /// </summary>
        private string m_needle;

        App App = Application.Current as App;

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public List<ListEntry> ListCurrent {
            get { return m_listCurrent; }
        }
        public string SearchText
        {
            get { return m_searchText; }
            set { m_searchText = value; OnPropertyChanged("SearchText"); }
        }
        public string SearchTextTrimmed
        {
            get { return m_searchTextTrimmed; }
            set { m_searchTextTrimmed = value; OnPropertyChanged("SearchTextTrimmed"); }
        }
        public bool IsSearchEnabled
        {
            get { return m_isSearchEnabled; }
            set { m_isSearchEnabled = value; OnPropertyChanged("IsSearchEnabled"); }
        }
        public bool IsResult
        {
            get { return m_isResult; }
            set { m_isResult = value; OnPropertyChanged("IsResult"); }
        }
        public int Count
        {
            get { return m_count; }
            set { m_count = value; OnPropertyChanged("Count"); }
        }
        public ListEntry SelectedEntry
        {
            get { return m_selectedEntry; }
            set { m_selectedEntry = value; OnPropertyChanged("SelectedEntry"); }
        }
        public Searches Options
        {
            get { return m_options; }
            set { m_options = value; OnPropertyChanged("Options"); }
        }

        /// <summary>
        /// Clears every bit of the Method group before setting the given one, so exactly the passed
        /// method bits remain in that group; Options raises PropertyChanged once per step.
        /// </summary>
        public void SetMethod(Searches method)
        {
            this.Options &= ~(Searches.Method);
            this.Options |= method;
        }

        public void UpdateSearchText(string text)
        {
            SearchText = text;
            SearchTextTrimmed = text.Trim();
            // The search type is set before CheckNeedle because the needle's lowercasing and
            // length rules depend on the By flags.
            UpdateSearchType();
            IsSearchEnabled = CheckNeedle();
        }

        private bool CheckNeedle()
        {
            // Diacritics are stripped from the trimmed text first, so the length checks below
            // count the stripped characters.
            m_needle = m_noDiacritics.ToString(m_searchTextTrimmed);
            
            // Lowercasing applies only when the whole By group equals ByMeaning, so a Chinese
            // search keeps the needle's case.
            if ((m_options & Searches.By) == Searches.ByMeaning)
            {
                m_needle = m_needle.ToLower();
            }
            if ((m_options & Searches.ByMeaning) == Searches.ByMeaning)
            {
                // In meaning mode an empty or one-character needle disables searching.
                if (m_needle.Length <= 1)
                {
                    return false;
                }
                if (m_needle.Length == 2)
                {
                    char a = m_needle[0];
                    char b = m_needle[1];
                    // Two ASCII lowercase letters are also rejected: "xy" or "XY" (lowered above)
                    // gives false, while "x1" or "abc" gives true.
                    if ('a' <= a && a <= 'z' && 'a' <= b && b <= 'z')
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void UpdateSearchType()
        {
            string text = SearchTextTrimmed;
            // Empty trimmed text leaves the By flags as they were.
            if (String.IsNullOrEmpty(text))
                return;
            bool isChinese = true;
            // Every character must fall in one of the two CJK ideograph ranges; "中文" selects
            // Chinese, while "中a" stops at 'a' and selects meaning. A surrogate pair has no half
            // inside these ranges, so it also selects meaning.
            foreach (char ch in text)
            {
                bool isOne = false;
                if (0x4e00 <= ch && ch <= 0x9fa5)
                {
                    isOne = true;
                }
                if (0x3400 <= ch && ch <= 0x4db5)
                {
                    isOne = true;
                }
                if (!isOne)
                {
                    isChinese = false;
                    break;
                }
            }
            if (isChinese)
            {
                SetOptionByChinese();
            }
            else
            {
                SetOptionByMeaning();
            }
        }

        public void SetOptionByChinese()
        {
            this.Options &= ~(Searches.By);
            this.Options |= Searches.ByChinese;
        }
        public void SetOptionByMeaning()
        {
            this.Options &= ~(Searches.By);
            this.Options |= Searches.ByMeaning;
        }

        /// <summary>
        /// Entries of the first active dictionary are checked against the B tags, those of the
        /// second against the C tags; any other passes.
        /// </summary>
        private bool CheckTags(ListEntry e, int iDictionary)
        {
            // iDictionary is the 1-based position DoSearch assigns, so dictionaries from the third
            // on are never filtered.
            switch (iDictionary)
            {
                case 1: return CheckTags(e, TagsUserB, IsAndB);
                case 2: return CheckTags(e, TagsUserC, IsAndC);
                default: return true;
            }
        }

        /// <summary>
        /// In AND mode every selected tag must occur in e.Tags, in OR mode at least one must, and
        /// an empty selection passes either way. Matching is by substring, so a selected "ab" also
        /// matches an entry tagged "xabc".
        /// </summary>
        private bool CheckTags(ListEntry e, HashSet<string> tagsUser, bool isAnd)
        {
            if (isAnd)
            {
                if (tagsUser.Count > 0)
                {
                    string entryTags = e.Tags;
                    foreach (string t in tagsUser)
                    {
                        if (entryTags.IndexOf(t) < 0)
                        {
                            return false;
                        }

                    }
                }
            }
            else
            {
                if (tagsUser.Count > 0)
                {

                    string entryTags = e.Tags;
                    bool isFound = false;
                    foreach (string t in tagsUser)
                    {
                        if (entryTags.IndexOf(t) >= 0)
                        {
                            isFound = true;
                            break;
                        }

                    }
                    if (!isFound)
                        return false;
                }
            }
            return true;
        }

        public void DoSearch()
        {
            // When searching is disabled the previous results and IsResult stay untouched.
            if (!IsSearchEnabled)
                return;


            m_listCurrent = new List<ListEntry>();

            int iDictionary = 0;
            foreach (IChineseDictionary d in App.ListDictionaries)
            {

                // Incremented before use, so the first dictionary is numbered 1, matching
                // CheckTags.
                iDictionary++;
                // The index is opened before the loop and closed after it; ReadIndex is called
                // repeatedly with the same arguments, so the dictionary must track its position
                // between calls.
                d.OpenIndex();
                // The reference form depends only on the needle, so it is the same for every
                // dictionary.
                string searchRef = VarTools.GetSearchReference(m_needle);
                for (; ; )
                {
                    int offset = d.ReadIndex(m_needle, searchRef, Options);
                    // A zero or negative offset ends this dictionary's hits.
                    if (offset <= 0)
                        break;

                    {
                        ListEntry e = new ListEntry();
                        e.GetEntry(d, offset);

                        // A rejected entry moves on to the next ReadIndex call without being
                        // added.
                        if (!CheckTags(e, iDictionary))
                            continue;

                        e.RankActiveDictionary = iDictionary;
                        // The length stored is the simplified form's character count.
                        e.Length = e.Simplified.Length;
                        m_listCurrent.Add(e);
                    }
                }
                d.CloseIndex();
            }

            IsResult = m_listCurrent.Count > 0;
        }

        /// <summary>
        /// Turns a code point into a string, using a UTF-16 surrogate pair above the BMP: 0x20000
        /// gives n = 0x10000, hi = 0xD800 + 0x40 = 0xD840 and lo = 0xDC00 + 0 = 0xDC00.
        /// </summary>
        private string Schar(int n)
        {
            if (n < 65536)
            {
                return ((char)n).ToString();
            }

            n -= 65536;
            int hi = 0xD800 + (n >> 10);
            int lo = 0xDC00 + (n & 0x3FF);
            return new string(new char[] { (char)hi, (char)lo });
        }

        public bool IsAndB {
            get { return m_isAndB; }
            set { m_isAndB = value; OnPropertyChanged("IsAndB"); }
        }
        public bool IsAndC
        {
            get { return m_isAndC; }
            set { m_isAndC = value; OnPropertyChanged("IsAndC"); }
        }
        public bool IsWarning
        {
            get { return m_isWarning; }
            set { m_isWarning = value; OnPropertyChanged("IsWarning"); }
        }

        public List<TagEntry> ListTagsB;
        public List<TagEntry> ListTagsC;
        public HashSet<string> TagsUserB = new HashSet<string>();
        public HashSet<string> TagsUserC = new HashSet<string>();
        private bool m_isAndB;
        private bool m_isAndC;
        /// <summary>
        /// Starts true, unlike the other flags.
        /// </summary>
        private bool m_isWarning = true;

        public void InitTags()
        {
            InitTags(ref ListTagsB, App.B.Tags);
            // The C list comes from the second dictionary in the list, and it is empty when fewer
            // than two dictionaries are loaded.
            InitTags(ref ListTagsC, (App.ListDictionaries.Count >= 2) ? App.ListDictionaries[1].Tags : null);
        }

        /// <summary>
        /// A dictionary without tags gets an empty list.
        /// </summary>
        private void InitTags(ref List<TagEntry> list, string tags)
        {
            // The list is replaced even when tags is null, so the previous entries are dropped.
            list = new List<TagEntry>();
            if (tags == null)
            {
                return;
            }
            HashSet<string> hTags = new HashSet<string>();
            // Carriage returns are removed, so CRLF text splits cleanly on '\n'.
            tags = tags.Replace("\r", "");
            for (int i = 0; ; )
            {
                int j = tags.IndexOf('\n', i);
                // Only lines ended by '\n' reach InitTag; any text after the last '\n' is not
                // parsed.
                if (j < 0)
                    break;
                string line = tags.Substring(i, j - i);
                InitTag(hTags, list, line);
                i = j + 1;
            }
        }

        /// <summary>
        /// Skips lines of two characters or fewer, lines starting with '#', lines without a tab,
        /// and tags already seen, so the first line for a tag wins. "HSK1\tLevel one\textra" yields
        /// tag "HSK1" and description "Level one"; without a second tab the description runs to the
        /// end of the line.
        /// </summary>
        private void InitTag(HashSet<string> hTags, List<TagEntry> list, string line)
        {
            if (line.Length <= 2)
                return;
            if (line[0] == '#')
                return;
            int k = 0;
            int j = line.IndexOf('\t');
            if (j < 0)
                return;
            string tag = line.Substring(k, j - k);
            if (hTags.Contains(tag))
                return;
            hTags.Add(tag);

            k = j + 1;
            j = line.IndexOf('\t', k);
            string desc;
            if (j < 0)
            {
                desc = line.Substring(k);
            }
            else
            {
                desc = line.Substring(k, j - k);
            }
            list.Add(new TagEntry(tag, desc));
        }

        /// <summary>
        /// Unchecks every listed tag, empties the selection and returns to OR matching, so
        /// CheckTags lets every entry through again.
        /// </summary>
        public void ClearTagsB()
        {
            foreach (TagEntry e in ListTagsB)
            {
                e.IsChecked = false;
            }
            TagsUserB.Clear();
            IsAndB = false;
        }
        /// <summary>
        /// Does the same for the second dictionary's tags.
        /// </summary>
        public void ClearTagsC()
        {
            foreach (TagEntry e in ListTagsC)
            {
                e.IsChecked = false;
            }
            TagsUserC.Clear();
            IsAndC = false;
        }

    }

    static class VarTools
    {
        static App App = Application.Current as App;

        /// <summary>
        /// Loaded once on the first call and kept for the life of the process, so a later change to
        /// ModeVariants does not reload it.
        /// </summary>
        static byte[] m_refChars;

        public static string GetSearchReference(string text)
        {
            if (m_refChars == null)
            {
                m_refChars = System.IO.File.ReadAllBytes(App.GetDirData() + "\\shared\\var_" + App.ModeVariants + ".dat");
            }

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // The table holds two big-endian bytes per UTF-16 code unit; for c = 0x4E00 they
                // sit at offsets 0x9C00 and 0x9C01.
                int j = 2 * c;
                byte hi = m_refChars[j];
                byte lo = m_refChars[j + 1];
                int ch = (hi << 8) + lo;
                // A zero entry means no mapping, so the character is kept as it is.
                if (ch == 0)
                {
                    ch = c;
                }
                sb.Append((char)ch);
            }
            return sb.ToString();
        }
    }
}
