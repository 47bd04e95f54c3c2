namespace FenviRex
{
    /// <summary>
    /// The segments of the main window's status bar, by index.
    /// </summary>
    public enum StatusSegments
    {
        Status = 0, Phase = 1, Position = 2, FlightTime = 3
    }
}
