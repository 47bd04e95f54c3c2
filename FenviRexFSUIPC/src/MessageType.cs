namespace FenviRex.FSUIPC
{
    /// <summary>
    /// Kind of a message passed on by the vPilot plug-in.
    /// </summary>
    internal enum MessageType
    {
        Text = 0,
        System = 1
    }
}
