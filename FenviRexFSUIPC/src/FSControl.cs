using System;

namespace FenviRex.FSUIPC
{
    /// <summary>
    /// An FS control and its parameter, sent by writing 8 bytes to offset 0x3110: the control
    /// number first, then the parameter, both 32-bit little-endian.
    /// </summary>
    internal class FSControl
    {
        public FSControl(ControlID id, int param)
        {
            ID = id;
            Parameter = param;
        }

        public ControlID ID { get; }

        public int Parameter { get; }

        public byte[] ToBytes()
        {
            byte[] data = new byte[8];
            Buffer.BlockCopy(BitConverter.GetBytes((int)ID), 0, data, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(Parameter), 0, data, 4, 4);
            return data;
        }
    }
}
