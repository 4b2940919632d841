/*
 * Names the CFDict dictionary, with id "cfdict", and returns its credits as a new Credits object
 * saved as XAML text.
 */
using System.Windows.Markup;

namespace SolriLix.Dictionaries.NsCFDict
{
  internal class CFDict : BasicDict
	{
    public CFDict()
		{
			m_id = "cfdict";
      m_name = "CFDict";
      m_shortName = "cf";
      m_description = "Le dictionnaire chinois-français gratuit, libre et téléchargeable";
		}

    public override string GetCredits()
    {
      var credits = new Credits();
      return XamlWriter.Save(credits);
    }

  }
}
