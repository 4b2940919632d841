/*
 * Names the HanDeDict dictionary and returns its credits as a new Credits object saved as XAML.
 * Entry XML is post-processed so that the one-letter flags in the f attribute of s elements become
 * readable category labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Markup;

namespace SolriLix.Dictionaries.NsHanDeDict
{
  internal class HanDeDict : BasicDict
	{
    public HanDeDict()
		{
			m_id = "handedict";
      m_name = "HanDeDict";
      m_shortName = "de";
			m_description = "Das freie Chinesisch-Deutsche Wörterbuch";
		}

    public override string GetCredits()
    {
      var credits = new Credits();
      return XamlWriter.Save(credits);
    }

    /// <summary>
    /// Maps each flag letter to its label. EnhanceXml skips 'u', and any other letter missing from
    /// this table makes the lookup there throw KeyNotFoundException.
    /// </summary>
    static Dictionary<char, string> m_listFlags = new Dictionary <char, string>
    {
        {'A', "adj."},
        {'B', "buddhism"}, 	// Sanskrit/Palí
        {'C', "psych."},
        {'D', "adv."},
        {'E', "eig."},
        {'F', "famil. name"},
        {'G', "geschichte"},
        {'H', "philosophie"},
        {'I', "interjektion"},
        {'J', "agrar"},
        {'K', "kunst"},
        {'L', "literatur"},
        {'M', "musik"},
        {'N', "astronomie"},
        {'O', "geologie"},
        {'P', "pronomen"},
        {'Q', "präposition"},
        {'R', "religion"},
        {'S', "subst."},
        {'T', "textil"},
        {'V', "verb"},
        {'W', "sprachw."},
        {'Z', "zähl."},
        {'a', "architektur"},
        {'b', "bio"},
        {'c', "chemie"},
        {'d', "druckwesen"},
        {'e', "essen"},
        {'f', "vorname"},
        {'g', "geographie"},
        {'h', "physik"},
        {'i', "EDV"},
        {'j', "militär"},
        {'k', "konjunktion"},
        {'l', "politik"},
        {'m', "medizin"},
        {'n', "meteorologie"},
        {'o', "organisation"},
        {'p', "person"},
        {'s', "sport"},
        {'t', "technik"},
        {'v', "vulgär"},
        {'w', "werk"},
        {'y', "mathematik"},
        {'z', "num."},
      };

    protected override string EnhanceXml (int id, string xml)
    {
      // After the base enhancement, each s element with an f attribute gets one category child per
      // flag letter, in order. The first of them is marked first="1", and f is then removed.
      // Example: f="AuS" adds "adj." (marked first) and then "subst.".
      xml = base.EnhanceXml (id, xml);
      var doc = XDocument.Parse(xml);
      var elements = doc.Descendants("s").Where(result => result.Attribute("f") != null);
      foreach (var el in elements)
      {
        string categ = el.Attribute("f").Value;
        bool first = true;
        foreach (var ch in categ)
        {
          if (ch == 'u')
          {
            continue;
          }
          XElement xEl = new XElement("category", new XText(m_listFlags[ch]));
          if (first)
          {
            xEl.SetAttributeValue("first", "1");
            first = false;
          }
          el.Add(xEl);
        }
        el.Attribute("f").Remove();
      }
      return doc.ToString();
    }
	}
}
