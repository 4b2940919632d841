/*
 * Checks the low-level readers: IndexedReader over a content file and its _x index, both loaded
 * into memory and read from disk, and XdTracks reading the media and track list of a .yin file.
 * Each test gets its own temp folder, and Dispose clears it along with any backslash-named files
 * beside it.
 */
using SolriLix.Xml;
using System;
using System.IO;
using System.Text;
using Xunit;

namespace SolriLix.Tests
{
    public class ReadersTests : IDisposable
    {
        // The readers join paths with a backslash, so the files are named the same way.
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "solrilix-" + Guid.NewGuid().ToString("N"));

        public ReadersTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(m_dir), Path.GetFileName(m_dir) + "*"))
            {
                File.Delete(file);
            }
            Directory.Delete(m_dir, true);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void IndexedReader_ReadsRecords_NullPastCountAndForEmpty(bool inMemory)
        {
            // Header 00080804: header 8 bytes, positions 8 hex digits, lengths 4 hex digits.
            File.WriteAllText(m_dir + "\\words_x.dat", "00080804" + "000000000006" + "000000060005" + "000000000000");
            File.WriteAllBytes(m_dir + "\\words.dat", Encoding.UTF8.GetBytes("héllo" + "world"));

            IndexedReader reader = IndexedReader.Create(m_dir, "words", inMemory);

            Assert.Equal(3, reader.Count);
            Assert.Equal("héllo", reader.Read(0));
            Assert.Equal("world", reader.Read(1));
            // The zero-length record and an index past Count both read as null.
            Assert.Null(reader.Read(2));
            Assert.Null(reader.Read(3));
            // Once disposed, the reader holds neither file open.
            reader.Dispose();
            // Opening with FileShare.None succeeds only if no other handle is open, so these throw
            // if Dispose left a file open.
            new FileStream(m_dir + "\\words.dat", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            new FileStream(m_dir + "\\words_x.dat", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void XdTracks_ReadsMediaFileAndTrackTimes()
        {
            string pathTracks = Path.Combine(m_dir, "lesson.yin");
            File.WriteAllText(pathTracks,
                "<tracks><media file=\"audio/lesson.mp3\" url=\"http://localhost/lesson\"/>" +
                "<track t=\"0\"/><track t=\"1500\" end=\"1\"/><track silence=\"1\"/></tracks>");

            XdTracks tracks = XdTracks.CreateTracksByPath(pathTracks);

            // The relative media path resolves against the folder of the .yin file, and the url
            // attribute comes back through the out parameter.
            Assert.Equal(Path.Combine(m_dir, "audio", "lesson.mp3"), tracks.GetMedia(pathTracks, out string url));
            Assert.Equal("http://localhost/lesson", url);
            var items = tracks.GetTracks();
            // A track with no t attribute reads as position -1.
            Assert.Equal(new[] { 0, 1500, -1 }, items.ConvertAll(i => i.Position));
            Assert.True(items[1].IsEnd);
            Assert.True(items[2].IsSilence);
        }
    }
}
