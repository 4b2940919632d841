using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Step = System.Collections.Generic.List<(string Word, SolriLix.Ratings.RatingsItem Before, SolriLix.Ratings.RatingsItem After)>;

namespace SolriLix.Ratings
{
    /// <summary>
    /// Reads and writes App.DicScores, and keeps the undo and redo steps of the ratings. A step
    /// holds each word it changed with its item before and after; a null item means no entry.
    /// </summary>
    public static class RatingsTools
    {
        private static Stack<Step> m_undo = new Stack<Step>();
        private static Stack<Step> m_redo = new Stack<Step>();
        private static bool m_isLoaded;

        private static string GetPath()
        {
            return (Application.Current as App).AppData + "\\scores\\words.xml";
        }

        /// <summary>
        /// Loads the saved scores; there are none on the first run. The format extends the
        /// words documents that EntryBase.GetReportScores reads.
        /// </summary>
        public static void Startup()
        {
            string path = GetPath();
            if (!File.Exists(path))
            {
                return;
            }
            var scores = (Application.Current as App).DicScores;
            foreach (XElement x in XDocument.Load(path).Root.Elements("w"))
            {
                scores[(string)x.Attribute("w")] = new RatingsItem { S = (int)x.Attribute("s"), N = (int)x.Attribute("n"), T = (DateTime)x.Attribute("t") };
            }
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
            new XElement("words", (Application.Current as App).DicScores.Select(kvp => new XElement("w",
                new XAttribute("w", kvp.Key),
                new XAttribute("s", kvp.Value.S),
                new XAttribute("n", kvp.Value.N),
                new XAttribute("t", kvp.Value.T)))).Save(path);
        }

        /// <summary>
        /// A quiz result: the score, one more test, tested now.
        /// </summary>
        public static Task SetScoreAsync(string word, int score)
        {
            var scores = (Application.Current as App).DicScores;
            scores.TryGetValue(word, out RatingsItem item);
            scores[word] = new RatingsItem { S = score, N = (item == null) ? 1 : item.N + 1, T = DateTime.Now };
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets the rating (S) of a word, which can be undone. isNewStep starts a new undo step;
        /// false adds the word to the last one, so that rating several rows undoes at once.
        /// </summary>
        public static Task SetRatingAsync(string word, int rating, bool isNewStep)
        {
            var scores = (Application.Current as App).DicScores;
            scores.TryGetValue(word, out RatingsItem before);
            var after = new RatingsItem { S = rating };
            if (before != null)
            {
                after.N = before.N;
                after.T = before.T;
            }
            scores[word] = after;

            if (isNewStep || m_undo.Count == 0)
            {
                m_undo.Push(new Step());
            }
            m_undo.Peek().Add((word, before, after));
            m_redo.Clear();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Forgets the undo steps, once quiz scores have replaced the items they would restore.
        /// </summary>
        public static void ClearUndo()
        {
            m_undo.Clear();
            m_redo.Clear();
        }

        public static bool CanUndo()
        {
            return m_undo.Count > 0;
        }

        public static bool CanRedo()
        {
            return m_redo.Count > 0;
        }

        public static void Undo()
        {
            var step = m_undo.Pop();
            for (int i = step.Count - 1; i >= 0; i--)
            {
                SetItem(step[i].Word, step[i].Before);
            }
            m_redo.Push(step);
        }

        public static void Redo()
        {
            var step = m_redo.Pop();
            foreach (var change in step)
            {
                SetItem(change.Word, change.After);
            }
            m_undo.Push(step);
        }

        private static void SetItem(string word, RatingsItem item)
        {
            var scores = (Application.Current as App).DicScores;
            if (item == null)
            {
                scores.Remove(word);
            }
            else
            {
                scores[word] = item;
            }
        }
    }
}
