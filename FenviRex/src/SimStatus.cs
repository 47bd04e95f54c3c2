namespace FenviRex
{
    /// <summary>
    /// What the simulator choice dialog knows about one simulator: whether it is installed on this
    /// machine and whether a loaded Bridge supports it. Kept in each radio button's Tag.
    /// </summary>
    public class SimStatus
    {
        public SimStatus(SimVersion version, bool installed, bool supported)
        {
            Version = version;
            Installed = installed;
            Supported = supported;
        }

        /// <summary>The simulator this row stands for.</summary>
        public SimVersion Version { get; }

        /// <summary>True if the simulator was found installed on this machine.</summary>
        public bool Installed { get; }

        /// <summary>True if a loaded Bridge supports the simulator.</summary>
        public bool Supported { get; }
    }
}
