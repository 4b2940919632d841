/*
 * Reads and edits the XML of a text document. Its root element holds text nodes interleaved with
 * "track" elements that mark time positions, plus optional "media" and "documents" elements.
 * Static factories build an instance from a string, a sample XML string, a file or nothing, and
 * static helpers pull the plain text out of a file or sample without keeping a document. The
 * document list hands out each "document" element as an opaque token, which the set and remove
 * calls later compare by reference. The add, set and remove calls save to the given path right
 * after changing it. Media either names a file directly or points to a separate tracks file, whose
 * own media element is read and edited through XdTracks and EditTracksModel.
 */
using SolriLix.Media;
using SolriLix.Parse;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Xml;

namespace SolriLix.Xml
{

    public class XdText : XdTracks
    {
        /// <summary>
        /// Current application, used by SetMedia to reach the tab models when building an
        /// EditTracksModel.
        /// </summary>
        private App App = Application.Current as App;

        /// <summary>
        /// Builds a "text" root holding the given string as its only text node, with no media or
        /// tracks.
        /// </summary>
        public static XdText CreateTextByText(string text)
        {
            XdText xdText = new XdText();
            xdText.Xml.AppendChild(xdText.Xml.CreateElement("text"));
            xdText.Xml.DocumentElement.AppendChild(xdText.Xml.CreateTextNode(text));
            return xdText;
        }

        /// <summary>
        /// Replaces the inherited document with a fresh one before loading the sample string;
        /// LoadXml throws XmlException on malformed input.
        /// </summary>
        public static XdText CreateTextBySample(string xml)
        {
            var xdText = new XdText();
            xdText.Xml = new XmlDocument { XmlResolver = null };
            xdText.Xml.LoadXml(xml);
            return xdText;
        }

        /// <summary>
        /// Builds and returns sample XML rather than an instance. For text "abc", media "a.mp3",
        /// tTrack "0" and tEnd "9" the result is &lt;text&gt;&lt;media file="a.mp3" /&gt;&lt;track
        /// t="0" /&gt;abc&lt;track t="9" end="1" /&gt;&lt;/text&gt;. pathMedia is stored exactly as
        /// given, not made relative.
        /// </summary>
        public static string CreateSampleXml(string text, string pathMedia, string tTrack, string tEnd)
        {
            var xdText = new XdText();

            var elementText = xdText.Xml.CreateElement("text");
            xdText.Xml.AppendChild(elementText);

            // The media element and both tracks are written only when pathMedia and tTrack are
            // both non-null; otherwise the root holds just the text.
            if (pathMedia != null && tTrack != null)
            {
                var elementMedia = xdText.Xml.CreateElement("media");
                var attributeFile = xdText.Xml.CreateAttribute("file");
                attributeFile.Value = pathMedia;
                elementMedia.Attributes.Append(attributeFile);
                elementText.AppendChild(elementMedia);

                var elementTrack = xdText.Xml.CreateElement("track");
                var attributeT = xdText.Xml.CreateAttribute("t");
                attributeT.Value = tTrack;
                elementTrack.Attributes.Append(attributeT);
                elementText.AppendChild(elementTrack);
            }

            xdText.Xml.DocumentElement.AppendChild(xdText.Xml.CreateTextNode(text));

            // The closing track always carries end="1", and carries a t attribute only when tEnd
            // is given.
            if (pathMedia != null && tTrack != null)
            {
                var elementTrack = xdText.Xml.CreateElement("track");
                if (tEnd != null)
                {
                    var attributeT = xdText.Xml.CreateAttribute("t");
                    attributeT.Value = tEnd;
                    elementTrack.Attributes.Append(attributeT);
                }
                var attributeEnd = xdText.Xml.CreateAttribute("end");
                attributeEnd.Value = "1";
                elementTrack.Attributes.Append(attributeEnd);
                elementText.AppendChild(elementTrack);
            }

            return xdText.Xml.OuterXml;
        }


        /// <summary>
        /// Load errors and XML parse errors from the file propagate to the caller.
        /// </summary>
        public static XdText CreateTextByPath(string path)
        {
            XdText xdText = new XdText();
            xdText.Xml.Load(path);
            return xdText;
        }

        public static XdText CreateTextEmpty()
        {
            XdText xdText = new XdText();
            xdText.Xml.AppendChild(xdText.Xml.CreateElement("text"));
            return xdText;
        }

        /// <summary>
        /// Only direct text children of the root are joined, so the contents of track, media and
        /// documents elements never reach the result; each piece is normalized by GetStandardText.
        /// </summary>
        public string GetRawText()
        {
            StringBuilder rawText = new StringBuilder();
            foreach (XmlNode child in Xml.DocumentElement.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Text)
                {
                    rawText.Append(GetStandardText(child.InnerText));
                }
            }

