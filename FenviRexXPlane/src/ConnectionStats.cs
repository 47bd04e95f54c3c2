using System;

namespace FenviRex.XPlane
{
    /// <summary>
    /// Byte and message counts of one bridge connection.
    /// </summary>
    class ConnectionStats
    {
        public long BytesIn { get; set; }
        public long BytesOut { get; set; }
        public long MessagesOut { get; set; }
    }
}
