using System.Collections.Generic;
using System.Diagnostics;

namespace FenviRex {
    /// <summary>
    /// A named timer that totals the time of repeated tasks, in ticks.
    /// </summary>
    public class TaskTimer {
        private static readonly IDictionary<string, TaskTimer> _timers = new SortedDictionary<string, TaskTimer>();
        private readonly Stopwatch _sw = new Stopwatch();

        /// <summary>
        /// Returns the timer of that name, made on first use; name parts are joined with dots.
        /// </summary>
        public static TaskTimer Register(params string[] id) {
            string name = string.Join(".", id);
            lock (_timers) {
                if (!_timers.TryGetValue(name, out TaskTimer tt)) {
                    tt = new TaskTimer();
                    _timers.Add(name, tt);
                }
                return tt;
            }
        }

        public static IEnumerable<string> TimerIDs {
            get { lock (_timers) { return new List<string>(_timers.Keys); } }
        }

        public ulong Count { get; private set; }
        public long Total { get; private set; }
        public long Minimum { get; private set; }
        public long Maximum { get; private set; }
        public double Average => Count == 0 ? 0 : Total * 1.0 / Count;
        public long Last { get; private set; }
        public long Elapsed => _sw.Elapsed.Ticks;
        public bool IsRunning => _sw.IsRunning;

        /// <summary>
        /// Converts ticks to milliseconds.
        /// </summary>
        public static double ToMillis(long ticks) => ticks / 10000.0;

        public void Start() {
            _sw.Restart();
        }

        /// <summary>
        /// Stops the timer, adds the run to the totals and returns its length in ticks.
        /// </summary>
        public long Stop() {
            _sw.Stop();
            long t = _sw.Elapsed.Ticks;
            lock (this) {
                Minimum = (Count == 0) ? t : System.Math.Min(Minimum, t);
                Maximum = System.Math.Max(Maximum, t);
                Total += t;
                Count++;
                Last = t;
            }
            return t;
        }

        public void Reset() {
            lock (this) {
                Count = 0;
                Total = Minimum = Maximum = 0;
            }
        }
    }
}
