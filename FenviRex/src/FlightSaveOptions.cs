namespace FenviRex
{
    /// <summary>
    /// How a flight save runs: whether the simulator saves its own flight too, and whether the
    /// save was started automatically.
    /// </summary>
    public class FlightSaveOptions
    {
        public bool SaveInSim { get; set; }

        public bool IsAuto { get; set; }
    }
}