            return rawText.ToString();
        }

        public static string GetStandardText(string text)
        {
            // "\r\n" must be replaced before a lone "\r", or each Windows line break would become
            // two "\n". Example: "a\r\nb\rc" becomes "a\nb\nc".
            text = text.Replace("\r\n", "\n");
            text = text.Replace("\r", "\n");
            return text;
        }

        public static string GetRawTextByPath(string path)
        {
            // Reading the file sits outside the try block, so a missing or unreadable file throws,
            // while an empty file gives "".
            string text = System.IO.File.ReadAllText(path);
            if (text == null || text.Length == 0) return "";
            try
            {
                XmlDocument xml = new XmlDocument { XmlResolver = null };
                xml.LoadXml(text);
                StringBuilder rawText = new StringBuilder();
                foreach (XmlNode child in xml.DocumentElement.ChildNodes)
                {
                    if (child.NodeType == XmlNodeType.Text)
                    {
                        rawText.Append(GetStandardText(child.InnerText));
                    }
                }

                return rawText.ToString();
            }
            catch
            {
                // Any XML parse failure returns this message text in place of the document text
                // instead of throwing.
                return "Error: incorrect file format";
            }
        }

        /// <summary>
        /// Same extraction as GetRawText, applied to an XML string; unlike GetRawTextByPath,
        /// malformed input throws here.
        /// </summary>
        public static string GetRawTextBySample(string xml)
        {
            XmlDocument xmlDocument = new XmlDocument { XmlResolver = null };
            xmlDocument.LoadXml(xml);
            StringBuilder rawText = new StringBuilder();
            foreach (XmlNode child in xmlDocument.DocumentElement.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Text)
                {
                    rawText.Append(GetStandardText(child.InnerText));
                }
            }

