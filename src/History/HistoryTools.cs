using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace SolriLix.History
{
    /// <summary>
    /// The words shown in the lookup pane, oldest first, and the position that GoBack and
    /// GoForward move through.
    /// </summary>
    public static class HistoryTools
    {
        private static List<HistoryItem> m_items = new List<HistoryItem>();
        private static int m_position = -1;
        private static bool m_isLoaded;

        private static string GetPath()
        {
            return (Application.Current as App).AppData + "\\history.xml";
        }

        /// <summary>
        /// Loads the saved history; there is none on the first run.
        /// </summary>
        public static void Startup()
        {
            string path = GetPath();
            if (!File.Exists(path))
            {
                return;
            }
            m_items = XDocument.Load(path).Root.Elements("w").Select(x => new HistoryItem
            {
                Traditional = (string)x.Attribute("t"),
                Simplified = (string)x.Attribute("s"),
                TimeStamp = (DateTime)x.Attribute("d"),
            }).ToList();
            m_position = m_items.Count - 1;
            m_isLoaded = true;
        }

        /// <summary>
        /// A saved file that Startup has not read (start-up failed or not yet done) is kept.
        /// </summary>
        public static void Save()
        {
            string path = GetPath();
            if (!m_isLoaded && File.Exists(path))
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            new XElement("history", m_items.Select(item => new XElement("w",
                new XAttribute("d", item.TimeStamp),
                (item.Traditional == null) ? null : new XAttribute("t", item.Traditional),
                (item.Simplified == null) ? null : new XAttribute("s", item.Simplified)))).Save(path);
        }

        /// <summary>
        /// Adds the word as the newest item and makes it the current position. The same word shown
        /// again at once only gets the new time. A link that names no word adds nothing.
        /// </summary>
        public static void AddWord(string t, string s)
        {
            if (t == null && s == null)
            {
                return;
            }
            if (m_items.Count > 0 && m_items[m_items.Count - 1].Traditional == t && m_items[m_items.Count - 1].Simplified == s)
            {
                m_items.RemoveAt(m_items.Count - 1);
            }
            m_items.Add(new HistoryItem { Traditional = t, Simplified = s, TimeStamp = DateTime.Now });
            m_position = m_items.Count - 1;
        }

        /// <summary>
        /// Newest first.
        /// </summary>
        public static List<HistoryItem> GetSortedWords()
        {
            return Enumerable.Reverse(m_items).ToList();
        }

        /// <summary>
        /// 0 today, 1 yesterday, 2 this week, 3 this month, 4 earlier.
        /// </summary>
        public static int GetGroupingPeriod(int daysAgo)
        {
            if (daysAgo <= 1)
            {
                return daysAgo;
            }
            if (daysAgo < 7)
            {
                return 2;
            }
            return (daysAgo < 31) ? 3 : 4;
        }

        /// <summary>
        /// The item before the current one, or null at the oldest.
        /// </summary>
        public static HistoryItem GoBack()
        {
            if (m_position <= 0)
            {
                return null;
            }
            return m_items[--m_position];
        }

        /// <summary>
        /// The item after the current one, or null at the newest.
        /// </summary>
        public static HistoryItem GoForward()
        {
            if (m_position >= m_items.Count - 1)
            {
                return null;
            }
            return m_items[++m_position];
        }
    }
}
