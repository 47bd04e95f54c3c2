using System;

namespace FenviRex.FSUIPC
{
    /// <summary>
    /// Prepar3D state flags read from offset 0x3402. Bits 0-3 are SimDirector, SimDirector
    /// editor, playback and replay.
    /// </summary>
    [Flags]
    internal enum PDKFlag : ushort
    {
        None = 0,
        SimDirector = 0x0001,
        SimDirectorEditor = 0x0002,
        Playback = 0x0004,
        Replay = 0x0008,
        Pause = 0x0010,
        FreezePosition = 0x0020,
        FreezeAttitude = 0x0040,
        FreezeAltitude = 0x0080,
        FreezeLatLon = 0x0100,
        Slew = 0x0200,
        Crash = 0x0400
    }
}
