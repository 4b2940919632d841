/*
 * Wraps an XML document of time tracks. Its root holds an optional "media" element and a sequence
 * of "track" elements, each with a time t and optional end and silence flags written as "1".
 * XdText derives from it and shares the Xml field, the media lookup and the path helpers. Those
 * helpers store paths relative to the owning file through Links and resolve them back on read.
 * Methods here change only the in-memory document and never save. Item is the record both classes
 * return, for text runs as well as for track marks.
 */
using SolriLix.Media;
using SolriLix.Parse;
using System.Collections.Generic;
using System.Xml;

namespace SolriLix.Xml
{
    public class XdTracks
    {
        /// <summary>
        /// XmlResolver is null, so loading does not resolve external entities or DTDs.
        /// </summary>
        public XmlDocument Xml = new XmlDocument { XmlResolver = null };

        public static XdTracks CreateTracksByPath(string path)
        {
            XdTracks xdTracks = new XdTracks();
            xdTracks.Xml.Load(path);
            return xdTracks;
        }

        public static XdTracks CreateTracksEmpty()
        {
            XdTracks xdTracks = new XdTracks();
            xdTracks.Xml.AppendChild(xdTracks.Xml.CreateElement("tracks"));
            return xdTracks;
        }

        /// <summary>
        /// No media element gives null for both the path and the url.
        /// </summary>
        public string GetMedia(string pathTracks, out string url)
        {
            url = null;
            XmlElement media = GetMediaElement();
            if (media == null)
            {
                return null;
            }
            else
            {
                return GetMediaFile(pathTracks, media, ref url);
            }
        }

        /// <summary>
        /// The url is written only when the attribute exists, so otherwise the caller's value
        /// stays; both callers set it to null first. A rooted file path is returned as stored, and
        /// a relative one is resolved against the path of the file that holds this document. With
        /// no file attribute the result is null.
        /// </summary>
        protected string GetMediaFile(string pathTracks, XmlElement media, ref string url)
        {
            if (media.Attributes["url"] != null)
            {
                url = media.Attributes["url"].Value;
            }
            if (media.Attributes["file"] != null)
            {
                string pathMedia = media.Attributes["file"].Value;
                if (System.IO.Path.IsPathRooted(pathMedia))
                {
                    return pathMedia;
                }
                else
                {
                    return GetAbsolutePath(pathTracks, media.Attributes["file"].Value);
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Searches the whole document and uses the first media element found, or null if there is
        /// none.
        /// </summary>
        protected XmlElement GetMediaElement()
        {
            var media = Xml.GetElementsByTagName("media");
            if (media.Count > 0)
            {
                return media[0] as XmlElement;
            }
            return null;
        }

        /// <summary>
        /// All existing media elements are removed through the live node list, counted first. If
        /// the converted path is null, no new element is added, which leaves the document without
        /// media. Otherwise the new media goes in as the root's first child.
        /// </summary>
        public void SetMedia(string pathTracks, string pathMedia, string url)
        {
            pathMedia = Links.GetRelativePath(pathTracks, pathMedia);
            // delete any existing media
            var nodesMedia = Xml.DocumentElement.GetElementsByTagName("media");
            var count = nodesMedia.Count;
            for (int i = 0; i < count; i++)
            {
                Xml.DocumentElement.RemoveChild(nodesMedia[0]);
            }
            if (pathMedia != null)
            {
                // set new media
                var elementMedia = Xml.CreateElement("media");
                var attributeFile = Xml.CreateAttribute("file");
                attributeFile.Value = pathMedia;
                elementMedia.Attributes.Append(attributeFile);

                if (url != null && url.Length > 0)
                {
                    var attributeUrl = Xml.CreateAttribute("url");
                    attributeUrl.Value = url;
                    elementMedia.Attributes.Append(attributeUrl);
                }

                Xml.DocumentElement.InsertBefore(elementMedia, Xml.DocumentElement.FirstChild);
            }
        }

        /// <summary>
        /// Returns only the track elements that are direct children of the root, in order; text
        /// nodes and the n attribute are ignored, so Rank is 0 for every entry. Missing t gives -1,
        /// and int.Parse throws on a non-integer.
        /// </summary>
        public List<Item> GetTracks()
        {
            List<Item> tracks = new List<Item>();

            foreach (XmlNode node in Xml.DocumentElement)
            {
                if (node.NodeType == XmlNodeType.Element && node.Name == "track")
                {
                    int t = -1;
                    if (node.Attributes["t"] != null)
                    {
                        t = int.Parse(node.Attributes["t"].Value);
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
                    var track = new Item(0, t, isEnd, isSilence);
                    tracks.Add(track);
                }
            }

            return tracks;
        }

        /// <summary>
        /// New tracks are appended after all existing children, so calls must come in time order if
        /// the file is to list them that way.
        /// </summary>
        public void AddTrack(int t, bool isEnd = false, bool isSilence = false)
        {
            var node = Xml.CreateElement("track");
            var attribute = Xml.CreateAttribute("t");
            attribute.Value = t.ToString();
            node.Attributes.Append(attribute);
            // The flags are written as "1", the only value GetTracks reads as true.
            if (isEnd)
            {
                node.SetAttribute("end", "1");
            }
            if (isSilence)
            {
                node.SetAttribute("silence", "1");
            }
            Xml.DocumentElement.AppendChild(node);
        }

        /// <summary>
        /// Rewrites all tracks from the list in its order, with their end and silence flags.
        /// </summary>
        public void SetTracks(List<MediaTrack> tracks)
        {
            ClearTracks();
            foreach (var track in tracks)
            {
                AddTrack(track.Position, track.IsEnd, track.IsSilence);
            }
        }

        /// <summary>
        /// The tracks are collected first and removed afterwards, because removing children while
        /// enumerating ChildNodes would disturb the enumeration. Media and other non-track children
        /// stay.
        /// </summary>
        private void ClearTracks()
        {
            List<XmlElement> tracks = new List<XmlElement>();
            foreach (XmlNode child in Xml.DocumentElement.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.Name == "track")
                {
                    tracks.Add(child as XmlElement);
                }
            }
            foreach (var track in tracks)
            {
                Xml.DocumentElement.RemoveChild(track);
            }
            tracks.Clear();
        }

        public string GetRelativePath(string pathTracks, string pathAbsolute)
        {
            return Links.GetRelativePath(pathTracks, pathAbsolute);
        }

        public string GetAbsolutePath(string pathTracks, string pathRelative)
        {
            return Links.GetAbsolutePath(pathTracks, pathRelative);
        }
    }

    /// <summary>
    /// One record for both kinds of item: the text constructor leaves Rank, Position and the flags
    /// at 0 and false, and the track constructor leaves Text null.
    /// </summary>
    public class Item
    {
        public string Text;
        public int Rank;
        public int Position;
        public bool IsEnd;
        public bool IsSilence;
        public Item(string Text)
        {
            this.Text = Text;
        }
        public Item(int Rank, int Position, bool IsEnd, bool IsSilence)
        {
            this.Rank = Rank;
            this.Position = Position;
            this.IsEnd = IsEnd;
            this.IsSilence = IsSilence;
        }
    }
}
