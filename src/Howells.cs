/*
 * Reads numbered text entries from a pair of data files. One is a fixed-width index of hexadecimal
 * position and length fields; the other is a content file whose bytes are stored with a per-byte
 * offset that Read reverses before UTF-8 decoding. Create builds an instance and parses the index
 * header in Init. In memory mode both files are loaded up front and every index record is parsed
 * into arrays; otherwise both files stay open and each Read seeks into them. IndexEntry is a
 * property bag that a dictionary fills through GetEntry.
 */
using System;
using System.IO;
using System.Text;

namespace SolriLix
{
	// Howell Dictionary
	public class IRHowell : IDisposable
	{
		// Index
		public int Count;
		/// <summary>
		/// The header holds three two-digit hex widths at byte offsets 2, 4 and 6: header size,
		/// position field width and length field width. For example, "10", "08", "04" means 12-byte
		/// records starting at byte 16.
		/// </summary>
		int SizeHeader;
		int SizePosition;
		int SizeLength;
		bool InMemory = false;
		int[] m_posItem;
		int[] m_lenItem;
		byte[] ContentBytes;
		StreamReader IndexStream = null;
		StreamReader ContentStream = null;

		/// <summary>
		/// The constructor is private, so instances come only from Create, which always runs Init
		/// before returning.
		/// </summary>
		IRHowell(bool inMemory)
		{
			InMemory = inMemory;
		}

		public static IRHowell Create(string dir, string file, string index, bool inMemory = false)
		{
			IRHowell res = new IRHowell(inMemory);
			res.Init(dir, file, index, inMemory);
			return res;
		}

		void Init(string dir, string file, string index, bool inMemory = false)
		{
			string fileCt = dir + @"\" + file + ".dat";
			string fileIx = dir + @"\" + index + ".dat";

			if (inMemory)
			{
				byte[] data = File.ReadAllBytes(fileIx);
				SizeHeader = Convert.ToInt32(System.Text.Encoding.UTF8.GetString(data, 2, 2), 16);
				SizePosition = Convert.ToInt32(System.Text.Encoding.UTF8.GetString(data, 4, 2), 16);
				SizeLength = Convert.ToInt32(System.Text.Encoding.UTF8.GetString(data, 6, 2), 16);
				FileInfo fi = new FileInfo(fileIx);
				// The record count comes from the file size. For example, a 1216-byte index with a
				// 16-byte header and 12-byte records gives (1216 - 16) / 12 = 100 entries; the
				// integer division drops any trailing partial record.
				Count = (int)(fi.Length - SizeHeader) / (SizeLength + SizePosition);
				m_posItem = new int[Count];
				m_lenItem = new int[Count];
				int line = SizePosition + SizeLength;
				for (int n = 0; n < Count; n++)
				{
					m_posItem[n] = Convert.ToInt32(System.Text.Encoding.UTF8.GetString(data, SizeHeader + n * line, SizePosition), 16);
					m_lenItem[n] = Convert.ToInt32(System.Text.Encoding.UTF8.GetString(data, SizeHeader + n * line + SizePosition, SizeLength), 16);
				}
				ContentBytes = File.ReadAllBytes(fileCt);
			}
			else
			{
				IndexStream = new StreamReader(fileIx);
				byte[] buf = new byte[8];
				IndexStream.BaseStream.Read(buf, 0, 8);
				SizeHeader = Convert.ToInt32(System.Text.Encoding.UTF8.GetString(buf, 2, 2), 16);
				SizePosition = Convert.ToInt32(System.Text.Encoding.UTF8.GetString(buf, 4, 2), 16);
				SizeLength = Convert.ToInt32(System.Text.Encoding.UTF8.GetString(buf, 6, 2), 16);
				FileInfo fi = new FileInfo(fileIx);
				Count = (int)(fi.Length - SizeHeader) / (SizeLength + SizePosition);
				ContentStream = new StreamReader(fileCt);
			}
		}

		public string Read(int id)
		{
			int pos;
			int len;
			// An id at or past Count gives null, and so does an entry whose length field is zero.
			if (id >= Count)
				return null;

			int line = SizePosition + SizeLength;
			byte[] buf;

			if (InMemory)
			{
				len = m_lenItem[id];
				if (len == 0)
					return null;
				pos = m_posItem[id];

				buf = new byte[len];
				for (int i = 0; i < len; i++)
					buf[i] = ContentBytes[pos + i];
			}
			else
			{
				buf = new byte[SizeLength];
				// Stream mode reads the length field first, so an empty entry returns before the
				// position is parsed. Each record starts at SizeHeader + id * line, with the
				// length field following the position field.
				IndexStream.BaseStream.Seek(SizeHeader + id * line + SizePosition, SeekOrigin.Begin);
				IndexStream.BaseStream.Read(buf, 0, SizeLength);
				len = Convert.ToInt32(System.Text.Encoding.UTF8.GetString(buf, 0, SizeLength), 16);
				if (len == 0)
					return null;
				buf = new byte[SizePosition];
				IndexStream.BaseStream.Seek(SizeHeader + id * line, SeekOrigin.Begin);
				IndexStream.BaseStream.Read(buf, 0, SizePosition);
				pos = Convert.ToInt32(System.Text.Encoding.UTF8.GetString(buf, 0, SizePosition), 16);

				buf = new byte[len];
				ContentStream.BaseStream.Seek(pos, SeekOrigin.Begin);
				ContentStream.BaseStream.Read(buf, 0, len);
			}
			// Each byte is reduced by 57 plus its index within the entry. The byte cast keeps the
			// low 8 bits, so a negative difference wraps; for example, 10 at index 0 gives -47,
			// which becomes 209.
			for (int i = 0; i < buf.Length; i++)
				buf[i] = (byte)((buf[i] - 57 - i) % 256);
			return System.Text.Encoding.UTF8.GetString(buf);
		}

		public void Dispose()
		{
			// The streams are null in memory mode, so the null-conditional calls let Dispose run
			// in either mode.
			IndexStream?.Dispose();
			ContentStream?.Dispose();
		}
	}

	public class IndexEntry : Contracts.IIndexEntry
	{
		public string Traditional { get; set; }
		public string Simplified { get; set; }
		public string Pinyin { get; set; }
		public string Meaning { get; set; }
		public string MeaningTrad { get; set; }
		public int IdTraditional { get; set; } = 0;
		public int IdSimplified { get; set; } = 0;
		public string Tags { get; set; }

		/// <summary>
		/// Fills this object's properties through the dictionary and returns false exactly when
		/// that lookup fails.
		/// </summary>
		public virtual bool GetEntry(Contracts.IChineseDictionary cdx, int idEntry)
		{
			if (!cdx.GetIndexEntry(idEntry, this))
				return false;
			return true;
		}
	}
}
