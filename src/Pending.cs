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