            return rawText.ToString();
        }

        /// <summary>
        /// Walks the root's direct children in document order, so the returned list keeps text runs
        /// and track marks interleaved as they appear. A track becomes Item(n, t, end, silence); a
        /// text node becomes a text Item; other elements are skipped.
        /// </summary>
        public List<Item> GetTextItems()
        {
            List<Item> items = new List<Item>();

            foreach (XmlNode node in Xml.DocumentElement)
            {
                switch (node.NodeType)
                {
                    case XmlNodeType.Element:
                        if (node.Name == "track")
                        {
                            // A missing t gives -1 and a missing n gives 0, and a flag is true
                            // only when its value is exactly "1"; int.Parse throws on a
                            // non-integer t or n.
                            int t = -1;
                            if (node.Attributes["t"] != null)
                            {
                                t = int.Parse(node.Attributes["t"].Value);
                            }
                            int n = 0;
                            if (node.Attributes["n"] != null)
                            {
                                n = int.Parse(node.Attributes["n"].Value);
                            }
                            bool isEnd = false;
                            if (node.Attributes["end"] != null)
                            {
                                isEnd = node.Attributes["end"].Value == "1";
                            }
                            bool isSilence = false;
                            if (node.Attributes["silence"] != null)
                            {
                                isSilence = node.Attributes["silence"].Value == "1";
                            }
                            var item = new Item(n, t, isEnd, isSilence);
                            items.Add(item);
                        }
                        break;
                    case XmlNodeType.Text:
                        Item itemText = new Item(GetStandardText(node.InnerText));
                        items.Add(itemText);
                        break;
                    default:
                        break;
                }
            }

            return items;
        }

        /// <summary>
        /// GetElementsByTagName searches every descendant of the root and the first match is used.
        /// If none exists, an empty "documents" element is inserted as the root's first child; this
        /// changes only the in-memory document and is not saved.
        /// </summary>
        public XmlElement GetListDocuments()
        {
            XmlElement documents;
            var nodes = Xml.DocumentElement.GetElementsByTagName("documents");
            if (nodes.Count > 0)
            {
                documents = nodes[0] as XmlElement;
            }
            else
            {
                documents = Xml.CreateElement("documents");
                Xml.DocumentElement.InsertBefore(documents, Xml.DocumentElement.FirstChild);
            }
            return documents;
        }

        /// <summary>
        /// Iterates the "document" children with a caller-held token: pass null to get the first,
        /// then pass back the returned token to get the next. Other nodes are skipped. At the end
        /// the token and both outputs are set to null and the method returns false. A missing file
        /// or url attribute gives null for that output.
        /// </summary>
        public bool GetNextDocument(ref object token, out string pathDocument, out string url)
        {
            XmlElement documents;
            var nodes = Xml.DocumentElement.GetElementsByTagName("documents");
            if (nodes.Count > 0)
            {
                documents = nodes[0] as XmlElement;
            }
            else
            {
                documents = Xml.CreateElement("documents");
                Xml.DocumentElement.InsertBefore(documents, Xml.DocumentElement.FirstChild);
            }

            var documentNode = token as XmlNode;
            if (documentNode == null)
            {
                documentNode = documents.FirstChild;
            }
            else
            {
                documentNode = documentNode.NextSibling;
            }
            while (documentNode != null)
            {
                if (documentNode.NodeType == XmlNodeType.Element && documentNode.Name == "document")
                {
                    token = documentNode;
                    pathDocument = null;
                    if (documentNode.Attributes["file"] != null)
                    {
                        pathDocument = documentNode.Attributes["file"].Value;
                    }
                    url = null;
                    if (documentNode.Attributes["url"] != null)
                    {
                        url = documentNode.Attributes["url"].Value;
                    }

                    return true;
                }
                documentNode = documentNode.NextSibling;
            }
            token = null;
            pathDocument = url = null;
            return false;
        }

        public void AddDocument(string pathText, string pathDocument)
        {
            // The stored path is made relative to the text file, and the whole document is saved
            // to pathText right after the element is appended.
            pathDocument = GetRelativePath(pathText, pathDocument);
            var element = Xml.CreateElement("document");
            var attributeFile = Xml.CreateAttribute("file");
            attributeFile.Value = pathDocument;
            element.Attributes.Append(attributeFile);
            var documents = GetListDocuments();
            documents.AppendChild(element);
            Xml.Save(pathText);
        }

        /// <summary>
        /// The token is matched by reference against the children of the documents element. Only a
        /// match changes the file attribute, creating it when absent, and saves. With no match
        /// nothing is saved, though GetListDocuments may already have added an empty documents
        /// element in memory.
        /// </summary>
        public void SetDocumentPath(string pathText, object token, string pathDocument)
        {
            var document = token as XmlElement;
            pathDocument = GetRelativePath(pathText, pathDocument);
            var documents = GetListDocuments();
            foreach (XmlElement element in documents.ChildNodes)
            {
                if (element == document)
                {
                    var attributeFile = element.Attributes["file"];
                    if (attributeFile != null)
                    {
                        attributeFile = element.Attributes["file"];
                        attributeFile.Value = pathDocument;
                    }
                    else
                    {
                        attributeFile = Xml.CreateAttribute("file");
                        attributeFile.Value = pathDocument;
                        document.Attributes.Append(attributeFile);
                    }
                    Xml.Save(pathText);
                    break;
                }
            }
        }

        /// <summary>
        /// Same matching and saving as SetDocumentPath, but the url is stored as given with no path
        /// conversion.
        /// </summary>
        public void SetDocumentUrl(string pathText, object token, string url)
        {
            var document = token as XmlElement;
            var documents = GetListDocuments();
            foreach (XmlElement element in documents.ChildNodes)
            {
                if (element == document)
                {
                    var attributeUrl = element.Attributes["url"];
                    if (attributeUrl != null)
                    {
                        attributeUrl = element.Attributes["url"];
                        attributeUrl.Value = url;
                    }
                    else
                    {
                        attributeUrl = Xml.CreateAttribute("url");
                        attributeUrl.Value = url;
                        document.Attributes.Append(attributeUrl);
                    }
                    Xml.Save(pathText);
                    break;
                }
            }
        }

        public void RemoveDocument(string pathText, object token)
        {
            var document = token as XmlElement;
            var documents = GetListDocuments();
            foreach (var item in documents.ChildNodes)
            {
                // The loop stops right after removing the child, so it does not keep enumerating a
                // collection that has just changed; no match means no save.
                if (item as XmlElement == document)
                {
                    documents.RemoveChild(document);
                    Xml.Save(pathText);
                    break;
                }
            }
        }

        /// <summary>
        /// Counts only track elements that are direct children of the root.
        /// </summary>
        public int GetCountTracks()
        {
            int count = 0;
            XmlNode node = Xml.DocumentElement.FirstChild;
            while (node != null)
            {
                if (node.NodeType == XmlNodeType.Element && node.Name == "track")
                {
                    ++count;
                }
                node = node.NextSibling;
            }
            return count;
        }

        /// <summary>
        /// Uses the first media element anywhere in the document and returns its tracks path
        /// resolved against the text file. It returns null when there is no media element or it has
        /// no tracks attribute.
        /// </summary>
        public string GetPathTracks(string pathText)
        {
            var nodes = Xml.GetElementsByTagName("media");
            if (nodes.Count == 0)
            {
                return null;
            }
            XmlElement first = nodes[0] as XmlElement;
            if (first.Attributes["tracks"] == null)
            {
                return null;
            }
            string pathTracks = first.Attributes["tracks"].Value;
            return GetAbsolutePath(pathText, pathTracks);
        }

        public void SetPathTracks(string pathText, string pathTracks)
        {
            // The path is made relative before the old media elements go. The node list is live
            // and shrinks with each removal, so the count is read first and index 0 is removed
            // that many times. The new media element holds only a tracks attribute, and nothing is
            // saved here.
            pathTracks = GetRelativePath(pathText, pathTracks);
            // delete any existing media
            var nodesMedia = Xml.DocumentElement.GetElementsByTagName("media");
            var count = nodesMedia.Count;
            for (int i = 0; i < count; i++)
            {
                Xml.DocumentElement.RemoveChild(nodesMedia[0]);
            }
            // set new media
            var elementMedia = Xml.CreateElement("media");
            var attributeTracks = Xml.CreateAttribute("tracks");
            attributeTracks.Value = pathTracks;
            elementMedia.Attributes.Append(attributeTracks);
            Xml.DocumentElement.InsertBefore(elementMedia, Xml.DocumentElement.FirstChild);
        }

        /// <summary>
        /// Returns the absolute media file path. When the media element names a tracks file, that
        /// path is resolved against the text file and the tracks file is loaded, and its own media
        /// entry is resolved against the tracks file. The url also comes from the tracks file. A
        /// missing tracks file returns null with pathTracks already set; no media element leaves
        /// all three results null.
        /// </summary>
        public string GetMedia(string pathText, out string url, out string pathTracks)
        {
            url = null;
            pathTracks = null;
            XmlElement media = GetMediaElement();
            if (media == null)
            {
                return null;
            }

            if (media.Attributes["tracks"] != null)
            {
                pathTracks = GetAbsolutePath(pathText, media.Attributes["tracks"].Value);
                if (!System.IO.File.Exists(pathTracks))
                {
                    return null;
                }
                var tracks = XdTracks.CreateTracksByPath(pathTracks);
                return tracks.GetMedia(pathTracks, out url);
            }
            else
            {
                return GetMediaFile(pathText, media, ref url);
            }
        }

        /// <summary>
        /// When the media element points to a tracks file, the new media is written into that
        /// tracks file and the text document is left unchanged; if the tracks file does not exist,
        /// nothing happens. Otherwise the media element is replaced by one naming the file
        /// directly. In both cases the change is saved only when save is true.
        /// </summary>
        public void SetMedia(string pathText, string pathMedia, string url, bool save)
        {
            XmlElement media = null;
            var nodes = Xml.GetElementsByTagName("media");
            if (nodes.Count != 0)
            {
                media = nodes[0] as XmlElement;
            }
            if ((media != null) && (media.Attributes["tracks"] != null))
            {
                string pathTracks = GetAbsolutePath(pathText, media.Attributes["tracks"].Value);
                if (!System.IO.File.Exists(pathTracks))
                {
                    return;
                }
                // The tracks file is edited through an EditTracksModel keyed by its path in the
                // tab models, and that model's Save writes it.
                EditTracksModel editTracksModel = new EditTracksModel(
                    App.TabModels.GetKey(ViewTypes.EditTracks, pathTracks), 0,
                    "/Shared/Images/icons/media_pale_16.png",
                    pathTracks);
                editTracksModel.DocTracks.SetMedia(pathTracks, pathMedia, url);
                if (save)
                {
                    editTracksModel.Save();
                }
            }
            else
            {
                // Old media elements are removed through a fresh live list, counted first as in
                // SetPathTracks. The new element is then inserted as the root's first child, where
                // GetMedia will find it.
                if (media != null)
                {
                    nodes = Xml.DocumentElement.GetElementsByTagName("media");
                    var count = nodes.Count;
                    for (int i = 0; i < count; i++)
                    {
                        Xml.DocumentElement.RemoveChild(nodes[0]);
                    }
                }

                media = Xml.CreateElement("media");
                var attributeFile = Xml.CreateAttribute("file");
                attributeFile.Value = GetRelativePath(pathText, pathMedia);
                media.Attributes.Append(attributeFile);

                // An empty or null url adds no url attribute.
                if (url != null && url.Length > 0)
                {
                    var attributeUrl = Xml.CreateAttribute("url");
                    attributeUrl.Value = url;
                    media.Attributes.Append(attributeUrl);
                }

                Xml.DocumentElement.InsertBefore(media, Xml.DocumentElement.FirstChild);
                if (save)
                {
                    Xml.Save(pathText);
                }
            }
        }
    }
}
