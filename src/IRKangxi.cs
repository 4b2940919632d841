/*
 * Returns variable-length text records by integer id from two .dat files. One is an index of
 * fixed-width hexadecimal position and length fields after a header; the other is a content file
 * of shifted bytes. Create runs Init, which parses the header and either loads everything into
 * arrays or keeps both files open as streams. Read locates a record, reverses the byte shift and
 * decodes it as UTF-8, and Dispose closes the streams opened in streaming mode.
 */
using System;
using System.IO;
using System.Text;



namespace SolriLix
{
    public class IRKangxi : IDisposable
    {
        public int Count;
        /// <summary>
        /// Header size and the character widths of each record's position and length fields, parsed
        /// as two-digit hex text from index bytes 2-3, 4-5 and 6-7.
        /// </summary>
        private int SizeHeader, SizePosition, SizeLength;
        private bool InMemory;

        private int[] m_posItem, m_lenItem;
        private byte[] ContentBytes;
        /// <summary>
        /// Used in streaming mode only; Read uses just their BaseStream with explicit seeks.
        /// </summary>
        private StreamReader IndexStream, ContentStream;

        private IRKangxi(bool inMemory)
        {
            InMemory = inMemory;
        }

        // ____________________________________________________________________
        // 
        public static IRKangxi Create(string dir, string file, string index, bool inMemory = false)
        {
            var ir = new IRKangxi(inMemory);
            ir.Init(dir, file, index, inMemory);
            return ir;
        }

        // ____________________________________________________________________
        // 
        private void Init(string dir, string file, string index, bool inMemory)
        {
            var dat = dir + "\\" + file + ".dat";
            var ind = dir + "\\" + index + ".dat";

            if (inMemory)
            {
                var bytes = File.ReadAllBytes(ind);
                this.SizeHeader = Convert.ToInt32(Encoding.UTF8.GetString(bytes, 2, 2), 16);
                this.SizePosition = Convert.ToInt32(Encoding.UTF8.GetString(bytes, 4, 2), 16);
                this.SizeLength = Convert.ToInt32(Encoding.UTF8.GetString(bytes, 6, 2), 16);

                var fi = new FileInfo(ind);
                // Records are fixed width, so the count is the bytes after the header divided by
                // one record's width; e.g. a 136-byte file with header 16, position width 8 and
                // length width 4 gives (136-16)/12 = 10.
                this.Count = ((int)fi.Length - this.SizeHeader) / (this.SizeLength + this.SizePosition);
                this.m_posItem = new int[Count];
                this.m_lenItem = new int[Count];
                int jump = this.SizePosition + this.SizeLength;
                for (int i = 0; i < Count; i++)
                {
                    // Record i starts at SizeHeader + i*jump, with the position field first and
                    // the length field after it.
                    this.m_posItem[i] = Convert.ToInt32(Encoding.UTF8.GetString(bytes, this.SizeHeader + i * jump, this.SizePosition), 16);
                    this.m_lenItem[i] = Convert.ToInt32(Encoding.UTF8.GetString(bytes, this.SizeHeader + i * jump + this.SizePosition, this.SizeLength), 16);
                }
                this.ContentBytes = File.ReadAllBytes(dat);
            }
            else
            {
                IndexStream = new StreamReader(ind);
                var header = new byte[8];
                // Only the header is read here; record fields are read from disk on each Read
                // call.
                IndexStream.BaseStream.Read(header, 0, 8);
                this.SizeHeader = Convert.ToInt32(Encoding.UTF8.GetString(header, 2, 2), 16);
                this.SizePosition = Convert.ToInt32(Encoding.UTF8.GetString(header, 4, 2), 16);
                this.SizeLength = Convert.ToInt32(Encoding.UTF8.GetString(header, 6, 2), 16);

                var fi = new FileInfo(ind);
                this.Count = ((int)fi.Length - this.SizeHeader) / (this.SizeLength + this.SizePosition);
                ContentStream = new StreamReader(dat);
            }
        }

        // ____________________________________________________________________
        // 
        public string Read(int id)
        {
            if (id >= this.Count)
            {
                return null;
            }

            byte[] bytes;

            var jump = SizePosition + SizeLength;
            int length, posItem;
            if (InMemory)
            {
                length = m_lenItem[id];
                // A zero length marks an empty record and yields null, not an empty string.
                if (length == 0)
                {
                    return null;
                }
                posItem = m_posItem[id];
                bytes = new byte[length];
                for (int i = 0; i < length; i++)
                {
                    bytes[i] = ContentBytes[posItem + i];
                }
            }
            else
            {
                bytes = new byte[SizeLength];
                // The length field sits after the position field but is read first, so empty
                // records return before the position is fetched.
                IndexStream.BaseStream.Seek(SizeHeader + (id * jump) + SizePosition, SeekOrigin.Begin);
                IndexStream.BaseStream.Read(bytes, 0, SizeLength);
                length = Convert.ToInt32(Encoding.UTF8.GetString(bytes, 0, SizeLength), 16);
                if (length == 0)
                {
                    return null;
                }

                bytes = new byte[SizePosition];
                IndexStream.BaseStream.Seek(SizeHeader + (id * jump), SeekOrigin.Begin);
                IndexStream.BaseStream.Read(bytes, 0, SizePosition);
                posItem = Convert.ToInt32(Encoding.UTF8.GetString(bytes, 0, SizePosition), 16);

                bytes = new byte[length];
                ContentStream.BaseStream.Seek(posItem, SeekOrigin.Begin);
                ContentStream.BaseStream.Read(bytes, 0, length);
            }
            
            for (int i = 0; i < bytes.Length; i++)
            {
                // Subtracts 37 plus the byte index; e.g. 100 at index 2 becomes 61, and 10 at
                // index 0 gives -27, which the byte cast wraps to 229.
                bytes[i] = (byte)((bytes[i] - 37 - i) % 256);
            }

            // Lengths count bytes, so a record may hold multibyte UTF-8 characters.
            return Encoding.UTF8.GetString(bytes);
        }

        public void Dispose()
        {
            // Null-conditional because in-memory mode never opens these streams.
            IndexStream?.Dispose();
            ContentStream?.Dispose();
        }
    }
}
