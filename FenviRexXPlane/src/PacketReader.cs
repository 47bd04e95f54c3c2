/*
 * Accumulates incoming bytes and splits them into framed packets, each a fixed-size header, a
 * payload whose size is read from the header at SizeOffset, and a fixed-size footer. Callers
 * append bytes with Write, then call GetPacket (or check HasCompletePacket first) until it returns
 * null. Reset drops whatever is buffered.
 */
using System;

namespace FenviRex.XPlane
{
    class PacketReader : IDisposable
    {
        private readonly PacketBuffer _buffer = new PacketBuffer(4096 * 4);

        internal PacketReader(int hdrSize, int footerSize, int payloadSizeOffset)
        {
            this.SizeOffset = payloadSizeOffset;
            this.HeaderSize = hdrSize;
            this.FooterSize = footerSize;
        }

        public int SizeOffset { get; private set; }

        public int HeaderSize { get; private set; }

        public int FooterSize { get; private set; }

        public long Length { get { return _buffer.Length; } }

        public long Position { get { return _buffer.Position; } }

        public int Capacity { get { return _buffer.Capacity; } }

        /// <summary>
        /// Gets whether there is at least one byte in the buffer.
        /// </summary>
        public bool HasBufferedData { get { return _buffer.Length > 0; } }

        public bool HasCompletePacket
        {
            get
            {
                // The payload size is not read until at least a whole header has arrived.
                if (_buffer.Length < this.HeaderSize) { return false; }
                // No size check is done here, so this can be true for a packet that GetPacket then
                // rejects.
                int pktSize = _buffer.GetAt(this.SizeOffset);
                // Example: header 4, footer 2, size value 10 needs at least 16 buffered bytes.
                return _buffer.Length >= (pktSize + this.HeaderSize + this.FooterSize);
            }
        }

        public byte[] GetPacket()
        {
            if (_buffer.Length < this.HeaderSize) { return null; }
            int pktSize = _buffer.GetAt(this.SizeOffset);
            // The returned packet includes header and footer, not just the payload.
            int totalSize = pktSize + this.HeaderSize + this.FooterSize;

            if (_buffer.Length < totalSize)
            {
                // Not enough data yet
                return null;
            }
            else if ((pktSize < 1) || (pktSize > _buffer.Capacity))
            {
                // corrupt data
                var hdr = new byte[12];
                // Copies up to 12 leading bytes for the message; with fewer buffered, the rest
                // stay zero.
                System.Buffer.BlockCopy(_buffer.GetBuffer(), 0, hdr, 0, (int)Math.Min(hdr.Length, _buffer.Length));
                throw new InvalidOperationException(string.Format("Invalid Packet Size - {0}, buffer = {1}/{2}, header = {3}", pktSize, _buffer.Length, _buffer.Capacity, BitConverter.ToString(hdr)));
            }
            else
            {
                // Get packet and pop bytes from buffer.
                return _buffer.GetData(0, totalSize);
            }
        }

        public void Reset()
        {
            // Needed after GetPacket throws, since the exception leaves the bad bytes at the front
            // of the buffer to be read again.
            _buffer.SetLength(0);
        }

        public void Write(byte[] data, int start, int length)
        {
            _buffer.Write(data, start, length);
        }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // dispose managed state (managed objects).
                    _buffer.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
