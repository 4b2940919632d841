using System.Collections.Generic;

namespace SolriLix.Series
{
    /// <summary>
    /// The history of the series shown, the series query parser and the reading of a character's
    /// Wieger record.
    /// </summary>
    public static class SeriesTools
    {
        //////////////////////////////
        /// Section: Attributes
        //////////////////////////////
        static List<string> m_history = new List<string>();
        static int m_current = -1;

        //////////////////////////////
        /// Section: Public functions
        //////////////////////////////
        /// <summary>
        /// Adds the query after the current one and drops the ones after it; showing the current
        /// query again adds nothing.
        /// </summary>
        public static void AddToHistory(string query)
        {
            if (m_current >= 0 && m_history[m_current] == query)
                return;
            m_history.RemoveRange(m_current + 1, m_history.Count - m_current - 1);
            m_history.Add(query);
            m_current = m_history.Count - 1;
        }

        /// <summary>
        /// The query before the current one, or null at the start.
        /// </summary>
        public static string GoBack()
        {
            if (m_current <= 0)
                return null;
            return m_history[--m_current];
        }

        /// <summary>
        /// The query after the current one, or null at the end.
        /// </summary>
        public static string GoForward()
        {
            if (m_current >= m_history.Count - 1)
                return null;
            return m_history[++m_current];
        }

        /// <summary>
        /// Splits a query of the form "key=value&amp;key=value".
        /// </summary>
        public static Dictionary<string, string> GetValues(string query)
        {
            // A pair without '=' (as in an empty query) is skipped, and a repeated key keeps its
            // last value, so "type=phon858&type=kangxi214" gives kangxi214.
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string q in query.Split('&'))
            {
                int pos = q.IndexOf('=');
                if (pos < 0)
                    continue;
                string key = q.Substring(0, pos).Trim();
                string value = q.Substring(pos + 1).Trim();
                values[key] = value;
            }
            return values;
        }

        /// <summary>
        /// Reads the Wieger record of v (App.WiegerReader) for one edition: its etymology key phrases
        /// ("lesson letters") and its phonetic series numbers. False when v has no record.
        /// </summary>
        public static bool ReadWieger(IndexedReader reader, char v, string langWieger, HashSet<string> keyPhrases, HashSet<int> phonetics)
        {
            // Only characters from U+3400 through U+9FA5 have records.
            if (v < '㐀' || v > '\u9fa5')
                return false;
            // The index comes from the same formula IsWiegerInfo uses, so a character that passed
            // IsWiegerInfo reads the same record here; change both together.
            int idRecord = v * 12853 % 27779;
            string record = reader.Read(idRecord);
            if (string.IsNullOrEmpty(record))
                return false;

            int pos = 0;
            // The record is a run of chunks, each preceded by one character holding its length, so
            // pos always lands on the next length character; a wrong length throws in
            // Substring.
            while (pos < record.Length)
            {
                int len = (record[pos++] - '一') % 128;
                string chunk = record.Substring(pos, len);
                pos += len;

                int c = (chunk[0] - '一') % 1024;
                c = (180 - c);

                // Chunks tagged 178 or 179 belong to one edition only and are skipped for the
                // other; the tag character is stripped before the common decoding below.
                switch (c)
                {
                case 178:
                    if (langWieger != "fr") continue;
                    chunk = chunk.Substring(1);
                    break;
                case 179:
                    if (langWieger != "en") continue;
                    chunk = chunk.Substring(1);
                    break;
                }

                int code = (chunk[0] - '一') % 1024;
                int letterCount = code / 256;
                code = (180 - code % 256);

                // letterCount characters after the code form the key phrase; any character left after
                // them carries a phonetic number.
                string lessonLetters = chunk.Substring(1, letterCount);
                var letters = new System.Text.StringBuilder();
                foreach (char letter in lessonLetters)
                    letters.Append((char) ((letter - '一' + 2) % 26 + 'A'));
                lessonLetters = letters.ToString();

                keyPhrases.Add(code + " " + lessonLetters);
                // A chunk with nothing after its key phrase adds no phonetic, so "Phon." is shown
                // only if some chunk had one.
                if (chunk.Length > letterCount + 1)
                {
                    int num = (chunk[letterCount + 1] - '一') % 1024;
                    num = (num + 633) % 858 + 1;
                    phonetics.Add(num);
                }
            }
            return true;
        }
    }
}
