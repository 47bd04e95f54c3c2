/*
 * Parses a binary message received from the plugin by reading typed values out of a private copy
 * of its bytes. A cursor starts just past the fixed header, and each read without an offset
 * consumes that value's width from it, so callers must read fields in exactly the order they were
 * written. Passing an explicit offset reads in place and leaves the cursor alone. Reads may not go
 * past the start of the footer, and values are decoded with BitConverter in host byte order.
 */
using System;
using System.Text;

namespace FenviRex.XPlane
{
    internal class PluginMessageReader
    {
        /// <summary>
        /// Private copy, so later changes to the caller's array do not affect parsing.
        /// </summary>
        private readonly byte[] _data;
        /// <summary>
        /// Index of the first footer byte; for a 20-byte message this is 18, and no read may extend
        /// past it.
        /// </summary>
        private readonly int _maxOffset;
        private int _ofs = XPMessage.HEADER_SIZE;

        public PluginMessageReader(byte[] msg)
        {
            _data = new byte[msg.Length];
            Buffer.BlockCopy(msg, 0, _data, 0, msg.Length);
            _maxOffset = _data.Length - XPMessage.FOOTER_SIZE;
        }

        public void Seek(int ofs) { _ofs = Math.Max(0, ofs); }
        public void Reset() { _ofs = 0; }

        /// <summary>
        /// True once the cursor reaches the footer, which lets callers detect optional trailing
        /// fields.
        /// </summary>
        public bool EndOfMessage { get { return _ofs >= _maxOffset; } }

        /// <summary>Calculate the position of the current element.</summary>
        /// <param name="requestedOfs">Optional value that correspond to the element's offset.</param>
        /// <param name="requestedSize">Length of the expected element in bytes.</param>
        private int calculateOffset(int requestedOfs, int requestedSize)
        {
            // An offset of -1 selects the cursor and advances it by the size; any other value is
            // an absolute position. Example: with the cursor at 12, ReadInt() returns bytes 12–15
            // and leaves the cursor at 16.
            int tmpOfs = (requestedOfs != -1) ? requestedOfs : _ofs;
            if (requestedOfs == -1)
                _ofs += requestedSize;
            if (tmpOfs + requestedSize > _maxOffset)
                throw new IndexOutOfRangeException(string.Format("Requested={0}+{1}, size={2}", tmpOfs, requestedSize, _data.Length));
            return tmpOfs;
        }

        /// <summary>
        /// Only a byte of exactly 1 reads as true; 0, 2 and every other value read as false.
        /// </summary>
        public bool ReadBoolean(int ofs = -1) { return (ReadByte(ofs) == 1); }
        public byte ReadByte(int ofs = -1)
        {
            int tmpOfs = calculateOffset(ofs, 1);
            return _data[tmpOfs];
        }

        public short ReadShort(int ofs = -1)
        {
            int tmpOfs = calculateOffset(ofs, 2);
            return BitConverter.ToInt16(_data, tmpOfs);
        }

        public ushort ReadUShort(int ofs = -1)
        {
            int tmpOfs = calculateOffset(ofs, 2);
            return BitConverter.ToUInt16(_data, tmpOfs);
        }
        public int ReadInt(int ofs = -1)
        {
            int tmpOfs = calculateOffset(ofs, 4);
            return BitConverter.ToInt32(_data, tmpOfs);
        }
        public uint ReadUInt(int ofs = -1)
        {
            int tmpOfs = calculateOffset(ofs, 4);
            return BitConverter.ToUInt32(_data, tmpOfs);
        }
        public long ReadLong(int ofs = -1)
        {
            int tmpOfs = calculateOffset(ofs, 8);
            return BitConverter.ToInt64(_data, tmpOfs);
        }
        public float ReadFloat(int ofs = -1)
        {
            int tmpOfs = calculateOffset(ofs, 4);
            return BitConverter.ToSingle(_data, tmpOfs);
        }

        public double ReadDouble(int ofs = -1)
        {
            int tmpOfs = calculateOffset(ofs, 8);
            return BitConverter.ToDouble(_data, tmpOfs);
        }

        public string ReadString()
        {
            StringBuilder sb = new StringBuilder(32);
            // Strings arrive as a 4-byte length, that many bytes, then a NUL; each byte becomes
            // one char, so multi-byte UTF-8 sequences are not combined.
            int msgLen = ReadInt();
            if (_ofs + msgLen > _data.Length)
                throw new IndexOutOfRangeException(string.Format("Requested={0}+{1}, size={2}", _ofs, msgLen, _data.Length));

            // build string
            for (int i = 0; i < msgLen; i++)
                sb.Append(Convert.ToChar(_data[_ofs + i]));
            // check if we have a terminating 0
            if (_data[_ofs + msgLen] != 0x00)
                throw new InvalidOperationException(string.Format("No trailing null at offset {0}", msgLen + 1));
            // Skips the text and its terminator, so a length of 5 moves the cursor 6 bytes.
            _ofs += msgLen + 1;
            return sb.ToString();
        }
    }
}
