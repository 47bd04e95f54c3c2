using System.Collections.Generic;

namespace FenviRex
{
    /// <summary>
    /// The positions recorded during a flight, kept in the order recorded until the flight is
    /// filed or saved. The update loop adds while other threads read, so every member locks.
    /// </summary>
    public class OfflinePositionData
    {
        private readonly Queue<PositionData> _queue = new Queue<PositionData>();

        public void AddPosition(PositionData pd)
        {
            if (pd == null)
                return;

            lock (_queue)
            {
                _queue.Enqueue(pd);
            }
        }

        public void Clear()
        {
            lock (_queue)
            {
                _queue.Clear();
            }
        }

        public int Size
        {
            get
            {
                lock (_queue)
                {
                    return _queue.Count;
                }
            }
        }

        public bool HasData
        {
            get { return Size > 0; }
        }

        /// <summary>
        /// A copy of the recorded positions, oldest first.
        /// </summary>
        public IEnumerable<PositionData> Queue
        {
            get
            {
                lock (_queue)
                {
                    return _queue.ToArray();
                }
            }
        }
    }
}
