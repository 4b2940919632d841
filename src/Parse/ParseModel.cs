/*
 * Holds one parse tab's document: the XdText built from text, a file or a RichTextBox, plus its
 * raw text, path, name, shortened title and the results of matching the text against the loaded
 * dictionaries. SetParsedText or SetParsedFile must run first, since SetText copies nodes from
 * DocText and ScanText reads RawText. ScanText walks every start position, asks each dictionary in
 * App.ListDictionaries about every candidate length, and passes each candidate to CheckWord, which
 * calls AddEntries and AddInfo. Those three share the scan cursor kept in m_pos, m_len and
 * m_rankActiveDictionary, so they record correct spans only while ScanText's loop sets those
 * fields.
 */
using SolriLix.Lists;
using SolriLix.Search;
using SolriLix.Xml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;
using SolriLix.Contracts;

namespace SolriLix.Parse {
    public class ParseModel : TabModel, INotifyPropertyChanged {
        protected string m_rawText ;
        private string m_fullPath ;
        private string m_textName ;

        public XdText DocText ;
        /// <summary>
        /// ListWords, ListCharsPlus and ListCharsMin hold entries that are also in ListAll; an
        /// entry's index in ListAll is the number written into PosInfo.
        /// </summary>
        public List<ListEntry> ListWords ;
        public List<ListEntry> ListCharsPlus ;
        public List<ListEntry> ListCharsMin ;
        public List<ListEntry> ListAll;
        /// <summary>
        /// Maps a text position to space-separated "index,start,length" triples, one per match
        /// covering it. A two-character word at position 5, stored as ListAll entry 3, puts "3,5,2"
        /// under keys 5 and 6.
        /// </summary>
        public Dictionary<int, string> PosInfo ;
        /// <summary>
        /// Maps "dictionaryRank:entryId" to that entry's ListAll index, so an entry reached again
        /// through another word or position is not added twice.
        /// </summary>
        private Dictionary<string,int> m_cd2e ;
        /// <summary>
        /// Maps "dictionaryRank:word", the word as written in the text, to the ListAll indexes it
        /// matched in that dictionary, separated by spaces, for example "3 7".
        /// </summary>
        private Dictionary<string, string> m_w2e ;
        /// <summary>
        /// Holds each "dictionaryRank:word" already looked up, whether found or not, so each
        /// distinct string is queried once per dictionary.
        /// </summary>
        private HashSet<string> m_hWordsPerDictionary ;
        /// <summary>
        /// Single characters taken from matched words of two or more code units; read after the
        /// scan to build ListCharsMin.
        /// </summary>
        private HashSet<string> m_hWordChars ;
        /// <summary>
        /// Numbers each distinct simplified form from 1, in the order it is first met.
        /// </summary>
        private Dictionary<string, int> m_hRankSimplified ;
        /// <summary>
        /// 1-based index of the dictionary being tried within App.ListDictionaries; reset to 0
        /// before each start position.
        /// </summary>
        private int m_rankActiveDictionary = 0;
        /// <summary>
        /// Start and length of the candidate being checked; AddInfo reads both to know which
        /// positions a match covers.
        /// </summary>
        private int m_pos;
        private int m_len;
        public string RawText {
            get { return m_rawText; }
            set {
                m_rawText = value;
                OnPropertyChanged("RawText");
            }
        }

        public string FullPath {
            get { return m_fullPath; }
            set {
                m_fullPath = value;
                OnPropertyChanged("FullPath");
            }
        }

        public string TextName {
            get { return m_textName; }
            set {
                m_textName = value;
                OnPropertyChanged("TextName");
            }
        }

        App App = Application.Current as App;

        /// <summary>
        /// Stays at -1 when a scan adds no entry.
        /// </summary>
        public int FirstValidPosition = -1;

        public ParseModel (string Key, int DocIndex) : base(Key, DocIndex, null, null) {
            this.DocIndex = DocIndex;
            FullPath = FullPath;
        }

        public void SetParsedText (string text) {
            DocText = XdText.CreateTextByText(text);
            RawText = DocText.GetRawText();
            SetTextName();
        }

