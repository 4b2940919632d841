namespace SolriLix.Series
{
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
    using System.Xml.XPath;
    using SolriLix.Contracts;

    /// <summary>
    /// Base of the series lists: each shows its Query as a page built into an HTML template, in
    /// the WebBrowser named WebBrowser of its XAML, and handles the page's links.
    /// </summary>
    public class SeriesBase : UserControl
    {
        /// <summary>
        /// Récupère l'instance de l'application.
        /// </summary>
        private static App App = Application.Current as App;

        /// <summary>
        /// Stocke le contexte de recherche.
        /// </summary>
        private WiegerSeriesContext m_context = new WiegerSeriesContext();

        /// <summary>
        /// The query shown, "key=value&amp;key=value"; FrameSeries keeps it to show the list again.
        /// </summary>
        public string Query { get; set; }

        /// <summary>
        /// The page's browser, declared in each list's XAML.
        /// </summary>
        private WebBrowser Browser => this.FindName("WebBrowser") as WebBrowser;

        /// <summary>
        /// Evénement déclenché au chargement de l'interface.
        /// </summary>
        protected async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            await (this as IUpdate).UpdateAsync();
        }

        /// <summary>
        /// True when the page already shows Query. Compared before Update; an unchanged query only
        /// reapplies font and language and keeps the loaded page, including items the user
        /// expanded or collapsed.
        /// </summary>
        protected bool IsPageValid()
        {
            bool isStillDataValid = this.m_context.IsValidData(this.Query);
            this.m_context.Update(this.Query);

            this.SetFontSize();
            if (isStillDataValid)
            {
                this.SetLang();
            }
            return isStillDataValid;
        }

        /// <summary>
        /// Shows the series in the page built from Shared/Html/series.html.
        /// </summary>
        protected void NavigateToSeries(string sSeries)
        {
            string template = System.IO.File.ReadAllText(System.Environment.CurrentDirectory + "/Shared/Html/series.html");
            string dirHtml = System.Environment.CurrentDirectory + @"\Shared\Html\";
            template = template.Replace("%BASEDIR%", dirHtml);
            template = template.Replace("%SERIES%", sSeries);
            this.Browser.NavigateToString(template);
        }

        /// <summary>
        /// Shows every series of a numbered list, collapsed, each titled by its label and number;
        /// record n - 1 is series n.
        /// </summary>
        protected void NavigateToList(System.Func<int, string> read, int count, string label)
        {
            StringBuilder sb = new StringBuilder();
            for (int num = 1; num <= count; num++)
            {
                sb.Append(this.GetSeriesItem(num, label + " " + num, read(num - 1), false));
            }
            this.NavigateToSeries(sb.ToString());
        }

        /// <summary>
        /// The message shown when w has no series.
        /// </summary>
        protected string GetNoResult(string w)
        {
            return "<div style='color:gray; margin: 0 0 0 1em;'>" + this.FindResource("s_No result for")?.ToString() + " " + w + "</div>";
        }

        /// <summary>
        /// Renvoie la chaîne de caractères au format HTML représentant une série: its header and its characters.
        /// </summary>
        /// <param name="rank">Classement de la série.</param>
        /// <param name="label">Kind of the series, shown before its name.</param>
        /// <param name="record">The series record, a plain-text name followed by c elements; null gives nothing.</param>
        /// <param name="isExpanded">Series should be expanded at loading if true.</param>
        /// <returns>La chaîne de caractères au format HTML.</returns>
        protected string GetSeriesItem(int rank, string label, string record, bool isExpanded)
        {
            if (record == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();

            // Each entry is a plain-text name followed by XML fragments; without a '<', IndexOf
            // returns -1 and Substring throws.
            int pos = record.IndexOf('<');
            string name = record.Substring(0, pos);
            // The fragments are wrapped in a single root so they parse as one document.
            string xml = "<howell>" + record.Substring(pos) + "</howell>";

            string title = "<span style='font-weight:bold;'>" +
                label + " " +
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
        /// Renvoie la chaîne de caractères au format HTML représentant l'entête d'une item dans les séries.
        /// </summary>
        /// <param name="rank">Classement de l'item.</param>
        /// <param name="title">Texte de l'en-tête de l'item.</param>
        /// <param name="isExpanded">Series should be expanded at loading if true.</param>
        /// <returns>La chaîne de caractères au format HTML.</returns>
        private string GetItemHeader(int rank, string title, bool isExpanded)
        {
            return "<a class='header' href='app://toggle?" + rank.ToString() + "'>" +
                    "<div style='display:inline-block; width:2em; text-align:center;'>" +
                        "<div id='" + rank.ToString() + "_symbol_off' class='symbol off' style='display:" + (isExpanded ? "none" : "inline-block") + ";'><img class='symbol off' src='images/expand.png'/></div>" +
                        "<div id='" + rank.ToString() + "_symbol_on' class='symbol on' style='display:" + (isExpanded ? "inline-block" : "none") + ";'><img class='symbol on' src='images/unexpand.png'/></div>" +
                    "</div>" + title +
                    "</a>";
        }

        /// <summary>
        /// Affiche ou masque les blocs d'informations des séries.
        /// </summary>
        /// <param name="rank">Classement des blocs.</param>
        private void ToggleItem(string rank)
        {
            try
            {
                this.Browser.InvokeScript("toggleItem", new object[] { rank });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Evénement déclenché lorsque le contenu HTML a fini d'être chargé.
        /// </summary>
        protected void WebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            this.SetLang();
            this.SetFontSize();
        }

        /// <summary>
        /// Evénement déclenché lorsque le contenu HTML est modifié.
        /// </summary>
        protected async void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs args)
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
            Dictionary<string, string> values = SeriesTools.GetValues(query);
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
                    var cd = App.ChineseDictionaries[dict].Dictionary;
                    int[] idEntries = cd.GetIdEntriesMain(w);
                    if (idEntries == null)
                    {
                        return;
                    }
                    firstEntry = new IndexEntry();
                    cd.GetIndexEntry(idEntries[0], firstEntry);
                }
                else
                {
                    foreach (var cd in App.ListDictionaries)
                    {
                        int[] idEntries = cd.GetIdEntriesMain(w);
                        if (idEntries != null)
                        {
                            firstEntry = new IndexEntry();
                            cd.GetIndexEntry(idEntries[0], firstEntry);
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
        protected void SetLang()
        {
            string lang = Properties.Settings.Default.LangWieger;
            try
            {
                this.Browser.InvokeScript("setLang", new object[] { lang });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Affecte la taille de police utilisée dans la recherche HTML.
        /// </summary>
        protected void SetFontSize()
        {
            if (!this.IsVisible)
            {
                return;
            }

            try
            {
                string fontSize = Properties.Settings.Default.SizeSeries.ToString() + "%";
                this.Browser.InvokeScript("setFontSize", new object[] { fontSize });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Evénement déclenché lorsqe la taille de police utilisée pour les blocs de texte est modifiée.
        /// </summary>
        protected void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (App.Context == null || !App.Context.IsAppInited)
            {
                return;
            }

            this.SetFontSize();
        }
    }
}
