using System.Collections.Generic;

namespace FenviRex
{
    /// <summary>
    /// Reads one flight plan file format.
    /// </summary>
    public interface FlightPlanReader
    {
        /// <summary>
        /// The file to read.
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        /// The open dialog filter, such as "Name (*.ext)|*.ext".
        /// </summary>
        string FileFilter { get; }

        /// <summary>
        /// The file extension, without the dot.
        /// </summary>
        string Extension { get; }

        /// <summary>
        /// The simulators that use this format.
        /// </summary>
        ICollection<SimVersion> Simulators { get; }

        /// <summary>
        /// Reads the file; null if it is not in this format.
        /// </summary>
        FlightPlan Open();
    }
}
