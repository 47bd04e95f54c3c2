using System.Collections.Generic;

namespace FenviRex.FSUIPC
{
    /// <summary>
    /// Latched cockpit button states, kept across position reads.
    /// </summary>
    internal class ButtonStates
    {
        private readonly HashSet<string> _set = new HashSet<string>();

        public bool IsSet(string key)
        {
            return _set.Contains(key);
        }

        /// <summary>
        /// When value is true, latches key and clears keysToClear. Returns true only when key was
        /// not already latched.
        /// </summary>
        public bool Toggle(string key, bool value, params string[] keysToClear)
        {
            if (!value)
                return false;

            bool changed = _set.Add(key);
            foreach (string k in keysToClear)
                _set.Remove(k);

            return changed;
        }

        public void Clear()
        {
            _set.Clear();
        }

        public void Clear(string key)
        {
            _set.Remove(key);
        }
    }
}
