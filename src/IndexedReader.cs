/*
 * Provides two readers for the same fixed-width hexadecimal index format, each paired with a
 * separate content file. RawIndexedReader finds its files in the application's data directory,
 * keeps both open and returns an entry's raw bytes. IndexedReader takes an explicit directory and
 * either loads everything into memory or seeks into open files on each call, returning entries as
 * UTF-8 text. Each reader's Create runs Init to parse the header before handing out the instance,
 * and Dispose releases the file handles.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;

namespace SolriLix
{
	public class RawIndexedReader : IDisposable
	{
		string m_name;
		BinaryReader Index;
		BinaryReader Content;
		int SizeHeader;
		int SizePosition;
		int SizeLength;
		/// <summary>
		/// This is taken from the running WPF application when the reader is constructed, and Init
		/// needs it to find the data directory. If the current application is not an App, this is
		/// null and Init throws.
		/// </summary>
		private App App = Application.Current as App;

		private RawIndexedReader(string name)
		{
			m_name = name;
		}

		public static RawIndexedReader Create(string name)
		{
			RawIndexedReader res = new RawIndexedReader(name);
			res.Init();
			return res;
		}

		void Init()
		{
			string dir = App.GetDirData();

			string fileCt = dir + @"\" + m_name + ".dat";
			// The index file name is the content name plus "_x". For example, a name of "words"
			// opens words.dat and words_x.dat in the data directory.
			string fileIx = dir + @"\" + m_name + "_x.dat";

			Index = new BinaryReader(File.OpenRead(fileIx));
			Content = new BinaryReader(File.OpenRead(fileCt));

			byte[] buf = new byte[16];
			// Sixteen bytes are read, but only the three two-digit hex widths at offsets 2, 4 and
			// 6 are parsed.
			Index.Read(buf, 0, 16);
			SizeHeader = Convert.ToInt32(Encoding.UTF8.GetString(buf, 2, 2), 16);
			SizePosition = Convert.ToInt32(Encoding.UTF8.GetString(buf, 4, 2), 16);
			SizeLength = Convert.ToInt32(Encoding.UTF8.GetString(buf, 6, 2), 16);
		}

		public byte[] Read(int id)
		{
			int pos;
			int len;

			int line = SizePosition + SizeLength;
			byte[] buf = new byte[line];
			// The position and length fields are adjacent, so after this one seek the two reads
			// consume them in order. The buffer is sized for a whole record, but each read fills
			// only its own width.
			Index.BaseStream.Seek(SizeHeader + id * line, SeekOrigin.Begin);
			Index.BaseStream.Read(buf, 0, SizePosition);
			pos = Convert.ToInt32(Encoding.UTF8.GetString(buf, 0, SizePosition), 16);
			Index.BaseStream.Read(buf, 0, SizeLength);
			len = Convert.ToInt32(Encoding.UTF8.GetString(buf, 0, SizeLength), 16);
			// A zero length yields null rather than an empty array.
			if (len == 0)
				return null;

			buf = new byte[len];
			Content.BaseStream.Seek(pos, SeekOrigin.Begin);
			Content.BaseStream.Read(buf, 0, len);
			return buf;
		}

		public void Dispose()
		{
			Index.Dispose();
			Content.Dispose();
		}
	}



	public class IndexedReader : IDisposable
	{
		public int Count;
		int SizeHeader;
		int SizePosition;
		int SizeLength;
		/// <summary>
		/// This is fixed at construction. It decides whether Init parses the index into arrays and
		/// loads the content bytes or opens streams, and which path Read takes.
		/// </summary>
		readonly bool InMemory = false;
		int[] m_posItem;
		int[] m_lenItem;
		byte[] ContentBytes;
		StreamReader m_indexStream = null;
		StreamReader m_contentStream = null;

		private IndexedReader(bool inMemory)
		{
			InMemory = inMemory;
		}

		/// <summary>
		/// This overload derives the index name as file + "_x", the same naming RawIndexedReader
		/// uses.
		/// </summary>
		public static IndexedReader Create(string dir, string file, bool inMemory = false)
		{
			IndexedReader res = new IndexedReader(inMemory);
			res.Init(dir, file, file + "_x");
			return res;
		}

		public static IndexedReader Create(string dir, string file, string index, bool inMemory = false)
		{
			IndexedReader res = new IndexedReader(inMemory);
			res.Init(dir, file, index);
			return res;
		}

		void Init(string dir, string file, string index)
		{
			string fileCt = dir + @"\" + file + ".dat";
			string fileIx = dir + @"\" + index + ".dat";

			if (InMemory)
			{
				byte[] data = File.ReadAllBytes(fileIx);
				SizeHeader = Convert.ToInt32(Encoding.UTF8.GetString(data, 2, 2), 16);
				SizePosition = Convert.ToInt32(Encoding.UTF8.GetString(data, 4, 2), 16);
				SizeLength = Convert.ToInt32(Encoding.UTF8.GetString(data, 6, 2), 16);
				FileInfo fi = new FileInfo(fileIx);
				// Integer division counts whole records only. For example, with an 8-byte header,
				// position width 6 and length width 4, a 108-byte file gives (108 - 8) / 10 = 10
				// entries.
				Count = (int)(fi.Length - SizeHeader) / (SizeLength + SizePosition);
				m_posItem = new int[Count];
				m_lenItem = new int[Count];
				int line = SizePosition + SizeLength;
				for (int n = 0; n < Count; n++)
				{
					m_posItem[n] = Convert.ToInt32(Encoding.UTF8.GetString(data, SizeHeader + n * line, SizePosition), 16);
					m_lenItem[n] = Convert.ToInt32(Encoding.UTF8.GetString(data, SizeHeader + n * line + SizePosition, SizeLength), 16);
				}
				ContentBytes = File.ReadAllBytes(fileCt);
			}
			else
			{
				m_indexStream = new StreamReader(fileIx);
				byte[] buf = new byte[8];
				m_indexStream.BaseStream.Read(buf, 0, 8);
				SizeHeader = Convert.ToInt32(Encoding.UTF8.GetString(buf, 2, 2), 16);
				SizePosition = Convert.ToInt32(Encoding.UTF8.GetString(buf, 4, 2), 16);
				SizeLength = Convert.ToInt32(Encoding.UTF8.GetString(buf, 6, 2), 16);
				FileInfo fi = new FileInfo(fileIx);
				Count = (int)(fi.Length - SizeHeader) / (SizeLength + SizePosition);
				m_contentStream = new StreamReader(fileCt);
			}
		}

		public void Dispose()
		{
			m_indexStream?.Dispose();
			m_contentStream?.Dispose();
		}

		public string Read(int id)
		{
			int pos;
			int len;

			int line = SizePosition + SizeLength;
			if (id >= Count)
				return null;
			if (InMemory)
			{
				len = m_lenItem[id];
				if (len == 0)
					return null;
				pos = m_posItem[id];
				// Memory mode decodes straight from the loaded content, with no copy and no byte
				// transformation, unlike the Howell reader.
				return Encoding.UTF8.GetString(ContentBytes, pos, len);
			}
			byte[] buf = new byte[SizeLength];
			// The length is read before the position, so an empty entry returns without a second
			// seek.
			m_indexStream.BaseStream.Seek(SizeHeader + id * line + SizePosition, SeekOrigin.Begin);
			m_indexStream.BaseStream.Read(buf, 0, SizeLength);
			len = Convert.ToInt32(Encoding.UTF8.GetString(buf, 0, SizeLength), 16);
			if (len == 0)
				return null;
			buf = new byte[SizePosition];
			m_indexStream.BaseStream.Seek(SizeHeader + id * line, SeekOrigin.Begin);
			m_indexStream.BaseStream.Read(buf, 0, SizePosition);
			pos = Convert.ToInt32(Encoding.UTF8.GetString(buf, 0, SizePosition), 16);

			buf = new byte[len];
			m_contentStream.BaseStream.Seek(pos, SeekOrigin.Begin);
			m_contentStream.BaseStream.Read(buf, 0, len);
			return Encoding.UTF8.GetString(buf, 0, len);
		}
	}
}
