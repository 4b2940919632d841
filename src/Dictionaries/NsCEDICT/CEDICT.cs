/*
 * Names the CC-CEDICT dictionary and returns its credits as a new Credits object saved as XAML
 * text.
 */
using System.Windows.Markup;

namespace SolriLix.Dictionaries.NsCEDICT
{
  internal class CEDICT : BasicDict
	{
    public CEDICT()
		{
			m_id = "cedict";
      m_name = "CC-CEDICT";
      m_shortName = "ce";
			m_description = "MDBG Chinese-English dictionary";
		}

    public override string GetCredits()
    {
      var credits = new Credits();
      return XamlWriter.Save(credits);
    }
	}
}