        public void SetParsedFile (string FullPath) {
            this.FullPath = FullPath;
            DocText = XdText.CreateTextByPath(FullPath);
            RawText = DocText.GetRawText();
            SetTextName();
        }

        public static string GetKey (string path) {
            return (Application.Current as App).TabModels.GetKey(ViewTypes.Parse, path);
        }

        public static string GetKey (int docIndex) {
            return (Application.Current as App).TabModels.GetKey(ViewTypes.Parse, docIndex);
        }

        /// <summary>
        /// Without a path, the name is the s_Text resource string, a space and DocIndex. Either
        /// way, the title is then refreshed.
        /// </summary>
        public void SetTextName ( ) {
            if(FullPath != null) {
                TextName = Path.GetFileNameWithoutExtension(FullPath);
            }
            else {
                TextName = (App.FindResource("s_Text") as string) + " " + DocIndex.ToString();
            }
            SetTitle();
        }

        /// <summary>
        /// A 14-character name becomes its first 10 characters plus "...", 13 characters in all;
        /// names of 10 characters or fewer are kept whole.
        /// </summary>
        public void SetTitle ( ) {
            int maxLength = 10 ;
            string sTitle = TextName;
            if(sTitle.Length > maxLength) {
                sTitle = sTitle.Substring(0, maxLength) + "...";
            }
            Title = sTitle;
        }

        /// <summary>
        /// The third argument is not read; it only selects the overload that builds and returns the
        /// new XdText, which then replaces DocText.
        /// </summary>
        public void SetText (RichTextBox rtb, bool hasTrackFile) {
            DocText = SetText(rtb, hasTrackFile, 1515);
            RawText = DocText.GetRawText();
        }

        /// <summary>
        /// DocText must already be set, since the children of its root other than text and track
        /// nodes are carried into the new document before the editor's content is written after
        /// them.
        /// </summary>
        public XdText SetText (RichTextBox rtb, bool hasTrackFile, int dummy) {
            int iTrackLastReference = App.TabModels.GetNextDocIndex();
            XdText textOutput = XdText.CreateTextEmpty();

            // Passer tous les noeuds existants sauf le noeud texte et les noeuds track.
            foreach(XmlNode node in DocText.Xml.DocumentElement.ChildNodes) {
                if(node.NodeType != XmlNodeType.Text && !(node.NodeType == XmlNodeType.Element && node.Name == "track")) {
                    XmlNode nodeOutput = textOutput.Xml.ImportNode(node, true);
                    textOutput.Xml.DocumentElement.AppendChild(nodeOutput);
                }
            }

            foreach (Block block in rtb.Document.Blocks) {
                // A list, table or section holds no inlines of its own: its plain text is written
                // as one run.
                IEnumerable<Inline> inlines = block is Paragraph paragraph ? paragraph.Inlines
                    : new Inline[] { new Run(XdText.GetStandardText(new TextRange(block.ContentStart, block.ContentEnd).Text.TrimEnd('\r', '\n'))) };
                // Inlines other than Run and InlineUIContainer, such as spans or line breaks, add
                // nothing to the output.
                foreach (Inline inline in inlines) {
                    if(inline is Run) {
                        XmlText textNode = textOutput.Xml.CreateTextNode((inline as Run).Text);
                        textOutput.Xml.DocumentElement.AppendChild(textNode);
                    }
                    else if(inline is InlineUIContainer) {
                        TrackMarker trackMarker = ((inline as InlineUIContainer).Child as TrackMarker);
                        // A container holding any other control is skipped and writes nothing.
                        if(trackMarker == null) continue;
                        XmlDocumentFragment fragment = textOutput.Xml.CreateDocumentFragment();
                        string sInnerXml = fragment.InnerXml;
                        // A newly created fragment has no content, so it is filled with an empty
                        // track element.
                        if(sInnerXml.Length == 0) {
                            sInnerXml = "<track/>";
                        }
                        fragment.InnerXml = sInnerXml;
                        // The fragment's element is appended itself, so the attribute appends
                        // below reach the <track/> in the document.
                        XmlElement trackNode = textOutput.Xml.DocumentElement.AppendChild(fragment.FirstChild) as XmlElement;
                        // With a track file, the marker is stored by its rank in n. Otherwise its
                        // time position goes in t, and the end and silence flags are written as
                        // "1" only when set.
                        if(hasTrackFile) {
                            XmlAttribute attribute = textOutput.Xml.CreateAttribute("n");
                            attribute.Value = trackMarker.Rank.ToString();
                            trackNode.Attributes.Append(attribute);
                        }
                        else {
                            XmlAttribute attribute = textOutput.Xml.CreateAttribute("t");
                            attribute.Value = trackMarker.Position.ToString();
                            trackNode.Attributes.Append(attribute);
                            if(trackMarker.IsEnd) {
                                attribute = textOutput.Xml.CreateAttribute("end");
                                attribute.Value = "1";
                                trackNode.Attributes.Append(attribute);
                            }
                            if(trackMarker.IsSilence) {
                                attribute = textOutput.Xml.CreateAttribute("silence");
                                attribute.Value = "1";
                                trackNode.Attributes.Append(attribute);
                            }
                        }
                    }
                }
                // Each block ends with a newline text node, so blocks stay separated in the
                // rebuilt text.
                XmlText breakNode = textOutput.Xml.CreateTextNode("\n");
                textOutput.Xml.DocumentElement.AppendChild(breakNode);
            }
            return textOutput;
        }

