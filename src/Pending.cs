// Placeholders: the declarations of the types not yet written, so that all of src compiles.
// Each section is the issue that writes its types; each member throws until then.
using SolriLix.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

// Issue 3

// Issue 4

namespace SolriLix.Dictionaries
{
    internal class BasicDict : BaseDict, IChineseDictionary, ITestDictionary
    {
        protected string m_id;
        protected string m_name;
        protected string m_shortName;
        protected string m_description;
        protected bool m_isPureTraditionalLookup;

        public virtual string GetCredits() => throw new NotImplementedException();
        protected virtual string EnhanceXml(int id, string xml) => throw new NotImplementedException();

        public bool Open() => throw new NotImplementedException();
        public void SetSpeed(Speeds speed, string mode) => throw new NotImplementedException();
        public Speeds GetSpeed() => throw new NotImplementedException();
        public string ID => throw new NotImplementedException();
        public string Name => throw new NotImplementedException();
        public string ShortName => throw new NotImplementedException();
        public string Publisher => throw new NotImplementedException();
        public string Description => throw new NotImplementedException();
        public string Version => throw new NotImplementedException();
        public DateTime Date => throw new NotImplementedException();
        public int NumEntries => throw new NotImplementedException();
        public string Logo => throw new NotImplementedException();
        public string UrlPublisher => throw new NotImplementedException();
        public string UrlCredits => throw new NotImplementedException();
        public string UrlUpdates => throw new NotImplementedException();
        public string UrlSupport => throw new NotImplementedException();
        public string Tags => throw new NotImplementedException();
        public string LabelTags => throw new NotImplementedException();
        public string LabelListItems => throw new NotImplementedException();
        public string GetSubItems(string tag) => throw new NotImplementedException();
        public void OpenIndex() => throw new NotImplementedException();
        public int ReadIndex(string needle, string sSearch, Searches options) => throw new NotImplementedException();
        public void CloseIndex() => throw new NotImplementedException();
        public bool GetIndexEntry(int idEntry, IIndexEntry e) => throw new NotImplementedException();
        public string GetTraditionalWord(int idTraditional, string w) => throw new NotImplementedException();
        public string GetSimplifiedWord(int idSimplified, string w) => throw new NotImplementedException();
        public int GetMaxLength(int c) => throw new NotImplementedException();
        public bool IsPureTraditionalLookup => throw new NotImplementedException();
        public string GetExtrasTraditional(int id) => throw new NotImplementedException();
        public string GetExtrasSimplified(int id) => throw new NotImplementedException();
        public void OpenHsk(int level, bool isTraditional) => throw new NotImplementedException();
        public string ReadHsk() => throw new NotImplementedException();
        public void CloseHsk() => throw new NotImplementedException();
        public HashSet<string> GetListHsk(int level, bool isTraditional) => throw new NotImplementedException();
    }
}

namespace SolriLix.Dictionaries.NsCFDict
{
    public class Credits : UserControl
    {
    }
}

namespace SolriLix.Dictionaries.NsCJKVE
{
    public class Credits : UserControl
    {
    }
}

namespace SolriLix.Dictionaries.NsDDB
{
    public class Credits : UserControl
    {
    }
}

namespace SolriLix.Dictionaries.NsHanDeDict
{
    public class Credits : UserControl
    {
    }
}

// Issue 5

// Issue 6

// Issue 7

namespace SolriLix.Controls
{
    public class HeaderLookup : UserControl
    {
        public void Update(string t, string s) => throw new NotImplementedException();
    }

    public class HeaderSeries : UserControl
    {
        public Series.FrameSeries FrameSeries { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public void Update(string query) => throw new NotImplementedException();
    }
}

namespace SolriLix.Series
{
    public class SeriesBase : UserControl
    {
        public string Query { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
    }

    public static class SeriesTools
    {
        public static void AddToHistory(string query) => throw new NotImplementedException();
    }

    public static class HowellTools
    {
        public static IRHowell ReaderChars => throw new NotImplementedException();
        public static System.Xml.Xsl.XslCompiledTransform CompiledTransform => throw new NotImplementedException();
        public static void Startup() => throw new NotImplementedException();
    }

    public class WiegerPhon858 : SeriesBase, IUpdate
    {
        public Task UpdateAsync() => throw new NotImplementedException();
    }

    public class WiegerEtym177 : SeriesBase, IUpdate
    {
        public Task UpdateAsync() => throw new NotImplementedException();
    }

    public class WiegerSeries : SeriesBase, IUpdate
    {
        public Task UpdateAsync() => throw new NotImplementedException();
        public void ShowSeries(string query) => throw new NotImplementedException();
    }

    public class KangxiSeries : SeriesBase, IUpdate
    {
        public Task UpdateAsync() => throw new NotImplementedException();
        public void ShowSeries(string query) => throw new NotImplementedException();
    }
}

// Issue 8
