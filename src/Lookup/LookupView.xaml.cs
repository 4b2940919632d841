/*
 * Renders the lookup page for one word. ShowWordAsync stores the traditional and simplified forms,
 * and UpdateAsync fills an HTML template read from disk with sections built per dictionary and per
 * character, then loads the result into the WebBrowser control. The dictionary pass runs first
 * because it fills m_extras, which the contains, anagrams and contained-in builders read
 * afterwards. Once the page has loaded, LoadCompleted calls the page's updateItem script for a
 * fixed list of section ids to restore their expanded state. Links in the page use an app: scheme,
 * which the Navigating handler cancels and dispatches on the host name to play audio, show another
 * word, search, open series views or toggle sections.
 */
using SolriLix.Contracts;
using SolriLix.History;
using SolriLix.Properties;
using SolriLix.Series;
using static SolriLix.Series.HowellTools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using static System.Environment;

namespace SolriLix.Lookup
{
	public partial class LookupView : UserControl, IUpdate
	{
		/// <summary>
		/// The word being shown. Both forms are set together by ShowWordAsync and read by every
		/// section builder; one of them may be null, and UpdateAsync stops early only when both
		/// are.
		/// </summary>
		string m_traditional;
		string m_simplified;

		/// <summary>
		/// The fields must be set before UpdateAsync runs, because UpdateAsync and all the builders
		/// it calls read them instead of taking parameters.
		/// </summary>
		public async Task ShowWordAsync(string traditional, string simplified, bool addToHistory)
		{
			m_traditional = traditional;
			m_simplified = simplified;

			if (addToHistory)
				HistoryTools.AddWord(traditional, simplified);

			await UpdateAsync();
		}

		/// <summary>
		/// The header is refreshed on every call, even for an empty word. The page itself is
		/// rebuilt only when m_context rejects the stored data or variants. The checks run before
		/// SetData and SetVariants, so they compare against whatever the previous call stored.
		/// </summary>
		public async Task UpdateAsync()
		{
			Header.Update(m_traditional, m_simplified);

			if (m_traditional == null && m_simplified == null)
				return;

			if (!m_context.IsValidData(m_traditional, m_simplified) || !m_context.IsValidVariants())
			{
				// A fresh map is needed before the dictionary pass, which fills it. GetItemMisc
				// (contains, anagrams) and GetItemContainedIn read it, so they must run after the
				// await on the next lines; GetItemCharacters does not use it.
				m_extras = new Dictionary<string, XElement>();

				string dirBase = CurrentDirectory + "/Html/";
				string dictionaries = await GetHtmlDictionariesAsync();
				string itemCharacters = GetItemCharacters();
				string itemMisc = GetItemMisc();
				string itemContainedIn = GetItemContainedIn();
				// A section builder that returns null removes its placeholder, because
				// string.Replace with a null new value deletes every occurrence of the old value.
				string html = File.ReadAllText(CurrentDirectory + "/SharedAR/Lookup/Lookup.html");
				html = App.CheckColorScheme(html);
				html = html.Replace("%BASEDIR%", dirBase);
				html = html.Replace("%DICTIONARIES%", dictionaries);
				html = html.Replace("%CHARACTERS%", itemCharacters);
				html = html.Replace("%MISC%", itemMisc);
				html = html.Replace("%CONTAINED_IN%", itemContainedIn);
				// Section states are not applied yet. They are applied in WebBrowser_LoadCompleted
				// once this string has finished loading.
				WebBrowser.NavigateToString(html);
			}

			// If the page is still loading, a failing script call is swallowed inside SetFontSize.
			// LoadCompleted applies the size again after the load.
			SetFontSize(Settings.Default.SizeLookup + "%");
			m_context.SetData(m_traditional, m_simplified);
			m_context.SetVariants();
		}

