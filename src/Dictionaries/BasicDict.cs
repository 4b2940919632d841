using SolriLix.Contracts;

namespace SolriLix.Dictionaries
{
  /// <summary>
  /// A dictionary whose data sits in its own folder, GetDirData()\id, in the layout CFacil
  /// reads. Subclasses set the fields and may override GetCredits and EnhanceXml.
  /// </summary>
  internal class BasicDict : BaseDict, IChineseDictionary, ITestDictionary
  {
    protected string m_id;
    protected string m_name;
    protected string m_shortName;
    protected string m_description;
    protected bool m_isPureTraditionalLookup;

    public BasicDict()
    {
      m_xslName = "Dictionaries/BasicDict.xsl";
    }

    // Opening

    /// <summary>
    /// Reads infos.dat, which must exist: a missing file throws and the dictionary stays
    /// unopened.
    /// </summary>
    public bool Open()
    {
      m_dirData = GetDirData();
      GetDictInfos();
      InitHashExclusion();
      return true;
    }

    protected virtual string GetDirData()
    {
      return App.GetDirData() + "\\" + m_id;
    }

    // Facts

    public string ID { get { return m_id; } }

    public string Name { get { return m_name; } }

    public string ShortName { get { return m_shortName; } }

    public string Description { get { return m_description; } }

    public bool IsPureTraditionalLookup { get { return m_isPureTraditionalLookup; } }

    public string Publisher { get { return null; } }

    public string Version { get { return null; } }

    public string Logo { get { return null; } }

    public string UrlCredits { get { return "https://www.dictionary-updates.example/windows/" + m_id + ".php"; } }

    public string UrlPublisher { get { return UrlCredits; } }

    public string UrlUpdates { get { return UrlCredits; } }

    public string UrlSupport { get { return null; } }

    public virtual string GetCredits()
    {
      return null;
    }

    // Tags and lists: none

    public string Tags { get { return null; } }

    public string LabelTags { get { return null; } }

    public string LabelListItems { get { return null; } }

    public string GetSubItems(string tag)
    {
      return null;
    }

    // Entries

    public string GetTraditionalWord(int idTraditional, string w)
    {
      return GetHtml(EnhanceXml(idTraditional, m_irMeaningT.Read(idTraditional - 1)));
    }

    public string GetSimplifiedWord(int idSimplified, string w)
    {
      return GetHtml(EnhanceXml(idSimplified, m_irMeaningS.Read(idSimplified - 1)));
    }

    /// <summary>
    /// Takes the entry's document, root &lt;w&gt;, and returns it whole with the img, STR and
    /// audio paths completed; subclasses add their own parts.
    /// </summary>
    protected virtual string EnhanceXml(int id, string xml)
    {
      return CompletePaths(xml);
    }
  }
}
