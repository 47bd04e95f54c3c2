namespace FenviRex
{
    /// <summary>
    /// Checks the server for something newer than what is installed.
    /// </summary>
    public interface UpdateChecker
    {
        /// <summary>
        /// Asks the server; true if an update is available.
        /// </summary>
        bool CheckForUpdate();

        /// <summary>
        /// The result of the last check.
        /// </summary>
        bool LastCheck { get; }
    }
}
