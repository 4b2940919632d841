namespace SolriLix.Series
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Xsl;
    using System.Xml.XPath;
    using SolriLix.Contracts;
    using SolriLix.Properties;

    /// <summary>
    /// Affiche les séries de Howell.
    /// </summary>
    public partial class HowellSeries : SeriesBase, IUpdate
    {
        /// <summary>
        /// Récupère l'instance de l'application.
        /// </summary>
        private static App App = Application.Current as App;

        /// <summary>
        /// Recherche dans la liste des éléments phonosémantiques.
        /// </summary>
        private IRHowell m_irPhonosem;

        /// <summary>
        /// Recherche dans la liste des éléments sémantiques.
        /// </summary>
        private IRHowell m_irSemantic;

        /// <summary>
        /// Stocke le contexte de recherche.
        /// </summary>
        private WiegerSeriesContext m_context = new WiegerSeriesContext();

        /// <summary>
        /// Initialise une instance de la classe <see cref="HowellSeries"/>.
        /// </summary>
        public HowellSeries()
        {
            // Unlike the radical grid, Query stays null until ShowSeries is called.
            this.InitializeComponent();
        }

        /// <summary>
        /// Affiche les séries en fonction du contexte de recherche actuel.
        /// </summary>
        /// <param name="query">Contexte de recherche.</param>
        public void ShowSeries(string query)
        {
            this.Query = query;

            // The search indexes are created lazily, once per view, on the first query, and reused
            // afterwards.
            string directory = App.GetDirData() + @"\shared";

            if (this.m_irSemantic == null)
            {
                this.m_irSemantic = IRHowell.Create(directory, "k", "q", false);
            }
            if (this.m_irPhonosem == null)
            {
                this.m_irPhonosem = IRHowell.Create(directory, "t", "j", false);
            }

            // The returned task is not awaited, so exceptions raised while building the page are
            // not observed here.
            UpdateAsync();
        }

        /// <summary>
        /// Evénement déclenché au chargement de l'interface.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            await UpdateAsync();
        }

        /// <summary>
        /// Actualise l'affichage des séries.
        /// </summary>
        public async Task UpdateAsync()
        {
            if (!this.IsVisible)
            {
                return;
            }              

            // Compared before Update; an unchanged query only reapplies font and language and
            // keeps the loaded page, including items the user expanded or collapsed.
            bool isStillDataValid = this.m_context.IsValidData(this.Query);
            this.m_context.Update(this.Query);

            this.SetFontSize();
            if (isStillDataValid)
            {
                this.SetLang();
                return;
            }

            System.Collections.Generic.Dictionary<string, string> values = new Dictionary<string, string>();
            // The query is a list of key=value pairs joined by '&'; a pair without '=' makes
            // Substring throw, and a repeated key keeps its last value.
            string[] queries = this.Query.Split('&');
            foreach (string q in queries)
            {
                int pos = q.IndexOf('=');
                string key = q.Substring(0, pos).Trim();
                string value = q.Substring(pos + 1).Trim();
                values[key] = value;
            }
            string sSeries;

            // Precedence is c, then phonosem, then semantic; with none of them the series of '仁'
            // is shown by default.
            if (values.ContainsKey("c"))
            {
                // Only the first character of the c value is used.
                char key = values["c"][0];
                sSeries = this.GetHowellSeries(values, key);
            }
            else if (values.ContainsKey("phonosem"))
            {
                int num = int.Parse(values["phonosem"]);
                // Series requested directly by number get rank 1 and are always expanded.
                sSeries = this.GetHowellSeriesPhonosemantic(1, num, true);
            }
            else if (values.ContainsKey("semantic"))
            {
                int num = int.Parse(values["semantic"]);
                sSeries = this.GetHowellSeriesSemantic(1, num, true);
            }
            else
            {
                sSeries = this.GetHowellSeries(values, '仁');
            }
            // A null result leaves the previously loaded page in place.
            if (sSeries == null)
            {
                return;
            }
            string template = System.IO.File.ReadAllText(System.Environment.CurrentDirectory + "/Shared/Html/series.html");
            string dirHtml = System.Environment.CurrentDirectory + @"\Shared\Html\";
            template = template.Replace("%BASEDIR%", dirHtml);
            template = template.Replace("%SERIES%", sSeries);
            this.WebBrowser.NavigateToString(template);
        }

        /// <summary>
        /// Renvoie la chaîne de caractères au format HTML représentant les séries de Howell pour le caractère passé en paramètre.
        /// </summary>
        /// <param name="hQuery">Infos pour la recherche de la liste.</param>
        /// <param name="c">Caractère cible.</param>
        /// <returns>La chaîne de caractères au format HTML.</returns>
        private string GetHowellSeries(Dictionary<string, string> hQuery, char c)
        {
            string noResult = "<div style='color:gray; margin: 0 0 0 1em;'>" + this.FindResource("s_No result for")?.ToString() + " " + c.ToString() + "<div style='font-size:.75em; margin-top:1em; font-style:italic;'>Known issue: not all series are currently found.</div></div>";
            int rank = 1;
            // Without a mode both kinds of series are expanded; with a mode only that kind starts
            // expanded and the other is collapsed.
            bool doExpandPhonosemantic = !hQuery.ContainsKey("mode") || hQuery["mode"] == "phonosem";
            bool doExpandSemantic = !hQuery.ContainsKey("mode") || hQuery["mode"] == "semantic";

            // 13312 is the code point U+3400, so c - 13312 is the offset from that point;
            // characters below it give a negative index.
            string sXml = HowellTools.ReaderChars.Read(c - 13312);
            if (sXml == null)
            {
                return noResult;
            }

            XDocument xdoc = XDocument.Parse(sXml);
            StringBuilder sb = new StringBuilder();
            // Phonosemantic series are listed before semantic ones, and rank is shared across both
            // so that each item gets a unique id for toggling.
            foreach (XElement nChr in xdoc.Descendants("p"))
            {
                XAttribute xAttItemIndex = nChr.Attribute("p");
                if (xAttItemIndex != null)
                {
                    sb.Append(this.GetHowellSeriesPhonosemantic(rank++, int.Parse(xAttItemIndex.Value), doExpandPhonosemantic));
                }
            }
            foreach (XElement nChr in xdoc.Descendants("s"))
            {
                XAttribute xAttItemIndex = nChr.Attribute("s");
                if (xAttItemIndex != null)
                {
                    sb.Append(this.GetHowellSeriesSemantic(rank++, int.Parse(xAttItemIndex.Value), doExpandSemantic));
                }
            }

            // When the character is found but names no series, the same no-result message is
            // returned.
            if (sb.Length > 0)
            {
                return sb.ToString();
            }
            return noResult;
        }

        /// <summary>
        /// Renvoie la chaîne de caractères au format HTML représentant la série de Howell de type phonosémantique passé en paramètre.
        /// </summary>
        /// <param name="rank">Classement de la série.</param>
        /// <param name="iSeries">Indice de la série dans la base des éléments phonosémantiques.</param>
        /// <param name="isExpanded">Series should be expanded at loading if true.</param>
        /// <returns>La chaîne de caractères au format HTML.</returns>
        private string GetHowellSeriesPhonosemantic(int rank, int iSeries, bool isExpanded)
        {
            StringBuilder sb = new StringBuilder();

            // Series numbers are 1-based while the index reads 0-based entries. Each entry is a
            // plain-text name followed by XML fragments; without a '<', IndexOf returns -1 and
            // Substring throws.
            string phonosem = this.m_irPhonosem.Read(iSeries - 1);
            int pos = phonosem.IndexOf('<');
            string name = phonosem.Substring(0, pos);
            // The fragments are wrapped in a single root so they parse as one document.
            string xml = "<howell>" + phonosem.Substring(pos) + "</howell>";

            string title = "<span style='font-weight:bold;'>" +
                "<span class='en'>Phonosemantic element</span>" +
                "<span class='fr'>Elément phonosémantique</span> " +
                name +
                "</span>";
            sb.Append(this.GetItemHeader(rank, title, isExpanded));

            // The content id "<rank>_content" must match the ids built by GetItemHeader and the
            // rank passed by the toggle link.
            sb.Append("<div id='" + rank.ToString() + "_content' style='display:" + (isExpanded ? "block" : "none") + "; margin-bottom:2em;'>");

            XDocument xdoc = XDocument.Parse(xml);
            // Each c element needs a w attribute; a link to show_word is added to it for the
            // transform to use, and a missing w throws.
            foreach (var c in xdoc.Root.Elements("c"))
            {
                c.Add(new XAttribute("link", "app://show_word?w=" + c.Attribute("w").Value));
            }
            xml = xdoc.ToString();
            if (xml != null)
            {
                XPathDocument xpathDoc = new XPathDocument(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(xml))));
                StringBuilder sbOut = new StringBuilder();
                // The writer reuses the compiled transform's own output settings so the HTML is
                // serialised the way the stylesheet declares.
                XmlWriter xmlOut = XmlWriter.Create(sbOut, HowellTools.CompiledTransform.OutputSettings);
                HowellTools.CompiledTransform.Transform(xpathDoc, xmlOut);
                sb.Append(sbOut.ToString());
            }

            sb.Append("</div>");

            return sb.ToString();
        }

        /// <summary>
        /// Renvoie la chaîne de caractères au format HTML représentant la série de Howell de type sémantique passé en paramètre.
        /// </summary>
        /// <param name="rank">Classement de la série.</param>
        /// <param name="iSeries">Indice de la série dans la base des éléments sémantiques.</param>
        /// <param name="isExpanded">Series should be expanded at loading if true.</param>
        /// <returns>La chaîne de caractères au format HTML.</returns>
        private string GetHowellSeriesSemantic(int rank, int iSeries, bool isExpanded)
        {
            StringBuilder sb = new StringBuilder();

            string semantic = this.m_irSemantic.Read(iSeries - 1);
            int pos = semantic.IndexOf('<');
            string name = semantic.Substring(0, pos);
            string xml = "<howell>" + semantic.Substring(pos) + "</howell>";

            string title = "<span style='font-weight:bold;'>" +
                "<span class='en'>Semantic element</span>" +
                "<span class='fr'>Elément sémantique</span> " +
                name +
                "</span>";
            sb.Append(this.GetItemHeader(rank, title, isExpanded));

            sb.Append("<div id='" + rank.ToString() + "_content' style='display:" + (isExpanded ? "block" : "none") + "; margin-bottom:2em;'>");

            XDocument xdoc = XDocument.Parse(xml);
            foreach (var c in xdoc.Root.Elements("c"))
            {
                c.Add(new XAttribute("link", "app://show_word?w=" + c.Attribute("w").Value));
            }
            xml = xdoc.ToString();
            if (xml != null)
            {
                XPathDocument xpathDoc = new XPathDocument(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(xml))));
                StringBuilder sbOut = new StringBuilder();
                XmlWriter xmlOut = XmlWriter.Create(sbOut, HowellTools.CompiledTransform.OutputSettings);
                HowellTools.CompiledTransform.Transform(xpathDoc, xmlOut);
                sb.Append(sbOut.ToString());
            }

            sb.Append("</div>");

            return sb.ToString();
        }

        /// <summary>
        /// Renvoie la chaîne de caractères au format HTML représentant l'entête d'une item dans les séries.
        /// </summary>
        /// <param name="rank">Classement de l'item.</param>
        /// <param name="title">Texte de l'en-tête de l'item.</param>
        /// <param name="isExpanded">Series should be expanded at loading if true.</param>
        /// <returns>La chaîne de caractères au format HTML.</returns>
        private string GetItemHeader(int rank, string title, bool isExpanded)
        {
            string sItem = "<a class='header' href='app://toggle?" + rank.ToString() + "'>" +
                    "<div style='display:inline-block; width:2em; text-align:center;'>" +
                        "<div id='" + rank.ToString() + "_symbol_off' class='symbol off' style='display:" + (isExpanded ? "none" : "inline-block") + ";'><img class='symbol off' src='images/expand.png'/></div>" +
                        "<div id='" + rank.ToString() + "_symbol_on' class='symbol on' style='display:" + (isExpanded ? "inline-block" : "none") + ";'><img class='symbol on' src='images/unexpand.png'/></div>" +
                    "</div>" + title +
                    "</a>";
            return sItem;
        }

        /// <summary>
        /// Affiche ou masque les blocs d'informations des séries.
        /// </summary>
        /// <param name="rank">Classement des blocs.</param>
        private void ToggleItem(string rank)
        {
            try
            {
                this.WebBrowser.InvokeScript("toggleItem", new object[] { rank });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Evénement déclenché lorsque le contenu HTML a fini d'être chargé.
        /// </summary>
        private void WebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            this.SetLang();
            this.SetFontSize();
        }

        /// <summary>
        /// Evénement déclenché lorsque le contenu HTML est modifié.
        /// </summary>
        private async void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs args)
        {
            if (args.Uri == null)
            {
                return;
            }

            if (args.Uri.Scheme != "app")
            {
                Process.Start(new ProcessStartInfo(args.Uri.AbsoluteUri) { UseShellExecute = true });
                args.Cancel = true;
                return;
            }

            args.Cancel = true;

            string host = args.Uri.Host;
            string query = args.Uri.Query;
            // Uri.Query starts with '?', which is removed before the query string is passed on.
            if (query != null && query.Length > 0)
            {
                query = query.Substring(1);
            }
            query = System.Uri.UnescapeDataString(query);

            switch (host)
            {
                case "toggle":
                    // Toggling is handled by page script so that expanding or collapsing an item
                    // needs no reload.
                    this.ToggleItem(query);
                    break;
                case "show_word":
                    await this.ShowWordAsync(query);
                    break;
                case "show_series":
                    await App.ShowViewSeriesAsync(query, true);
                    break;
            }
        }

        /// <summary>
        /// Affiche les mots.
        /// </summary>
        /// <param name="query">Informations de recherche.</param>
        private async Task ShowWordAsync(string query)
        {
            System.Collections.Generic.Dictionary<string, string> values = new Dictionary<string, string>();
            string[] queries = query.Split('&');
            foreach (string q in queries)
            {
                int pos = q.IndexOf('=');
                string key = q.Substring(0, pos).Trim();
                string value = q.Substring(pos + 1).Trim();
                values[key] = value;
            }
            string trad = null;
            string simp = null;
            string w = null;
            string dict = null;
            if (values.ContainsKey("t"))
            {
                trad = values["t"];
            }
            if (values.ContainsKey("s"))
            {
                simp = values["s"];
            }
            if (values.ContainsKey("w"))
            {
                w = values["w"];
            }
            if (values.ContainsKey("dict"))
            {
                dict = values["dict"];
            }
            // When w is given, the dictionaries supply the traditional and simplified forms;
            // explicit t and s values are then overwritten.
            if (w != null)
            {
                // Recherche des sinogrammes dans les dictionnaires pour les afficher au mieux
                IndexEntry firstEntry = null;
                if (dict != null)
                {
                    // With a named dictionary, an unknown word stops here and nothing is shown;
                    // without one, the first dictionary that knows the word wins.
                    var nav = App.ChineseDictionaries[dict].X;
                    int[] idEntries = nav.GetIdEntriesMain(w);
                    if (idEntries == null)
                    {
                        return;
                    }
                    firstEntry = new IndexEntry();
                    nav.GetIndexEntry(idEntries[0], firstEntry);
                }
                else
                {
                    foreach (var nav in App.ListDictionaries)
                    {
                        int[] idEntries = nav.GetIdEntriesMain(w);
                        if (idEntries != null)
                        {
                            firstEntry = new IndexEntry();
                            nav.GetIndexEntry(idEntries[0], firstEntry);
                            break;
                        }
                    }
                }
                if (firstEntry != null)
                {
                    trad = firstEntry.Traditional;
                    simp = firstEntry.Simplified;
                }
                else
                {
                    // No dictionary knows the word, so it is shown as both its traditional and
                    // simplified form.
                    trad = simp = w;
                }
            }
            await App.ShowWordAsync(trad, simp, true);
        }

        /// <summary>
        /// Met à jour la langue dans la recherche HTML.
        /// </summary>
        private void SetLang()
        {
            string lang = Properties.Settings.Default.LangWieger;
            try
            {
                this.WebBrowser.InvokeScript("setLang", new object[] { lang });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Affecte la taille de police utilisée dans la recherche HTML.
        /// </summary>
        private void SetFontSize()
        {
            if (!this.IsVisible)
            {
                return;
            }

            try
            {
                string fontSize = Properties.Settings.Default.SizeSeries.ToString() + "%";
                this.WebBrowser.InvokeScript("setFontSize", new object[] { fontSize });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Evénement déclenché lorsqe la taille de police utilisée pour les blocs de texte est modifiée.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (App.Context == null || !App.Context.IsAppInited)
            {
                return;
            }

            this.SetFontSize();
        }
    }
}
