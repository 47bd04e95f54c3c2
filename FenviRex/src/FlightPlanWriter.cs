using System.Collections.Generic;

namespace FenviRex
{
    /// <summary>
    /// Writes one flight plan file format.
    /// </summary>
    public interface FlightPlanWriter
    {
        /// <summary>
        /// The file to write.
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        /// The save dialog filter, such as "Name (*.ext)|*.ext".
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
        /// Writes the route to the file.
        /// </summary>
        void Save(FlightRoute rt);
    }
}