		/// <summary>
		/// Dictionaries are handled one at a time, in App.ListDictionaries order. Each one is built
		/// on a pool thread, but it is awaited before the next starts, so the HTML order follows
		/// the list and the writes to m_extras never overlap.
		/// </summary>
		async Task<string> GetHtmlDictionariesAsync()
		{
			var sb = new StringBuilder();

			foreach (IChineseDictionary cd in App.ListDictionaries)
			{
				var html = await Task.Run(() =>
				{
					return GetHtmlDictionary(cd);
				});

				sb.Append(html);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Uses a traditional lookup when the user setting asks for it or the dictionary supports
		/// only traditional lookups. An id of 0 means the word was not found, which gives a gray ✗
		/// header. The extras fragment is wrapped in an &lt;extras&gt; root so that several sibling
		/// elements parse as one document; for example, "&lt;i&gt;A
		/// B&lt;/i&gt;&lt;a&gt;C&lt;/a&gt;" becomes "&lt;extras&gt;&lt;i&gt;A
		/// B&lt;/i&gt;&lt;a&gt;C&lt;/a&gt;&lt;/extras&gt;", stored under the dictionary ID.
		/// </summary>
		string GetHtmlDictionary(IChineseDictionary cd)
		{
			bool isTraditional = Settings.Default.IsTraditionalVariants || cd.IsPureTraditionalLookup;
			int id;
			if (isTraditional)
			{
				id = cd.GetIdWordTraditional(m_traditional);
				if (id != 0)
				{
					string data_str = "<extras>" + cd.GetExtrasTraditional(id) + "</extras>";
					m_extras[cd.ID] = XDocument.Parse(data_str).Element("extras");
				}
			}
			else
			{
				id = cd.GetIdWordSimplified(m_simplified);
				if (id != 0)
				{
					string data_str = "<extras>" + cd.GetExtrasSimplified(id) + "</extras>";
					m_extras[cd.ID] = XDocument.Parse(data_str).Element("extras");
				}
			}

			if (id == 0)
				return GetEmptyHeader(cd);

			// Construction
			return
				GetItemHeader(cd.ID, cd.Name, 1) +
				"<div id='" + cd.ID + "_content' class='h1 content " + cd.ID + "'>" +
				GetDictionaryHeader(cd) +
				GetWordInfo(cd, isTraditional, id) +
				GetDictionaryFooter(cd) +
				"</div>";
		}

		/// <summary>
		/// Has no toggle link and no content div, so a dictionary without the word shows a header
		/// that cannot be expanded.
		/// </summary>
		string GetEmptyHeader(IChineseDictionary cd)
		{
			return
			"<div class='h1 header' style='color:gray;'>" +
			"<div class='h1 symbol'>✗</div>" +
			cd.Name +
			"</div>";
		}

		/// <summary>
		/// Writes the word in the script chosen by the user setting, ignoring
		/// IsPureTraditionalLookup. It follows the word with the counterpart forms, collected from
		/// every main index entry, in gray parentheses.
		/// </summary>
		string GetDictionaryHeader(IChineseDictionary cd)
		{
			var sb = new StringBuilder();
			sb.Append("<div style='font-family:" + App.FontHanzi + "; font-size:1.5em;'>");

			if (Settings.Default.IsTraditionalVariants)
			{
				sb.Append("<span style='color:darkblue;'>" + HtmlText(m_traditional) + "</span>");

				// A null result means no main entry was found. The div is closed and only the word
				// itself is shown.
				int[] idFounds = cd.GetIdEntriesMain(m_traditional);
				if (idFounds == null)
				{
					sb.Append("</div>");
					return sb.ToString();
				}
				var simplifieds = new HashSet<string>();
				foreach (int idFound in idFounds)
				{
					var indexEntry = new IndexEntry();
					if (cd.GetIndexEntry(idFound, indexEntry))
						simplifieds.Add(indexEntry.Simplified);
				}
				// The parentheses appear when there are at least two distinct simplified forms, or
				// when the only form differs from the word. Example: traditional T whose entries
				// give the set {S}, with S ≠ T, shows "(S)"; a set of {T} shows nothing.
				if (simplifieds.Count >= 2 || !simplifieds.Contains(m_traditional))
				{
					sb.Append("<span style='color:gray;'>&#x3000;&#x3000;(" + HtmlText(m_simplified) + "</span>");
					foreach (string simplified in simplifieds)
					{
						// The current simplified form was already written first. Every other form
						// becomes a link that keeps t fixed and swaps s.
						if (simplified != m_simplified)
						{
							sb.Append("<span style='color:gray;'>,</span>");
							sb.Append("<a href='app://show_word?t=" + HtmlText(m_traditional) + "&s=" + HtmlText(simplified) + "' style='color:gray;'>" + HtmlText(simplified) + "</a>");
						}
					}
					sb.Append("<span style='color:gray;'>)</span>");
				}
			}
			else
			{
				sb.Append("<span style='color:darkblue;'>" + HtmlText(m_simplified) + "</span>");

				int[] idFounds = cd.GetIdEntriesMain(m_simplified);
				if (idFounds == null)
				{
					sb.Append("</div>");
					return sb.ToString();
				}
				var traditionals = new HashSet<string>();
				foreach (int idFound in idFounds)
				{
					var indexEntry = new IndexEntry();
					if (cd.GetIndexEntry(idFound, indexEntry))
						traditionals.Add(indexEntry.Traditional);
				}
				// Mirror of the traditional branch. The parentheses appear when there are two or
				// more traditional forms, or when the only one differs from the simplified word.
				if (traditionals.Count >= 2 || !traditionals.Contains(m_simplified))
				{
					sb.Append("<span style='color:gray;'>&#x3000;&#x3000;(" + HtmlText(m_traditional) + "</span>");
					foreach (string traditional in traditionals)
					{
						if (traditional != m_traditional)
						{
							sb.Append("<span style='color:gray;'>,</span>");
							sb.Append("<a href='app://show_word?t=" + HtmlText(traditional) + "&s=" + HtmlText(m_simplified) + "' style='color:gray;'>" + HtmlText(traditional) + "</a>");
						}
					}
					sb.Append("<span style='color:gray;'>)</span>");
				}
			}
			sb.Append("</div>");

			return sb.ToString();
		}

		string GetWordInfo(IChineseDictionary cd, bool isTraditional, int id)
		{
			return isTraditional ? cd.GetTraditionalWord(id, m_traditional) : cd.GetSimplifiedWord(id, m_simplified);
		}

		/// <summary>
		/// Used for every word that goes into element text or into href attributes of app: links.
		/// </summary>
		static string HtmlText(string text)
		{
			return WebUtility.HtmlEncode(text);
		}

		/// <summary>
		/// Wraps the contains, HSK and anagrams subsections in a fixed order. Returns null when all
		/// three are empty, so the %MISC% placeholder is removed.
		/// </summary>
		string GetItemMisc()
		{
			string itemContains = GetItemContains();
			string itemHsk = GetItemHsk();
			string itemAnagrams = GetItemAnagrams();
			bool containsContains = !string.IsNullOrEmpty(itemContains);
			bool containsHsk = !string.IsNullOrEmpty(itemHsk);
			bool containsAnagrams = !string.IsNullOrEmpty(itemAnagrams);

			if (!containsContains && !containsHsk && !containsAnagrams)
				return null;

			string result = GetItemHeader("misc", FindResource("s_Misc") as string, 1);
			result += "<div id='misc_content' class='h1 content misc'>";
			if (containsContains)
				result += itemContains;
			if (containsHsk)
				result += itemHsk;
			if (containsAnagrams)
				result += itemAnagrams;
			result += "</div>";

			return result;
		}

		string GetItemHsk()
		{
			// The HSK table is keyed by the simplified form, whatever the variant setting.
			if (!App.DictHsk.ContainsKey(m_simplified))
				return null;

			var sb = new StringBuilder();
			var hskLevels = App.DictHsk[m_simplified];
			int hskLevel = hskLevels.Level;
			int hskOldLevel = hskLevels.LevelOld;

			// Levels above 6 are not shown. Example: Level 3 and LevelOld 2 give "3", a full-width
			// space, then the second mapped character. Level 7 and LevelOld 5 give nothing at all,
			// and the method returns null.
			if (hskLevel <= 6)
				sb.Append("<span title='" + FindResource("s_HskToolTip") + "'>" + hskLevel + "</span>");

			if (hskOldLevel <= 4)
			{
				string txt = "";
				// Maps old levels 1–4. Any other value that passes the check above leaves txt
				// empty.
				switch (hskOldLevel)
				{
				case 1: txt = "甲"; break;
				case 2: txt = "乙"; break;
				case 3: txt = "丙"; break;
				case 4: txt = "丁"; break;
				}

				// The separator is added only when the new level was written before it.
				if (sb.Length > 0)
					sb.Append("&#x3000;");
				sb.Append("<span title='" + FindResource("s_HskOldToolTip") + "' style='font-family:" + App.FontHanzi + ";'>" + txt + "</span>");
			}

			if (sb.Length == 0)
				return null;

			return GetItemHeader("hsk", "HSK", 2) + "<div id='hsk_content' class='h2 content hsk' style='padding-bottom:.5em;'>" + sb + "</div>";
		}

		/// <summary>
		/// Collects whitespace-separated words from the &lt;a&gt; elements of every dictionary's
		/// extras. A word is kept only once, so the first dictionary in list order supplies the
		/// dict parameter of its link.
		/// </summary>
		string GetItemAnagrams()
		{
			bool isFirst = true;
			var added = new HashSet<string>();
			var sb = new StringBuilder();

			foreach (IChineseDictionary cd in App.ListDictionaries)
			{
				var dictName = cd.ID;
				if (!m_extras.ContainsKey(dictName))
					continue;
				var extra = m_extras[dictName];

				var anagrams = extra.Descendants("a");
				foreach (var anagram in anagrams)
				{
					string[] words = anagram.Value.Split();
					foreach (string word in words)
					{
						if (!added.Contains(word))
						{
							added.Add(word);
							if (isFirst)
							{
								isFirst = false;
							}
							else
							{
								sb.Append("&#x3000;&#x3000;");
							}
							// The dict parameter makes ShowWordAsync resolve the word in that one
							// dictionary instead of searching all of them.
							sb.Append("<a href='app://show_word?dict=" + cd.ID + "&w=" + HtmlText(word) + "'>" + HtmlText(word) + "</a>");
						}
					}
				}
			}

			if (sb.Length == 0)
				return null;

			return GetItemHeader("anagrams", FindResource("s_Anagrams") as string, 2) + "<div id='anagrams_content' class='h2 content anagrams' style='font-size:1.5em; font-family:" + App.FontHanzi + ";'>" + sb + "</div>";
		}

		/// <summary>
		/// Resolved once, at construction. Inside this class, the name App refers to this field.
		/// </summary>
		readonly App App = Application.Current as App;
		/// <summary>
		/// Holds the word and variant state from the last update; UpdateAsync compares against it
		/// to decide whether to rebuild the page.
		/// </summary>
		readonly LookupContext m_context = new LookupContext();

		public LookupView()
		{
			InitializeComponent();

			Header.DataContext = this;
		}

		/// <summary>
		/// Restores each section's expanded or collapsed state from PropertiesSettings. The ids
		/// here must match those passed to GetItemHeader and the content div ids. A script error
		/// for any id is swallowed in UpdateItem.
		/// </summary>
		void WebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
		{
			UpdateItem("cedict");
			UpdateItem("cfdict");
			UpdateItem("handedict");
			UpdateItem("ddb");
			UpdateItem("ddb_similar");
			UpdateItem("cjkve");
			UpdateItem("cjkve_similar");
			UpdateItem("cfacil");
			UpdateItem("characters");
			UpdateItem("howell");
			UpdateItem("wieger");
			UpdateItem("kangxi");
			UpdateItem("charlinks");
			UpdateItem("wieger_fr");
			UpdateItem("wieger_en");
			UpdateItem("misc");
			UpdateItem("contains");
			UpdateItem("hsk");
			UpdateItem("anagrams");
			UpdateItem("samples");
			UpdateItem("contained_in");
			SetFontSize(Settings.Default.SizeLookup + "%");
			Opacity = 1;
		}

		/// <summary>
		/// Extras parsed during the last rebuild, keyed by dictionary ID. It stays null until the
		/// first rebuild.
		/// </summary>
		Dictionary<string, XElement> m_extras;

		async void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs args)
		{
			Uri uri = args.Uri;
			if (uri == null)
				return;

			if (uri.Scheme != "app")
			{
				if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto)
					Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true }); // External weblink
				args.Cancel = true;
				return;
			}

