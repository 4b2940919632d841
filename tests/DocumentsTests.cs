/*
 * Checks the document formats on disk in a fresh temp folder per test. Tracks saved by XdTracks
 * are read back with the same flags, and the plain text and the tracks of a .wen file are both
 * read from one file. Links turns a media path into a relative one and back again. Dispose deletes
 * the folder with everything in it.
 */
using SolriLix.Media;
using SolriLix.Parse;
using SolriLix.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace SolriLix.Tests
{
    public class DocumentsTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "solrilix-" + Guid.NewGuid().ToString("N"));

        public DocumentsTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        [Fact]
        public void XdTracks_KeepsEndAndSilenceFlagsThroughSaveAndRead()
        {
            string pathTracks = Path.Combine(m_dir, "lesson.yin");
            XdTracks tracks = XdTracks.CreateTracksEmpty();
            // The read-back Position matches each track's third argument, IsEnd its fifth and
            // IsSilence its sixth; each flag is set on a different track so that a swap would
            // show.
            tracks.SetTracks(new List<MediaTrack>
            {
                new MediaTrack(1, 0, 0, 1200, false, false),
                new MediaTrack(2, 0, 1200, 2500, false, true),
                new MediaTrack(3, 1200, 2500, 4000, true, false),
            });
            tracks.Xml.Save(pathTracks);

            List<Item> items = XdTracks.CreateTracksByPath(pathTracks).GetTracks();

            Assert.Equal(new[] { 0, 1200, 2500 }, items.ConvertAll(i => i.Position));
            Assert.Equal(new[] { false, true, false }, items.ConvertAll(i => i.IsSilence));
            Assert.Equal(new[] { false, false, true }, items.ConvertAll(i => i.IsEnd));
        }

        /// <summary>
        /// An XdText instance needs WPF (its App field), so the text is read by the static reader
        /// and the tracks by the XdTracks base over the same file.
        /// </summary>
        [Fact]
        public void XdText_ReadsTextAndTracksOfAWen()
        {
            string pathText = Path.Combine(m_dir, "lesson.wen");
            File.WriteAllText(pathText,
                "<text><documents><document file=\"notes.txt\"/></documents><media file=\"lesson.mp3\"/>" +
                "<track t=\"0\"/>你好，\r\n<b>x</b>世界。\r<track t=\"900\" end=\"1\"/></text>");

            // CR LF and a lone CR both come out as LF, while the text inside <b> and the track
            // elements add nothing.
            Assert.Equal("你好，\n世界。\n", XdText.GetRawTextByPath(pathText));
            XdTracks tracks = XdTracks.CreateTracksByPath(pathText);
            List<Item> items = tracks.GetTracks();
            Assert.Equal(new[] { 0, 900 }, items.ConvertAll(i => i.Position));
            Assert.True(items[1].IsEnd);
        }

        [Fact]
        public void Links_MakesARelativePathAndResolvesItBack()
        {
            string pathText = Path.Combine(m_dir, "texts", "lesson.wen");
            string pathMedia = Path.Combine(m_dir, "media files", "lesson.mp3");

            string relative = Links.GetRelativePath(pathText, pathMedia);

            // Forward slashes and .. are used, and the space in the folder name stays as it is.
            Assert.Equal("../media files/lesson.mp3", relative);
            Assert.Equal(pathMedia, Links.GetAbsolutePath(pathText, relative));
            // Only a web address stored with the media goes to the shell.
            Assert.True(Links.IsWebAddress("https://example.org/lesson.mp3"));
            Assert.False(Links.IsWebAddress(pathMedia));
        }
    }
}
