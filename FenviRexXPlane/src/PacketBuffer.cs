using System;
using System.IO;

namespace FenviRex.XPlane
{
    /// <summary>
    /// A byte buffer of fixed capacity that received data is appended to and whole packets are
    /// taken from the front of.
    /// </summary>
    class PacketBuffer : MemoryStream
    {
        internal PacketBuffer(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Appends data at the end. Data beyond Capacity is refused rather than growing the buffer.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (this.Length + count > this.Capacity)
                throw new InternalBufferOverflowException(string.Format("Packet buffer full - {0}+{1}, capacity={2}", this.Length, count, this.Capacity));

            this.Position = this.Length;
            base.Write(buffer, offset, count);
        }

        /// <summary>
        /// Returns the 4-byte little-endian Int32 at ofs.
        /// </summary>
        public int GetAt(int ofs)
        {
            if (ofs < 0 || ofs + 4 > this.Length)
                throw new IndexOutOfRangeException(string.Format("Requested={0}+4, size={1}", ofs, this.Length));

            byte[] buf = GetBuffer();
            return buf[ofs] | (buf[ofs + 1] << 8) | (buf[ofs + 2] << 16) | (buf[ofs + 3] << 24);
        }

        /// <summary>
        /// Copies count bytes from start and removes them, moving the bytes after them forward.
        /// </summary>
        public byte[] GetData(int start, int count)
        {
            byte[] data = new byte[count];
            byte[] buf = GetBuffer();
            Buffer.BlockCopy(buf, start, data, 0, count);

            int tail = (int)this.Length - (start + count);
            Buffer.BlockCopy(buf, start + count, buf, start, tail);
            SetLength(start + tail);
            this.Position = this.Length;
            return data;
        }
    }
}
