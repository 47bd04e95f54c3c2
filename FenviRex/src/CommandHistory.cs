using System.Collections.Generic;

namespace FenviRex
{
    /// <summary>
    /// The commands typed in the command box, walked back and forth with Shift+Up and Shift+Down.
    /// Index runs from 0 (the oldest command) to Count, which stands for the empty new line after
    /// the newest command.
    /// </summary>
    public class CommandHistory
    {
        private readonly List<string> _cmds = new List<string>();
        private int _idx;

        /// <summary>The most commands kept; the oldest are dropped first.</summary>
        public int MaxSize { get; set; } = 256;

        /// <summary>Number of commands kept.</summary>
        public int Count => _cmds.Count;

        /// <summary>Adds a command and moves to the new line after it.</summary>
        public void Add(string cmd)
        {
            if (string.IsNullOrEmpty(cmd)) return;
            _cmds.Add(cmd);
            while (_cmds.Count > System.Math.Max(1, MaxSize))
                _cmds.RemoveAt(0);

            _idx = _cmds.Count;
        }

        /// <summary>True at the oldest command (or with no history), so there is nothing earlier.</summary>
        public bool AtStart => _idx <= 0;

        /// <summary>True on the new line after the newest command, so there is nothing later.</summary>
        public bool AtEnd => _idx >= _cmds.Count;

        /// <summary>The position in the history, kept between 0 and Count.</summary>
        public int Index
        {
            get { return _idx; }
            set { _idx = System.Math.Max(0, System.Math.Min(_cmds.Count, value)); }
        }

        /// <summary>The command at Index; empty on the new line.</summary>
        public string Current => (_idx < _cmds.Count) ? _cmds[_idx] : string.Empty;
    }
}
