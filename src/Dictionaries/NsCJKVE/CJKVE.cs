/*
 * Provides the CJKV-E dictionary on top of BasicDict. The constructor sets the base metadata
 * fields, and GetCredits serializes a Credits object to XAML. EnhanceXml takes the base entry XML
 * and appends a list of similar words. Their IDs come from the "s" element of the entry's
 * traditional extras string, and each one is resolved through GetIndexEntry.
 */
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using System.Xml.Linq;

namespace SolriLix.Dictionaries.NsCJKVE
{
    class CJKVE : BasicDict
    {
        App App = Application.Current as App;

        public CJKVE()
        {
            m_id = "cjkve";
            m_name = "CJKV-E";
            m_shortName = "古";
            m_isPureTraditionalLookup = true;
            m_description = "CJKV-English Dictionary of Confucian, Daoist, and Intellectual Historical Terms 漢日韓越-英辭典";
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

            // The extras string is wrapped in a root element so that several sibling fragments
            // parse as one document. If there is no "s" element, the base XML is returned
            // unchanged.
            XElement element = XElement.Parse("<extras>" + extras + "</extras>").Element("s");

            if (element == null)
            {
                return xml;
            }

            // Split() with no arguments splits on whitespace, so "12 40" gives two IDs; a
            // non-numeric token makes int.Parse throw.
            string[] refs = element.Value.Split();

            foreach (string _ref in refs)
            {
                int refID = int.Parse(_ref);

                IndexEntry entryRef = new IndexEntry();

                GetIndexEntry(refID, entryRef);

                builder.Append("<similar w='" + entryRef.Traditional + "' zh='" + entryRef.Traditional + "' pinyin='" + SecurityElement.Escape(entryRef.Pinyin) + "' meaning='" + SecurityElement.Escape(entryRef.Meaning) + "' link='app://show_word?t=" + entryRef.Traditional + "&amp;s=" + entryRef.Simplified + "' />");
            }

            // Every closing w tag is removed so the list lands inside the entry element, and one
            // closing tag is re-added afterwards.
            xml = xml.Replace("</w>", "");

            string sHeader = string.Format(App.FindResource("s_Similar words in {0}") as string, Name);

            xml += "<cjkve_similar_list title='" + sHeader + "' num='" + refs.Length + "'>" + builder.ToString() + "</cjkve_similar_list>";

            xml += "</w>";

            return xml;
        }
    }
}
