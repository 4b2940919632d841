/*
 * Builds a small CEDICT data folder in a fresh temp directory for each test and checks the
 * dictionary reader against it. The checks cover word and entry ids, index entries, maximum word
 * lengths, index searches, HSK lists and pinyin marks. The constructor writes every file, the
 * indexed ones through WriteIndexed and the hashed word files through Buckets, then makes a
 * TestCEDICT that reads only that folder. Each test calls Open before any lookup, and Dispose
 * removes the folder. xUnit builds a new instance per test, so no test sees another's files.
 */
using SolriLix.Contracts;
using SolriLix.Dictionaries.NsCEDICT;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace SolriLix.Tests
{
    public class DictionariesTests : IDisposable
    {
        // CEDICT as the program builds it, reading the folder that the test writes instead of
        // App.GetDirData()\cedict.
        private class TestCEDICT : CEDICT
        {
            public string Dir;

            protected override string GetDirData()
            {
                return Dir;
            }
        }

        // The readers join paths with a backslash, so the files are named the same way.
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "solrilix-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Left unopened here, because Open_WithoutInfos_Throws deletes infos.dat before opening;
        /// opening is each test's own step.
        /// </summary>
        private readonly TestCEDICT m_dict;

        // Entries 1 中, 2 国/國, 3 中国/中國; words 1 中, 2 国/國, 3 中国/中國. ReadIndex reads the
        // first two columns of index.dat as the two forms, GetIndexEntry the next two.
        public DictionariesTests()
        {
            Directory.CreateDirectory(m_dir);
            // Key=value lines after a # comment line; Open_ReadsInfos expects the entries and date
            // keys back as NumEntries and Date.
            File.WriteAllText(m_dir + "\\infos.dat", "# test data\nentries=3\ndate=2021-02-03\n");
            // One line per entry in id order; the third line carries ids 3 and 3, which
            // GetIndexEntry gives back as IdTraditional, and with no fourth line GetIndexEntry(4)
            // returns false.
            string[] lines =
            {
                "中\t中\t中\tzhong1\tmiddle\t1\t1\tHSK1\t/Amiddle\n",
                "國\t国\t國\tguo2\tcountry\t2\t2\tHSK1\t/Acountry\n",
                "中國\t中国\t中國\tzhong1 guo2\tChina\t3\t3\tHSK1 name\t/AChina\n",
            };
            WriteIndexed("index", lines);
            // OpenIndex joins this one with '/'.
            File.WriteAllText(m_dir + "/index.dat", string.Concat(lines));

            // One record per character from 0x2E80 through 0x570B at index code - 0x2E80, so the
            // last slot is 國's; every character not set here, such as 人, gets an empty record,
            // which Missing_WordsAndCharacters_GiveNothing expects to yield 0 and null.
            var wic = new string[0x570B - 0x2E80 + 1];
            wic['中' - 0x2E80] = "021 1\t1";
            wic['国' - 0x2E80] = "010 2 guo2\t2";
            wic['國' - 0x2E80] = "012 0\t2";
            WriteIndexed("wic_cb", wic);
            // 丯囼 shares 中国's hash bucket.
            WriteIndexed("wid_cb", Buckets(("丯囼", "9 9 "), ("中国", "3 3 "), ("中國", "3 3 ")));
            // Same words and buckets as wid_cb, with one value each.
            WriteIndexed("wie_cb", Buckets(("丯囼", "9"), ("中国", "3"), ("中國", "3")));
            File.WriteAllBytes(m_dir + "\\xcl_cb.dat", Enumerable.Repeat((byte)0xFF, 1 << 20).ToArray());
            WriteIndexed("meaning_t", "<w>middle</w>", "<w>country</w>", "<w>China</w>");
            WriteIndexed("meaning_s", "<w>middle</w>", "<w>country</w>", "<w>China</w>");
            // Records 0 and 1 are zero-length, so only the third record, read for entry 3, has
            // extras.
            WriteIndexed("xt", null, null, "<i>1 2</i>");
            WriteIndexed("xs", null, null, "<i>1 2</i>");
            // A comment line, a blank line and 中国 twice: Hsk_SkipsBlankAndCommentLines expects one
            // 中国 in the list and the whole first data line from ReadHsk.
            File.WriteAllText(m_dir + "\\whs1.dat", "# HSK 1\n\n中国\tx 3\n中\tx 1\n中国\tx 3\n");

            m_dict = new TestCEDICT { Dir = m_dir };
        }

        public void Dispose()
        {
            // Where backslash is not a separator, the backslash-joined names create files beside
            // the folder whose names start with its name, so they are deleted by that prefix; on
            // Windows the pattern finds none and the recursive delete does the work.
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(m_dir), Path.GetFileName(m_dir) + "*"))
            {
                File.Delete(file);
            }
            Directory.Delete(m_dir, true);
        }

        // Content and its _x index: header 00080804, then 8 hex digits of position and 4 of length
        // per record; a null record is empty.
        private void WriteIndexed(string name, params string[] records)
        {
            // Positions and lengths count UTF-8 bytes: "<w>middle</w>" is 13 bytes, so its entry
            // is 00000000000D and the next record starts at 0x0D.
            var index = new StringBuilder("00080804");
            var content = new MemoryStream();
            foreach (string record in records)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(record ?? "");
                index.Append(content.Length.ToString("X8") + bytes.Length.ToString("X4"));
                content.Write(bytes, 0, bytes.Length);
            }
            File.WriteAllText(m_dir + "\\" + name + "_x.dat", index.ToString());
            File.WriteAllBytes(m_dir + "\\" + name + ".dat", content.ToArray());
        }

        // The records of the wid and wie files: at record GetHashFind(word), a 2-hex count, then an
        // 8-hex slot per word (UTF-8 byte offset and length of its value), the words each ended by
        // a tab, then the values.
        private static string[] Buckets(params (string Word, string Value)[] items)
        {
            // Indexed directly by the bucket key, so unused buckets stay null and are written as
            // empty records.
            var records = new string[131072];
            // Only the first two chars count: 丯囼 and 中国 both sum to 0xFC27, while 中國 sums to
            // 0xFC43.
            foreach (var bucket in items.GroupBy(item => item.Word[0] + 2 * item.Word[1]))
            {
                var words = string.Concat(bucket.Select(item => item.Word + "\t"));
                // Values start after the 2-hex count, the 8-hex slots and the tab-ended words. For
                // 丯囼 and 中国 that is 14 word bytes + 2 + 16 = 32, so the slots are 00200004 and
                // 00240004.
                int offset = Encoding.UTF8.GetByteCount(words) + 2 + 8 * bucket.Count();
                var slots = new StringBuilder(bucket.Count().ToString("X2"));
                foreach (var item in bucket)
                {
                    int length = Encoding.UTF8.GetByteCount(item.Value);
                    slots.Append(offset.ToString("X4") + length.ToString("X4"));
                    offset += length;
                }
                records[bucket.Key] = slots + words + string.Concat(bucket.Select(item => item.Value));
            }
            return records;
        }

        private IChineseDictionary Open()
        {
            // Asserting here stops a test at a failed open rather than at its first lookup; "cb"
            // matches the _cb names written by the constructor.
            Assert.True(m_dict.Open());
            m_dict.SetSpeed(Speeds.ParseAndLookup, "cb");
            return m_dict;
        }

        [Fact]
        public void Open_ReadsInfos()
        {
            IChineseDictionary dict = Open();

            Assert.Equal("cedict", dict.ID);
            Assert.Equal(3, dict.NumEntries);
            Assert.Equal(new DateTime(2021, 2, 3), dict.Date);
        }

        [Fact]
        public void Open_WithoutInfos_Throws()
        {
            File.Delete(m_dir + "\\infos.dat");

            // ThrowsAny also accepts subclasses such as FileNotFoundException.
            Assert.ThrowsAny<IOException>(() => m_dict.Open());
        }

        [Fact]
        public void Words_FindIdsOfBothForms()
        {
            IChineseDictionary dict = Open();

            Assert.Equal(1, dict.GetIdWordTraditional("中"));
            Assert.Equal(2, dict.GetIdWordSimplified("国"));
            // 國 has no simplified id; 0 means none, as for missing words.
            Assert.Equal(0, dict.GetIdWordSimplified("國"));
            Assert.Equal(2, dict.GetIdWordTraditional("國"));
            Assert.Equal(3, dict.GetIdWordTraditional("中國"));
            Assert.Equal(3, dict.GetIdWordSimplified("中国"));
        }

        [Fact]
        public void Pinyin_NumberedTonesGetTheirMarks()
        {
            var pinyin = new PinyinEncoding();

            // The third tone is expected as the breve letters ĭ and ă.
            Assert.Equal("nĭ hăo", pinyin.Standardize("ni3 hao3"));
            // The mark of üe goes on the e, for n as for l.
            Assert.Equal("nüè lüè", pinyin.Standardize("nu:e4 lüe4"));
        }

        [Fact]
        public void Entries_OfCharactersAndWords()
        {
            IChineseDictionary dict = Open();

            Assert.Equal(new[] { 1 }, dict.GetIdEntriesMain("中"));
            Assert.Equal(new[] { 2 }, dict.GetIdEntriesAll("國"));
            Assert.Equal(new[] { 3 }, dict.GetIdEntriesAll("中国"));
            // The exclusion table has every bit set, so the fast path reads the word file too.
            Assert.Equal(new[] { 3 }, dict.GetIdEntriesAll("中國", true));
            Assert.Equal("<i>1 2</i>", dict.GetExtrasTraditional(3));
        }

        [Fact]
        public void Words_SharingABucket_AreToldApart()
        {
            IChineseDictionary dict = Open();

            Assert.Equal(9, dict.GetIdWordTraditional("丯囼"));
            Assert.Equal(3, dict.GetIdWordTraditional("中国"));
            Assert.Equal(new[] { 9 }, dict.GetIdEntriesAll("丯囼"));
        }

        [Fact]
        public void Missing_WordsAndCharacters_GiveNothing()
        {
            IChineseDictionary dict = Open();

            Assert.Equal(0, dict.GetIdWordTraditional("人"));
            Assert.Equal(0, dict.GetIdWordSimplified("美国"));
            Assert.Null(dict.GetIdEntriesMain("人"));
            Assert.Null(dict.GetIdEntriesAll("美国"));
            Assert.Equal(0, dict.GetMaxLength('人'));
            Assert.False(dict.GetIndexEntry(4, new IndexEntry()));
        }

        [Fact]
        public void GetIndexEntry_GivesFormsPinyinMeaningAndTags()
        {
            IChineseDictionary dict = Open();
            var e = new IndexEntry();

            Assert.True(dict.GetIndexEntry(3, e));
            Assert.Equal("中国", e.Simplified);
            Assert.Equal("中國", e.Traditional);
            Assert.Equal("zhong1 guo2", e.Pinyin);
            Assert.Equal("China", e.Meaning);
            Assert.Equal(3, e.IdTraditional);
            Assert.Equal("HSK1 name", e.Tags);
        }

        [Fact]
        public void GetMaxLength_OfLeadCharacter()
        {
            IChineseDictionary dict = Open();

            Assert.Equal(2, dict.GetMaxLength('中'));
            Assert.Equal(1, dict.GetMaxLength('国'));
        }

        [Theory]
        [InlineData("中", Searches.ByChinese | Searches.Start, new[] { 1, 3 })]
        [InlineData("國", Searches.ByChinese | Searches.End, new[] { 2, 3 })]
        [InlineData("China", Searches.ByMeaning | Searches.Exact, new[] { 3 })]
        [InlineData("ddl", Searches.ByMeaning | Searches.Anywhere, new[] { 1 })]
        public void ReadIndex_FindsEntriesByChineseAndByMeaning(string needle, Searches options, int[] expected)
        {
            IChineseDictionary dict = Open();

            dict.OpenIndex();
            var found = new System.Collections.Generic.List<int>();
            int id;
            // Each call gives the next match, in index line order as the expected arrays show,
            // until a value of 0 or less ends the scan; the same needle goes in as both arguments.
            while ((id = dict.ReadIndex(needle, needle, options)) > 0)
            {
                found.Add(id);
            }
            dict.CloseIndex();

            Assert.Equal(expected, found);
        }

        [Fact]
        public void Hsk_SkipsBlankAndCommentLines()
        {
            // The HSK calls are on ITestDictionary, to which the opened dictionary is cast.
            var dict = (ITestDictionary)Open();

            Assert.Equal(new[] { "中国", "中" }, dict.GetListHsk(1, false));
            dict.OpenHsk(1, false);
            Assert.Equal("中国\tx 3", dict.ReadHsk());
            dict.CloseHsk();
        }
    }
}
