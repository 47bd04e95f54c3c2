// Stand-in for the third-party Fusionbird FusionToolkit track bar control used by the settings
// dialog (frmConfig). Only the plain TrackBar behaviour the dialog uses is needed, so this is a
// TrackBar subclass with the same namespace and type name; it is compiled into FenviRex.exe.
using System.Windows.Forms;

namespace Fusionbird.FusionToolkit.FusionTrackBar
{
    /// <summary>
    /// A track bar. The original control only draws itself differently; every member the dialog
    /// sets (Minimum, Maximum, Value, TickFrequency, SmallChange, LargeChange, ValueChanged ...) is
    /// a TrackBar member.
    /// </summary>
    public class FusionTrackBar : TrackBar
    {
    }
}
