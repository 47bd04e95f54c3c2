namespace FenviRex
{
    /// <summary>
    /// Result of the start-up network check. Unknown until the check runs; a later successful
    /// server request turns Unknown into Validated.
    /// </summary>
    public enum NetworkStatus
    {
        Unknown, NoConnection, V4Only, Success, Unavailable, Validated
    }

    /// <summary>
    /// Account status carried in the client key.
    /// </summary>
    public enum UserStatus : byte
    {
        Unknown, Activated, Expired, LIMITED
    }

    /// <summary>
    /// Online network a flight is flown on. None means no choice has been made yet.
    /// </summary>
    public enum OnlineNetwork
    {
        None, Offline, VATSIM, IVAO
    }

    /// <summary>
    /// What a pause timer waits for; the numeric value is saved with the flight.
    /// </summary>
    public enum PauseAt : byte
    {
        DistanceToDestination, Time, TimeToDestination
    }

    /// <summary>
    /// Flight rules.
    /// </summary>
    public enum FlightType
    {
        IFR, VFR
    }

    /// <summary>
    /// ActiveSky versions, oldest first, so newer versions compare greater.
    /// </summary>
    public enum ActiveSkyVersion
    {
        None, ASNext, AS2016, ASP3D
    }

    /// <summary>
    /// HTTP request methods.
    /// </summary>
    public enum URLMethod
    {
        GET, POST
    }

    /// <summary>
    /// Which program updates to look for.
    /// </summary>
    public enum UpdateChannel
    {
        Release, Beta
    }

    /// <summary>
    /// Server environment; Beta uses the development client key file.
    /// </summary>
    public enum DynamicConfig
    {
        Beta, Release
    }

    /// <summary>
    /// Kind of weather report.
    /// </summary>
    public enum WeatherDataType
    {
        METAR, TAF
    }
}
