/*
 * Reads text records by numeric id from a header-prefixed index of fixed-width hex position/length
 * pairs and a matching content file. It uses the same layout as IRKangxi but its own byte shift.
 * Create runs Init before returning, so Count and the header widths are set before any Read. Init
 * either loads both files whole or keeps them open as streams, Read follows the matching branch,
 * and Dispose closes the streams of streaming mode.
 */
using System;
using System.IO;
using System.Text;

namespace SolriLix
{
    public class IRWieger : IDisposable
    {
        /// <summary>
        /// Set by Init as (index size - header) / record width; ids at or above it read as null.
        /// </summary>
        public int Count;
        private int SizeHeader, SizePosition, SizeLength;
        private bool InMemory;

        /// <summary>
        /// In-memory mode only: each record's content offset and byte length, decoded once by Init.
        /// </summary>
        private int[] m_posItem, m_lenItem;
        private byte[] ContentBytes;
        private StreamReader IndexStream, ContentStream;

        private IRWieger(bool inMemory)
        {
            InMemory = inMemory;
        }

        // ____________________________________________________________________
        // 
        public static IRWieger Create(string dir, string file, string index, bool inMemory = false)
        {
            var ir = new IRWieger(inMemory);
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
                // The three header values are two-character hex strings; e.g. "08" at offset 4
                // means 8-character position fields.
                this.SizeHeader = Convert.ToInt32(Encoding.UTF8.GetString(bytes, 2, 2), 16);
                this.SizePosition = Convert.ToInt32(Encoding.UTF8.GetString(bytes, 4, 2), 16);
                this.SizeLength = Convert.ToInt32(Encoding.UTF8.GetString(bytes, 6, 2), 16);

                var fi = new FileInfo(ind);
                this.Count = ((int)fi.Length - this.SizeHeader) / (this.SizeLength + this.SizePosition);
                m_posItem = new int[Count];
                m_lenItem = new int[Count];
                int jump = this.SizePosition + this.SizeLength;
                for (int i = 0; i < Count; i++)
                {
                    // Record i begins at SizeHeader + i*jump; e.g. a 16-byte header and
                    // 12-character records put record 3 at byte 52.
                    this.m_posItem[i] = Convert.ToInt32(Encoding.UTF8.GetString(bytes, this.SizeHeader + i * jump, this.SizePosition), 16);
                    this.m_lenItem[i] = Convert.ToInt32(Encoding.UTF8.GetString(bytes, this.SizeHeader + i * jump + this.SizePosition, this.SizeLength), 16);
                }

                this.ContentBytes = File.ReadAllBytes(dat);
            }
            else 
            {
                // Streaming mode parses only the header now and reads each record's fields from
                // disk on every Read.
                IndexStream = new StreamReader(ind);
                var header = new byte[8];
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
                if (length == 0)
                {
                    return null;
                }
                posItem = m_posItem[id];
                bytes = new byte[length];
                for (int i =0; i < length; i++)
                {
                    bytes[i] = ContentBytes[posItem + i];
                }
            }
            else
            {
                bytes = new byte[this.SizeLength];
                // Seeks past the position field to read the length first; a zero length then
                // returns null without touching the content file.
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
                // The position field is an absolute byte offset into the content file.
                ContentStream.BaseStream.Seek(posItem, SeekOrigin.Begin);
                ContentStream.BaseStream.Read(bytes, 0, length);

            }
            
            for (int i = 0; i < bytes.Length; i++)
            {
                // Subtracts 89 plus the byte index; e.g. 150 at index 1 becomes 60, and 50 at
                // index 0 gives -39, which the byte cast wraps to 217.
                bytes[i] = (byte)((bytes[i] - 89 - i) % 256);
            }

            return Encoding.UTF8.GetString(bytes);
        }

        public void Dispose()
        {
            // Either stream may be null when the reader was created in memory.
            IndexStream?.Dispose();
            ContentStream?.Dispose();
        }
    }
}
