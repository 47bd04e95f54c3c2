using System;
using System.Text;

namespace FenviRex.FSUIPC
{
    /// <summary>
    /// A gauge local variable reached through FSUIPC. The request writes EncodedOffsetSize to
    /// 0x0D7C and EncodedName to 0x0D80; the value is then read from (or was written to) Offset in
    /// the user area. A name starting with ':' is read, one starting with '::' is written.
    /// </summary>
    internal class LVAR
    {
        private const int MAX_NAME = 40;

        public LVAR(string name, int offset, int size, bool integer)
        {
            Name = name;
            Offset = offset;
            Size = size;
            IsInteger = integer;
        }

        public string Name { get; }

        public int Offset { get; }

        public int Size { get; }

        public bool IsInteger { get; }

        /// <summary>
        /// ASCII name with a terminating NUL, at most 40 bytes.
        /// </summary>
        public byte[] EncodedName
        {
            get
            {
                string s = (Name.Length > MAX_NAME - 1) ? Name.Substring(0, MAX_NAME - 1) : Name;
                return Encoding.ASCII.GetBytes(s + "\0");
            }
        }

        /// <summary>
        /// The offset in the low word and the value format in the high word: 0 = 64-bit float,
        /// 1 = 32-bit float, 2 = 32-bit integer, 3 = 16-bit integer, 4 = 8-bit integer.
        /// </summary>
        public int EncodedOffsetSize
        {
            get
            {
                int format;
                if (!IsInteger)
                    format = (Size == 4) ? 1 : 0;
                else if (Size == 1)
                    format = 4;
                else if (Size == 2)
                    format = 3;
                else
                    format = 2;

                return (format << 16) | (Offset & 0xFFFF);
            }
        }
    }
}