			args.Cancel = true;
			string action = uri.Host;
			string query = uri.Query;
			// Uri.Query includes the leading '?', which is stripped here. An empty query stays
			// empty.
			if (query?.Length > 0)
				query = query.Substring(1);
			// The whole query is unescaped before SeriesTools.GetValues splits it. For example,
			// "t=A&s=B" arrives as one string.
			query = Uri.UnescapeDataString(query);

			switch (action)
			{
			case "play":
				PlayFile(query);
				break;
			case "show_word":
				await ShowWordAsync(query);
				break;
			case "search":
				await App.ShowViewSearchAsync(query);
				break;
			case "show_series":
				await App.ShowViewSeriesAsync(query, true);
				break;
			// Only the listed section ids are toggled; unknown values are ignored. lang_wieger
			// flips the language setting, refreshes both language blocks, and then asks the app to
			// update.
			case "toggle":
				switch (query)
				{
				case "cedict":
				case "cfdict":
				case "handedict":
				case "ddb":
				case "ddb_similar":
				case "cjkve":
				case "cjkve_similar":
				case "cfacil":
				case "characters":
				case "howell":
				case "wieger":
				case "kangxi":
				case "charlinks":
				case "misc":
				case "contains":
				case "hsk":
				case "anagrams":
				case "samples":
				case "contained_in":
					ToggleItem(query);
					break;
				case "lang_wieger":
					ToggleLangWieger();
					UpdateItem("wieger_fr");
					UpdateItem("wieger_en");
					await App.UpdateAsync();
					break;
				}
				break;
			}
		}

		void PlayFile(string query)
		{
			string uri = "file://" + query;
			MediaElement.Source = new Uri(uri);
		}

		/// <summary>
		/// Resolves the target word from the query. t and s are used directly. w is looked up
		/// through its first main entry, in the named dictionary when dict is given, or otherwise
		/// in the first dictionary in list order that knows it. If w is found nowhere, nothing
		/// happens. The result is always added to history.
		/// </summary>
		async Task ShowWordAsync(string query)
		{
			var args = SeriesTools.GetValues(query);

			string traditional = null;
			string simplified = null;
			string word = null;
			string dictName = null;
			if (args.ContainsKey("t"))
				traditional = args["t"];
			if (args.ContainsKey("s"))
				simplified = args["s"];
			if (args.ContainsKey("w"))
				word = args["w"];
			if (args.ContainsKey("dict"))
				dictName = args["dict"];

			if (word != null)
			{
				int[] idFounds = null;
				IndexEntry indexEntry = null;
				if (dictName != null)
				{
					IChineseDictionary dict = App.ChineseDictionaries[dictName].Dictionary;
					idFounds = dict.GetIdEntriesMain(word);
					if (idFounds == null)
						return;
					indexEntry = new IndexEntry();
					dict.GetIndexEntry(idFounds[0], indexEntry);
				}
				else
				{
					foreach (IChineseDictionary cd in App.ListDictionaries)
					{
						idFounds = cd.GetIdEntriesMain(word);
						if (idFounds != null)
						{
							indexEntry = new IndexEntry();
							cd.GetIndexEntry(idFounds[0], indexEntry);
							break;
						}
					}
				}
				if (indexEntry == null)
					return;
				traditional = indexEntry.Traditional;
				simplified = indexEntry.Simplified;
			}

			await App.ShowWordAsync(traditional, simplified, true);
		}

		string GetItemHeader(string id, string title, int level)
		{
			string symbolOn, symbolOff;
			switch (level)
			{
			case 1: symbolOn = "◢"; symbolOff = "▷"; break;
			case 2: symbolOn = "-"; symbolOff = "+"; break;
			default: symbolOn = symbolOff = "?"; break;
			}

			string hLevel = "h" + level;
			return
				"<div id='" + id + "_header'>" +
				"<a class='" + hLevel + " header' href='app://toggle?" + id + "'>" +
				"<div id='" + id + "_symbol_off' class='" + hLevel + " symbol off'>" + symbolOff + "</div>" +
				"<div id='" + id + "_symbol_on' class='" + hLevel + " symbol on'>" + symbolOn + "</div>" +
				title +
				"</a></div>";
		}

		/// <summary>
		/// Applies whatever state PropertiesSettings.ToggleIsExpanded returns for the id.
		/// </summary>
		void ToggleItem(string id)
		{
			bool isExpanded = PropertiesSettings.ToggleIsExpanded(id);
			UpdateItem(id, isExpanded);
		}

		void UpdateItem(string id)
		{
			bool isExpanded = PropertiesSettings.IsExpanded(id);
			UpdateItem(id, isExpanded);
		}

		/// <summary>
		/// Calls the page's updateItem script with the id and the flag. Any exception is swallowed,
		/// so a call made before the page has loaded, or one for a section that was not rendered,
		/// has no effect.
		/// </summary>
		void UpdateItem(string id, bool isExpanded)
		{
			try
			{
				var o = new object[] { id, isExpanded };
				WebBrowser.InvokeScript("updateItem", o);
			}
			catch { }
		}

		/// <summary>
		/// The credits URL becomes a normal link, which the Navigating handler opens externally
		/// when its scheme is http or https.
		/// </summary>
		string GetDictionaryFooter(IChineseDictionary cd)
		{
			return
				"<div class='dict footer'>" +
				"<a href='" + cd.UrlCredits + "'>" + FindResource("s_Credits:") + " " + cd.UrlCredits + "</a>" +
			"</div>";
		}

		/// <summary>
		/// Combines the Howell, Wieger, Kangxi and links subsections in that order. Returns null
		/// when all four are empty, so the %CHARACTERS% placeholder is removed.
		/// </summary>
		string GetItemCharacters()
		{
			string itemHowell = GetItemHowell();
			string itemWieger = GetItemWieger();
			string itemKangxi = GetItemKangxi();
			string itemCharacterLinks = GetItemCharacterLinks();
			bool containsHowell = !string.IsNullOrEmpty(itemHowell);
			bool containsWieger = !string.IsNullOrEmpty(itemWieger);
			bool containsKangxi = !string.IsNullOrEmpty(itemKangxi);
			bool containsCharacterLinks = !string.IsNullOrEmpty(itemCharacterLinks);

			if (!containsHowell && !containsWieger && !containsKangxi && !containsCharacterLinks)
				return null;

			string result = GetItemHeader("characters", FindResource("s_Characters") as string, 1);
			result += "<div id='characters_content' class='h1 content characters'>";
			if (containsHowell)
				result += itemHowell;
			if (containsWieger)
				result += itemWieger;
			if (containsKangxi)
				result += itemKangxi;
			if (containsCharacterLinks)
				result += itemCharacterLinks;
			result += "</div>";

			return result;
		}

		/// <summary>
		/// For each distinct character of the traditional form strictly above U+3400 and up to
		/// U+9FA2, reads an XML record by its offset from U+3400. For example, U+4E00 gives idc
		/// 0x1A00 = 6656. The simplified character at the same position must be in the same range.
		/// The records go under a &lt;howell&gt; root and are transformed into HTML.
		/// </summary>
		string GetItemHowell()
		{
			string title = string.Empty;
			var added = new HashSet<char>();
			XDocument xdoc = null;
			for (int i = 0; i < m_traditional.Length; ++i)
			{
				char c = m_traditional[i];

				bool isKanji = c > '㐀' && c <= '\u9fa2';
				if (!isKanji)
					continue;

				if (added.Contains(c))
					continue;
				added.Add(c);

				int idc = c - '㐀';
				string xml = ReaderChars.Read(idc);
				if (xml == null)
					continue;

				// Falls back to the traditional form when there is no simplified one. Once the
				// index passes the end of that string, no later position can match, so the loop
				// stops.
				string simp = m_simplified != null ? m_simplified : m_traditional;
				if (i >= simp.Length)
					break;
				char sc = simp[i];
				bool ok = sc > '㐀' && sc <= '\u9fa2';
				if (!ok)
					continue;

				// The header and root are created at the first accepted character, so a word with
				// no accepted characters returns null.
				if (xdoc == null)
				{
					title = GetItemHeader("howell", "Kanji Networks", 2);
					xdoc = XDocument.Parse("<howell/>");
				}

				XElement xchar = XElement.Parse(xml);
				// Each record gets the font and a link to its series view before it is added to
				// the root, so the transform can use them.
				xchar.Add
				(
					new XAttribute("FontFamily", App.FontHanzi),
					new XAttribute("link", "app://show_series?type=howell_series&c=" + c)
				);
				xdoc.Root.Add(xchar);
			}

			if (xdoc == null)
				return null;

			// XSL transformation
			var htmlCharInfo = xdoc.ToString();
			// The document is serialized and read back as an XPathDocument, which is what
			// CompiledTransform.Transform is given here. The transform's own OutputSettings
			// configure the writer into sb.
			var mem = new MemoryStream(Encoding.UTF8.GetBytes(htmlCharInfo));
			var reader = new StreamReader(mem);
			var xdocIncl = new XPathDocument(reader);

			var sb = new StringBuilder();
			var xmlWriter = XmlWriter.Create(sb, CompiledTransform.OutputSettings);
			CompiledTransform.Transform(xdocIncl, xmlWriter);

			return title + "<div id='howell_content' class='h2 content'>" + sb + "</div>";
		}

		/// <summary>
		/// Uses the form chosen by the variant setting and builds both the French and English
		/// blocks. The section is shown only when the French data is not empty. Showing one block
		/// or the other is left to the updateItem calls for wieger_fr and wieger_en.
		/// </summary>
		string GetItemWieger()
		{
			string data = Settings.Default.IsTraditionalVariants ? m_traditional : m_simplified;
			string dataFr = GetWiegerData(data, "fr");
			string dataEn = GetWiegerData(data, "en");

			if (string.IsNullOrEmpty(dataFr))
				return null;

			string title = GetItemHeader("wieger", "Wieger", 2);
			return
				title +
				"<div id='wieger_content' class='h2 content wieger'>" +
				"<div id='wieger_fr_content'>" + dataFr + GetWiegerFooter("fr") + "</div>" +
				"<div id='wieger_en_content'>" + dataEn + GetWiegerFooter("en") + "</div>" +
				"</div>";
		}

		/// <summary>
		/// For each position, collects the character itself if it has a record, plus the other
		/// characters in its App.TraditionalCharacters mapping that have records. Example: X has a
		/// record and maps to "XY", and Y has a record too. Then the set is {X, Y} and isVariant is
		/// true. Two rows are written, each showing X as a link, one pointing to X's series and one
		/// to Y's, with X or Y in gray beside it. Repeated characters in w are not skipped.
		/// </summary>
		string GetWiegerData(string w, string langWieger)
		{
			var sb = new StringBuilder();

			for (int i = 0; i < w.Length; ++i)
			{
				char character = w[i];
				var chars = new HashSet<char>();
				if (IsWiegerInfo(character))
					chars.Add(character);

				// isVariant is set for the whole set, so once another character is found, the
				// original character's row also shows its gray variant cell.
				bool isVariant = false;
				if (App.TraditionalCharacters.ContainsKey(character))
				{
					string wvar = App.TraditionalCharacters[character];
					for (int j = 0; j < wvar.Length; ++j)
					{
						char c = wvar[j];
						if (c != character && IsWiegerInfo(c))
						{
							isVariant = true;
							chars.Add(c);
						}
					}
				}

				if (chars.Count == 0)
					continue;
				foreach (char c in chars)
				{
					sb.Append("<div>");
					string href = "app://show_series?type=wieger_series&c=" + c;
					sb.Append("<span style='font-family:" + App.FontHanzi + "; font-size:1.5em;'><a href='" + href + "' style='color:darkblue;'>" + character + "</a></span>");
					sb.Append(GetVariantWieger(c, isVariant, langWieger));
					sb.Append("</div>");
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Reads the key phrases and phonetic numbers for one character. Returns null when the read
		/// fails, which StringBuilder.Append then treats as nothing. The gray cell keeps its 1.5em
		/// width even when empty, so the rows stay aligned.
		/// </summary>
		static string GetVariantWieger(char v, bool showVariants, string langWieger)
		{
			var sb = new StringBuilder();
			var phonetics = new HashSet<int>();
			var keyPhrases = new HashSet<string>();

			var app = Application.Current as App;
			if (!SeriesTools.ReadWieger(app.WiegerReader, v, langWieger, keyPhrases, phonetics))
				return null;

			sb.Append("<div style='display:inline-block; width:1.5em; color:gray; padding-left:.5em; font-family:" + app.FontHanzi + "; font-size:1.5em;'>" + (showVariants ? v.ToString() : "") + "</div>");

			// Key phrases are joined with commas in HashSet enumeration order, inside a link to
			// the etymology mode of the series view.
			if (keyPhrases.Count > 0)
			{
				sb.Append("<a href='app://show_series?c=" + v + "&type=wieger_series&mode=etym' style='padding-right:1em;'>");
				sb.Append("<span style='font-size:.8em; color:silver;'>Etym.: </span>");
				sb.Append("<span style='font-family:Georgia, Sans Serif;'>");
				bool isFirst = true;
				foreach (string keyPhrase in keyPhrases)
				{
					if (!isFirst)
						sb.Append(", ");
					else
						isFirst = false;
					sb.Append(keyPhrase);
				}
				sb.Append("</span>");
				sb.Append("</a>");
			}

			// Phonetic numbers are joined the same way and linked to the phonetic mode of the
			// series view.
			if (phonetics.Count > 0)
			{
				sb.Append("<a href='app://show_series?c=" + v + "&type=wieger_series&mode=phon' style='padding-left:1em; padding-right:1em;'>");
				sb.Append("<span style='font-size:.8em; color:silver;" + (keyPhrases.Count > 0 ? " padding-left:0em;" : string.Empty) + "'>Phon.: </span>");
				{
					bool isFirst = true;
					foreach (int phonetic in phonetics)
					{
						if (!isFirst)
							sb.Append(", ");
						else
							isFirst = false;
						sb.Append(phonetic);
					}
				}
				sb.Append("</a>");
			}

			return sb.ToString();
		}

		StringBuilder GetWiegerFooter(string langWieger)
		{
			var sb = new StringBuilder();
			sb.Append("<div style='color:gray; font-size:.8em; margin-top:1em;'>");

			if (langWieger == "fr")
			{
				sb.Append(FindResource("s_According to") + " CARACTERES CHINOIS du P.L\u00e9on Wieger SJ");
				sb.Append(" (" + FindResource("s_French edition") + "). <a href='app://toggle?lang_wieger'>" + FindResource("s_Click here for") + " " + FindResource("s_references to the English edition") + "</a>");
			}
			else
			{
				sb.Append("Content: see " + FindResource("s_CHINESE CHARACTERS by Dr. L. Wieger SJ"));
				sb.Append(" (" + FindResource("s_English edition") + "). <a href='app://toggle?lang_wieger'>" + FindResource("s_Click here for") + " " + FindResource("s_references to the French edition") + "</a>");
			}

			sb.Append(".");
			sb.Append("</div>");

			sb.Append("<div class='dict footer'><a href='https://gallica.bnf.fr/edit/und/conditions-dutilisation-des-contenus-de-gallica'>Source gallica.bnf.fr / Bibliothèque nationale de France</a></div>");
			return sb;
		}

		/// <summary>
		/// The upper bound here is U+9FA5, while the Howell lookup uses U+9FA2. The record index
		/// comes from the character code by a fixed multiply and modulo; a non-empty record means
		/// data exists. At most 0x9FA5 × 12853, the product stays below int.MaxValue, so it does
		/// not overflow.
		/// </summary>
		bool IsWiegerInfo(char c)
		{
			if (c < '㐀' || c > '\u9fa5')
				return false;
			int idRecord = c * 12853 % 27779;
			return !string.IsNullOrEmpty(App.WiegerReader.Read(idRecord));
		}

		void ToggleLangWieger()
		{
			// Any value other than "fr", including an empty setting, becomes "fr".
			Settings.Default.LangWieger = (Settings.Default.LangWieger == "fr") ? "en" : "fr";
		}

		/// <summary>
		/// Lists the radical of each distinct character of the chosen form. Surrogate halves are
		/// skipped, so characters outside the BMP never appear. In traditional mode, only the
		/// character's own radical is shown. In simplified mode, the character's traditional forms
		/// from the first dictionary that knows it are shown as well.
		/// </summary>
		string GetItemKangxi()
		{
			bool isTraditional = Settings.Default.IsTraditionalVariants;
			string w = isTraditional ? m_traditional : m_simplified;
			if (w == null)
				return null;

			var sb = new StringBuilder();
			var done = new HashSet<string>();
			foreach (char c in w)
			{
				if (('\ud800' <= c) && (c <= '\udfff'))
					continue;
				if (done.Contains(c.ToString()))
					continue;
				done.Add(c.ToString());
				string html;
				if (isTraditional)
				{
					html = GetVariantKangxi(c, false, false);
				}
				else
				{
					bool isVariant = false;

					int[] idFounds = null;
					IChineseDictionary dictFound = null;
					foreach (IChineseDictionary cd in App.ListDictionaries)
					{
						idFounds = cd.GetIdEntriesMain(c.ToString());
						if (idFounds != null)
						{
							dictFound = cd;
							break;
						}
					}
					// A character unknown to every dictionary is skipped, as in traditional mode.
					if (idFounds == null)
						continue;

					// Only entries whose traditional form differs from the simplified one count as
					// variants. Example: simplified S with an entry for T ≠ S gives "(S) radical",
					// then "● (T) radical".
					var traditionals = new HashSet<string>();
					foreach (int idFound in idFounds)
					{
						var indexEntry = new IndexEntry();
						indexEntry.GetEntry(dictFound, idFound);
						if (indexEntry.Traditional != indexEntry.Simplified)
							traditionals.Add(indexEntry.Traditional);
					}

					if (traditionals.Count > 0)
						isVariant = true;

					html = GetVariantKangxi(c, isVariant, false);
					// Only the first UTF-16 unit of each traditional form is looked up. If the
					// character itself has no radical, html starts as null, and concatenating it
					// with a variant's text treats the null as empty, so the row still appears.
					foreach (string traditional in traditionals)
						html += GetVariantKangxi(traditional[0], true, true);
				}
				if (html != null)
					sb.Append("<div><span style='font-family:" + App.FontHanzi + "; font-size:1.5em;'><a href='app://show_series?type=kangxi_series&c=" + HtmlText(c.ToString()) + "' style='color:darkblue;'>" + HtmlText(c.ToString()) + "</a>&nbsp;&nbsp;</span>" + html + "</div>");
			}

			if (sb.Length == 0)
				return null;

			string title = GetItemHeader("kangxi", "Kangxi", 2);
			return
				title +
				"<div id='kangxi_content' class='h2 content kangxi'>" +
				sb +
				"</div>";
		}

		/// <summary>
		/// DictKangxi values have the form "number\tstrokes". Example: "85\t3" gives num 85 and
		/// strokes 3, so the tooltip ends "Rad.85" plus the meaning and " + 3 strokes", and the
		/// label reads "85.3". The arrays are indexed with num - 1, so radical numbers start at 1.
		/// </summary>
		static string GetVariantKangxi(char c, bool show_hanzi, bool show_separator)
		{
			var app = Application.Current as App;
			bool found = app.DictKangxi.ContainsKey(c);
			if (!found)
				return null;

			var sb = new StringBuilder();
			if (show_separator)
				sb.Append("<span style='color:dodgerblue;'>" + "    ●   " + "</span>");

			if (show_hanzi)
				sb.Append("<span style='color:gray; font-family:" + app.FontHanzi + "; font-size:1.5em'>(" + c + ")</span>");

			string val = app.DictKangxi[c];
			int iTab = val.IndexOf('\t');
			int num = int.Parse(val.Substring(0, iTab));
			int strokes = int.Parse(val.Substring(iTab + 1));
			string meaning = Settings.Default.Lang == "fr" ? Kangxi214.KangxiMeaningsFr[num - 1] : Kangxi214.KangxiMeaningsEn[num - 1];

			string plural;
			// Zero extra strokes add no text; one stroke uses the singular resource and more
			// strokes the plural one.
			switch (strokes)
			{
			case 0: plural = string.Empty; break;
			case 1: plural = " + 1 " + app.FindResource("s_stroke"); break;
			default: plural = " + " + strokes + " " + app.FindResource("s_strokes"); break;
			}

			sb.Append("<a href='app://show_series?type=kangxi_series&num=" + num + "'>");
			sb.Append("<span title='" + Kangxi214.KangxiKeys[num - 1] + " Rad." + num + " \"" + meaning + "\"" + plural + "'>");
			sb.Append("<span style='color:green; font-family:" + app.FontHanzi + "; font-size:1.5em;'>" + Kangxi214.KangxiKeys[num - 1] + "</span>");
			sb.Append("<span style='color:gray;'> " + num + "." + strokes + "</span>");
			sb.Append("</a>");
			sb.Append("</span>");

			return sb.ToString();
		}

		/// <summary>
		/// For multi-character words, links each distinct character to a show_word?w= lookup,
		/// keeping surrogate pairs together. Example: "ABA" gives the links A and B. A word of one
		/// UTF-16 unit, or a single surrogate pair, returns null.
		/// </summary>
		string GetItemCharacterLinks()
		{
			bool needShow = false;
			bool isFirst = true;
			string w = Settings.Default.IsTraditionalVariants ? m_traditional : m_simplified;

			// Ne rien afficher pour un seul caractère
			if (w.Length == 1)
				return null;

			// Ne rien afficher pour une paire de surrogate
			int c = w[0];
			if (w.Length == 2 && (0xd800 <= c) && (c <= 0xdbff))
				return null;

			// Collecter des caractères déjà vus
			var chars = new HashSet<string>();

			// Collecter dans une chaîne HTML
			var sb = new StringBuilder();
			for (int i = 0; i < w.Length; ++i)
			{
				c = w[i];
				string key;
				// A high surrogate takes two units as one key. The i++ inside Substring also moves
				// past the low surrogate.
				if (0xd800 <= c && c <= 0xdbff)
					key = w.Substring(i++, 2);
				else
					key = w[i].ToString();
				if (chars.Contains(key))
					continue;
				chars.Add(key);

				if (!needShow)
				{
					string title = GetItemHeader("charlinks", FindResource("s_Links") as string, 2);
					sb.Append(title);
					sb.Append("<div id='charlinks_content' class='h2 content charlinks' style='font-family:" + App.FontHanzi + "; font-size:1.5em; padding-bottom:.2em;'>");
					needShow = true;
				}

				if (isFirst)
					isFirst = false;
				else
					sb.Append("&#x3000;");

				sb.Append("<a href='app://show_word?w=" + HtmlText(key) + "'>" + HtmlText(key) + "</a>");
			}

			if (!needShow)
				return null;

			sb.Append("</div>");

			return sb.ToString();
		}

		/// <summary>
		/// Collects whitespace-separated words from the &lt;i&gt; elements of each dictionary's
		/// extras. As with anagrams, a word is kept once and linked to the first dictionary in list
		/// order that lists it. The header is emitted at the first word.
		/// </summary>
		string GetItemContains()
		{
			bool needShow = false;
			bool isFirst = true;
			var words = new HashSet<string>();

			var sb = new StringBuilder();
			foreach (IChineseDictionary cd in App.ListDictionaries)
			{
				var dictName = cd.ID;
				if (!m_extras.ContainsKey(dictName))
					continue;
				var extra = m_extras[dictName];

				var wordLists = extra.Descendants("i");
				foreach (var wordList in wordLists)
				{
					string[] words_str = wordList.Value.Split();
					foreach (string word in words_str)
					{
						if (!words.Contains(word))
						{
							words.Add(word);

							if (!needShow)
							{
								string title = GetItemHeader("contains", FindResource("s_Contains") as string, 2);
								sb.Append(title);
								sb.Append("<div id='contains_content' class='h2 content contains' style='font-size:1.5em; font-family:" + App.FontHanzi + ";'>");
								needShow = true;
							}

							if (isFirst)
								isFirst = false;
							else
								sb.Append("&#x3000;&#x3000;");

							sb.Append("<a href='app://show_word?dict=" + cd.ID + "&w=" + HtmlText(word) + "'>" + HtmlText(word) + "</a>");
						}
					}
				}
			}

			if (!needShow)
				return null;

			sb.Append("</div>");

			return sb.ToString();
		}

		/// <summary>
		/// Reads the entry ids from the first &lt;o&gt; element of each dictionary's extras and
		/// lists their words in a table. Words are chosen by the variant setting and kept once
		/// across dictionaries. A "All results" link to a search for the current word closes the
		/// list.
		/// </summary>
		string GetItemContainedIn()
		{
			bool isTrad = Settings.Default.IsTraditionalVariants;
			bool needShow = false;
			bool hasExceed = false;
			var added = new HashSet<string>();

			var sb = new StringBuilder();
			foreach (IChineseDictionary cd in App.ListDictionaries)
			{
				var dictName = cd.ID;
				if (!m_extras.ContainsKey(dictName))
					continue;
				var extra = m_extras[dictName];

				var element = extra.Element("o");
				if (element == null)
					continue;

				// The ids are whitespace-separated. int.Parse throws on any token that is not a
				// number.
				string [] matchWords = element.Value.Split();
				int n = matchWords.Length;
				var matches = new int[n];
				for (int i = 0; i < n; ++i)
					matches[i] = int.Parse(matchWords[i]);

				// Rows from the dictionary equal to App.B get the class "B"; all others get "C".
				string dictClass = cd == App.B ? "B" : "C";
				foreach (int idMatch in matches)
				{
					// The header is opened at the first id, even if that id's word later turns out
					// to be a duplicate.
					if (!needShow)
					{
						string title = GetItemHeader("contained_in", FindResource("s_Also contained in") as string, 1);
						sb.Append(title);
						sb.Append("<div id='contained_in_content' class='h1 content' style='margin-left:.5em;'>");
						sb.Append("<table>");
						needShow = true;
					}

					var indexEntry = new IndexEntry();
					cd.GetIndexEntry(idMatch, indexEntry);
					string word = isTrad ? indexEntry.Traditional : indexEntry.Simplified;
					if (added.Contains(word))
						continue;
					added.Add(word);

					string href = " href='app://show_word?t=" + HtmlText(indexEntry.Traditional) + "&s=" + HtmlText(indexEntry.Simplified) + "'";
					sb.Append
					(
						"<tr>" +
							"<td style='padding-right:0em; vertical-align:top; padding-top:.4em;'><a style='display:inline-block; width:100%; height:100%; text-align:center;'" + href + " title='" + cd.Name + "'><span class='list_dict'>" + cd.ShortName + "</span></a></td>" +
							"<td style='min-width:5em; max-width:10em; padding-right:2em; vertical-align:top;'><a style='display:inline-block; width:100%; height:100%;'" + href + "><span class='list_chinese " + dictClass + "'>" + HtmlText(word) + "</span></a></td>" +
							"<td style='min-width:5em; max-width:10em; padding-right:2em; vertical-align:top; padding-top:.4em;'><a style='display:inline-block; width:100%; height:100%;'" + href + "><span class='list_pinyin'>" + HtmlText(indexEntry.Pinyin) + "</span></a></td>" +
							"<td style='vertical-align:top; padding-top:.3em;'><a class='list_a'" + href + "><span class='list_meaning " + dictClass + "'>" + indexEntry.Meaning + "</span></a></td>" +
						"</tr>"
					);

					// The limit is checked after each new row, so at most 20 rows appear. Example:
					// if the first dictionary adds 15 new words, the second stops after its 5th
					// new word, and later dictionaries are skipped.
					if (added.Count >= 20)
					{
						hasExceed = true;
						break;
					}
				}
				if (hasExceed)
					break;
			}

			if (!needShow)
				return null;

			sb.Append("</table>");
			string w = isTrad ? m_traditional : m_simplified;
			sb.Append("<div style='margin-top:1em; font-size:.8em;'><a class='link' href='app://search?" + HtmlText(w) + "'>" + FindResource("s_All results") + "...</a></div>");
			sb.Append("</div>");

			return sb.ToString();
		}

		/// <summary>
		/// Steps down by the slider's tick frequency and clamps at its minimum. Example: size 100,
		/// tick 10 and minimum 50 give 90; size 55 gives 50.
		/// </summary>
		void ZoomLookupMinus_Click(object sender, RoutedEventArgs e)
		{
			double val = Settings.Default.SizeLookup - SliderLookup.TickFrequency;
			if (val < SliderLookup.Minimum)
				val = SliderLookup.Minimum;
			Settings.Default.SizeLookup = val;
		}

		/// <summary>
		/// Steps up by the tick frequency and clamps at the slider's maximum.
		/// </summary>
		void ZoomLookupPlus_Click(object sender, RoutedEventArgs e)
		{
			double val = Settings.Default.SizeLookup + SliderLookup.TickFrequency;
			if (val > SliderLookup.Maximum)
				val = SliderLookup.Maximum;
			Settings.Default.SizeLookup = val;
		}

		void SliderLookup_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Pas d'action si on initialise des valeurs
			if (App.Context == null || !App.Context.IsAppInited)
				return;

			// The size is read from Settings.Default.SizeLookup, not from the event arguments.
			SetFontSize(Settings.Default.SizeLookup + "%");
		}

		/// <summary>
		/// The size is a CSS-style percentage string such as "120%". Script failures, for example
		/// before the page has loaded, are swallowed.
		/// </summary>
		void SetFontSize(string size)
		{
			try
			{
				var o = new[] { size };
				WebBrowser.InvokeScript("setFontSize", o);
			}
			catch { }
		}

		/// <summary>
		/// Like the other zoom helpers, this calls a page script with no arguments and ignores any
		/// exception.
		/// </summary>
		void ZoomPlus()
		{
			try
			{
				WebBrowser.InvokeScript("zoomPlus");
			}
			catch (Exception)
			{
			}
		}

		void ZoomMinus()
		{
			try
			{
				WebBrowser.InvokeScript("zoomMinus");
			}
			catch
			{
			}
		}

		void ZoomStandard()
		{
			try
			{
				WebBrowser.InvokeScript("zoomStandard");
			}
			catch
			{
			}
		}
	}
}
