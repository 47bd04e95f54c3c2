namespace FenviRex
{
    /// <summary>
    /// A departure and arrival airport pair.
    /// </summary>
    public interface RoutePair
    {
        Airport AirportD { get; }

        Airport AirportA { get; }
    }
}