        public static string GetRawTextByFile (string path) {
            return XdText.GetRawTextByPath(path);
        }

        /// <summary>
        /// Unlike SetText, this adds no newline between blocks, and reads only the Run inlines of
        /// paragraphs.
        /// </summary>
        public static string GetRawText (RichTextBox rtb) {
            StringBuilder sb = new StringBuilder();
            foreach(Block block in rtb.Document.Blocks) {
                // A list, table or section is taken as its plain text.
                if(!(block is Paragraph paragraph)) {
                    sb.Append(XdText.GetStandardText(new TextRange(block.ContentStart, block.ContentEnd).Text));
                    continue;
                }
                foreach(Inline inline in paragraph.Inlines) {
                    if(inline is Run) {
                        sb.Append(XdText.GetStandardText((inline as Run).Text));
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes to FullPath, so the model needs a path from SetParsedFile or SaveAs first.
        /// </summary>
        public void Save ( ) {
            DocText.Xml.Save(FullPath);
        }

        /// <summary>
        /// After saving, the path, name, title and tab key all move to the new file.
        /// </summary>
        public void SaveAs (string path) {
            DocText.Xml.Save(path);
            FullPath = path;
            SetTextName();
            Key = GetKey(path);
        }

        public void RemoveDocument (object document) {
            // LinksChanged is raised only after DocText.RemoveDocument returns.
            DocText.RemoveDocument(FullPath, document);
            RaiseLinksChangedEvent();
        }

        #region Events

        // LinksChanged Event
        public event EventHandler<EventArgs> LinksChanged ;

        public void RaiseLinksChangedEvent ( ) {
            EventArgs e = new EventArgs();
            // Copying the delegate first means a handler removed between the null test and the
            // call cannot leave it null.
            EventHandler<EventArgs> handler = LinksChanged;
            if(handler != null) {
                handler(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Parse text
        ///  Create an string of entries for each dictionary :
        ///   ListAll, ListChars, ListWords
        /// </summary>

        public void ScanText () {

            // Uniquement pour calmer le compilateur
            string w = null;
            char cTraditional;
            IChineseDictionary cdx = null;

            ListWords = new List<ListEntry>();
            ListCharsPlus = new List<ListEntry>();
            ListCharsMin = new List<ListEntry>();
            ListAll = new List<ListEntry>();
            PosInfo = new Dictionary<int, string>();
            FirstValidPosition = -1;

            m_cd2e = new Dictionary<string, int>();
            m_w2e = new Dictionary<string, string>();
            m_hWordsPerDictionary = new HashSet<string>();
            m_hWordChars = new HashSet<string>();
            m_hRankSimplified = new Dictionary<string, int>();

            // Each dictionary's maximum length is chosen from the search reference character at a
            // position, while candidate words are cut from m_rawText at the same position and
            // length.
            string reference = VarTools.GetSearchReference(RawText);
            int iLength = reference.Length;
            try { 
                for(m_pos = 0; m_pos < iLength; m_pos++) {
                    m_rankActiveDictionary = 0;
                    _ = RawText[m_pos];
                    cTraditional = reference[m_pos];
                    // Every dictionary tries every length from its maximum for that character down
                    // to 1. With a maximum of 3 at position 0 of a 5-character text, lengths 3, 2
                    // and 1 are all checked.
                    foreach(IChineseDictionary dict in App.ListDictionaries) {
                        cdx = dict;
                        m_rankActiveDictionary += 1;
                        m_len = dict.GetMaxLength(cTraditional);
                        while(m_len >= 1) {
                            // Candidates that would run past the end of the text are skipped, and
                            // the loop goes on with shorter lengths.
                            if(m_pos + m_len <= iLength) {
                                int cLast = m_rawText[m_pos + m_len - 1];
                                // A candidate ending on a high surrogate is shortened by one so no
                                // pair is split. A length of 3 whose third code unit is a high
                                // surrogate is checked as 2, and the next try is 1.
                                if(0xd800 <= cLast && cLast <= 0xdbff) {
                                    m_len--;
                                    if(m_len == 0) break;
                                }
                                w = m_rawText.Substring(m_pos, m_len);
                                CheckWord(dict, w);
                            }
                            m_len--;
                        }
                    }
                    // When the position starts a surrogate pair, the low half is skipped so the
                    // next start is the following character.
                    if(0xd800 <= cTraditional && cTraditional <= 0xdbff) {
                        m_pos++;
                    }
                }

                // Remplir la liste ListCharsMin avec les caractères non exclusifs d'un mot
                foreach(ListEntry entry in ListAll) {
                    // ListCharsMin holds single-character entries that never appear inside a
                    // matched multi-character word, in either form as written in the text.
                    if(entry.Traditional.Length <= 1 && !m_hWordChars.Contains(entry.Traditional) && !m_hWordChars.Contains(entry.Simplified)) {
                        ListCharsMin.Add(entry);
                    }
                }
            }
            catch {
                // Any exception ends the scan. Lists already filled keep their entries, and
                // ListCharsMin stays empty if the failure came before its loop.
                MessageBox.Show("Word: " + w + "\nDict.:" + cdx.Name, "Parse error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The dictionary is queried with the search reference form, while keys and the character
        /// set use the word as written.
        /// </summary>
        private void CheckWord (IChineseDictionary cdx, string wRaw) {
            string w = VarTools.GetSearchReference(wRaw);
            #region Check Dictionary/wRaw if already inserted
            string wordKey = m_rankActiveDictionary.ToString() + ":" + wRaw;
            // A word already seen in this dictionary is not looked up again; only the current span
            // is recorded against the indexes stored for it. A word that found nothing has no
            // m_w2e key and adds nothing.
            if(m_hWordsPerDictionary.Contains(wordKey)) {
                // Le caractère appartient à un mot déjà reconnu : on génère PosInfo.
                if(m_w2e.ContainsKey(wordKey)) {
                    AddInfo(wordKey);
                }
                return;
            }
            m_hWordsPerDictionary.Add(wordKey);
            #endregion
            // A null result leaves the key in m_hWordsPerDictionary, so that word is not retried
            // in this dictionary.
            int[] wIds = cdx.GetIdEntriesAll(w, true);
            if(wIds == null) return;
            AddEntries(cdx, wRaw, wIds);
            #region Store subchars of the word in HashSet m_hWordChars
            // Only matched words of two or more code units add characters, and code units from
            // 0xD800 up are left out.
            if(wRaw.Length >= 2) {
                for(int i = 0; i < wRaw.Length; i++) {
                    char c = wRaw[i];
                    if(c < 0xd800) {
                        // Only Basic Multilingual Plane Characters
                        m_hWordChars.Add(c.ToString());
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Each id either reuses the ListAll index kept in m_cd2e or creates a new entry whose
        /// index is ListAll's count before it is added. Both paths append that index to m_w2e under
        /// "rank:word" and record the current span in PosInfo.
        /// </summary>
        private void AddEntries (IChineseDictionary cdx, string wRaw, int[] ids) {
            string wordKey = m_rankActiveDictionary.ToString() + ":" + wRaw;
            foreach(int id in ids) {
                string sCDId = m_rankActiveDictionary.ToString() + ":" + id.ToString();
                if(m_cd2e.ContainsKey(sCDId)) { // Déjà répertoriée
                    // Le caractère appartient à un mot déjà reconnu
                    int iAll = m_cd2e[sCDId];
                    AddInfo(iAll);
                    if(m_w2e.ContainsKey(wordKey)) {
                        m_w2e[wordKey] += " " + iAll.ToString();
                    }
                    else {
                        m_w2e[wordKey] = iAll.ToString();
                    }
                }
                else {
                    // Nouveau caractère (volume, mot)
                    var entry = new ParseEntry{ RankActiveDictionary = m_rankActiveDictionary};
                    entry.GetEntry(cdx, id);
                    if(!m_hRankSimplified.ContainsKey(entry.Simplified)) {
                        // The first distinct simplified form gets 1, the second 2, and so on.
                        m_hRankSimplified[entry.Simplified] = m_hRankSimplified.Count + 1;
                    }
                    entry.RankSimplified = m_hRankSimplified[entry.Simplified];

                    // Position de l'entrée dans la liste ListAll
                    int iAll = ListAll.Count;

                    // Enregistrer le numéro résultat dans le dictionnaire m_cd2e à l'entrée Dictionnaire/Id
                    m_cd2e[sCDId] = iAll;

                    // Stocker le mot wordKey (rang:mot) dans le dictionnaire m_w2e avec IndexAll comme data.
                    if(m_w2e.ContainsKey(wordKey)) {
                        m_w2e[wordKey] += " " + iAll.ToString();
                    }
                    else {
                        m_w2e[wordKey] = iAll.ToString();
                    }
                    // Le caractère appartient à un mot déjà reconnu
                    AddInfo(iAll);

                    // Ajouter le numéro à ListAll
                    ListAll.Add(entry);

                    //Ajouter le NuméroGénéral à ListChars si c'est un caractère
                    if(entry.Traditional.Length == 1) {
                        ListCharsPlus.Add(entry);
                    }
                    else {
                        // Any entry whose Traditional form is not exactly one code unit goes here,
                        // including a single character stored as a surrogate pair.
                        ListWords.Add(entry);
                    }
                    // Enregistrer la première position valide du texte
                    if(FirstValidPosition < 0) {
                        // Stays at the position of the first entry found in this scan.
                        FirstValidPosition = m_pos;
                    }
                }
            }
        }

        /// <summary>
        /// Records the current span once for every ListAll index stored under the word key. Split
        /// with no arguments breaks on whitespace, and empty pieces are skipped.
        /// </summary>
        private void AddInfo (string wordKey) {
            //Ajouter les entrées pour PosInfo
            foreach(string iAll in m_w2e[wordKey].Split()) {
                if(iAll.Length == 0) continue;
                string data = iAll + "," + m_pos.ToString() + "," + m_len.ToString();
                for(int i = m_pos; i < m_pos + m_len; i++) {
                    if(PosInfo.ContainsKey(i)) {
                        PosInfo[i] += " " + data;
                    }
                    else {
                        PosInfo[i] = data;
                    }
                }
            }
        }

        /// <summary>
        /// With m_pos 4, m_len 2 and index 7, keys 4 and 5 each get "7,4,2", appended after a space
        /// when the key already holds data.
        /// </summary>
        private void AddInfo (int iAll) {
            for(int i = m_pos; i < m_pos + m_len; i++) {
                string data = iAll.ToString() + "," + m_pos.ToString() + "," + m_len.ToString();
                if(PosInfo.ContainsKey(i)) {
                    PosInfo[i] += " " + data;
                }
                else {
                    PosInfo[i] = data;
                }
            }
        }
    }
}
