using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;

namespace FenviRex.Properties
{
    /// <summary>
    /// Strongly typed access to the program's resources (Properties/Resources.resx), in the form
    /// the resource designer writes.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal Resources()
        {
        }

        /// <summary>The resource manager of this class's resources.</summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("FenviRex.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>The culture looked up; null for the current UI culture.</summary>
        internal static CultureInfo Culture { get; set; }

        internal static Icon appIcon => (Icon)ResourceManager.GetObject("appIcon", Culture);
        internal static Icon iconError => (Icon)ResourceManager.GetObject("iconError", Culture);
        internal static Bitmap box_fsx => (Bitmap)ResourceManager.GetObject("box_fsx", Culture);
        internal static Bitmap box_p3d => (Bitmap)ResourceManager.GetObject("box_p3d", Culture);
        internal static Bitmap box_p3dv4 => (Bitmap)ResourceManager.GetObject("box_p3dv4", Culture);
        internal static Bitmap box_fs2004 => (Bitmap)ResourceManager.GetObject("box_fs2004", Culture);
        internal static Bitmap box_xp10 => (Bitmap)ResourceManager.GetObject("box_xp10", Culture);
        internal static Bitmap box_xp11 => (Bitmap)ResourceManager.GetObject("box_xp11", Culture);
        internal static Bitmap box_fs2020 => (Bitmap)ResourceManager.GetObject("box_fs2020", Culture);
        internal static UnmanagedMemoryStream notify_start => ResourceManager.GetStream("notify_start", Culture);

        /// <summary>The product name used in the User-Agent, "fenviRex".</summary>
        internal static string str102 => ResourceManager.GetString("str102", Culture);
    }
}
