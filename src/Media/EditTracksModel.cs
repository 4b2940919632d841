using SolriLix.Xml;

namespace SolriLix.Media
{
    /// <summary>
    /// The model of a track editor tab: a tracks file (.yin) and the media it names. A null path
    /// makes a new, empty tracks document.
    /// </summary>
    public class EditTracksModel : TabModel
    {
        public string FullPath;
        public string PathMedia;
        public XdTracks DocTracks;
        public bool IsMediaChanged;
        public bool IsMediaInited;

        public EditTracksModel(string key, int docIndex, string icon, string pathTracks) : base(key, docIndex, null, icon)
        {
            FullPath = pathTracks;
            DocTracks = pathTracks != null ? XdTracks.CreateTracksByPath(pathTracks) : XdTracks.CreateTracksEmpty();
        }

        public void Save()
        {
            DocTracks.Xml.Save(FullPath);
        }

        public void SaveAs(string path)
        {
            DocTracks.Xml.Save(path);
        }
    }
}
