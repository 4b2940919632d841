/*
 * Provides the DDB dictionary on top of BasicDict. The constructor sets the base metadata fields,
 * and GetCredits serializes a Credits object to XAML. EnhanceXml appends a ddb_similar_list to the
 * base entry XML. It reads the similar-word IDs from the "s" element of the traditional extras and
 * resolves each through GetIndexEntry into a similar element.
 */
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using System.Xml.Linq;

namespace SolriLix.Dictionaries.NsDDB
{
    class DDB : BasicDict
    {
        App App = Application.Current as App;

        public DDB()
        {
            m_id = "ddb";
            m_name = "DDB";
            m_shortName = "佛";
            m_isPureTraditionalLookup = true;
            m_description = "Digital Dictionary of Buddhism";
        }

        public override string GetCredits()
        {
            return XamlWriter.Save(new Credits());
        }

        protected override string EnhanceXml(int id, string xml)
        {
            xml = base.EnhanceXml(id, xml);

            string extras = GetExtrasTraditional(id);

            StringBuilder builder = new StringBuilder();

            // The wrapping root lets multiple extras fragments parse together. Without an "s"
            // element, the entry XML is left as the base produced it.
            XElement element = XElement.Parse("<extras>" + extras + "</extras>").Element("s");

            if (element == null)
            {
                return xml;
            }

            // The IDs are whitespace-separated; each token must parse as an integer or int.Parse
            // throws.
            string[] refs = element.Value.Split();

            foreach (string _ref in refs)
            {
                int refID = int.Parse(_ref);

                IndexEntry entryRef = new IndexEntry();

                GetIndexEntry(refID, entryRef);

                builder.Append("<similar w='" + entryRef.Traditional + "' zh='" + entryRef.Traditional + "' pinyin='" + SecurityElement.Escape(entryRef.Pinyin) + "' meaning='" + SecurityElement.Escape(entryRef.Meaning) + "' link='app://show_word?t=" + entryRef.Traditional + "&amp;s=" + entryRef.Simplified + "' />");
            }

            // All closing w tags are stripped and one is appended after the list, keeping the list
            // inside the entry element.
            xml = xml.Replace("</w>", "");

            string sHeader = string.Format(App.FindResource("s_Similar words in {0}") as string, Name);

            xml += "<ddb_similar_list title='" + sHeader + "' num='" + refs.Length + "'>" + builder.ToString() + "</ddb_similar_list>";

            xml += "</w>";

            return xml;
        }
    }
}
