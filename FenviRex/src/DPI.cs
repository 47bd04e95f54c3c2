using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FenviRex
{
    /// <summary>
    /// How far DPI.Adjust may grow a control's font: Normal keeps it as designed, Double lets it
    /// follow the screen's DPI up to twice the designed size.
    /// </summary>
    /// <remarks>Inside a Form a bare <c>Scale</c> names Control.Scale, so callers there write
    /// <c>FenviRex.Scale</c>.</remarks>
    public enum Scale
    {
        Normal, Double
    }

    /// <summary>
    /// High-DPI helpers for the forms.
    /// </summary>
    public static class DPI
    {
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        /// <summary>The designed DPI of every form.</summary>
        private const float BaseDPI = 96F;

        /// <summary>
        /// Tells Windows that the program scales itself, so it is not bitmap-stretched on high-DPI
        /// screens. Other systems have nothing to set.
        /// </summary>
        public static void SetDPIAware()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;
            try
            {
                SetProcessDPIAware();
            }
            catch (Exception)
            {
                // Older Windows without the call: nothing to do.
            }
        }

        /// <summary>The screen's DPI divided by the designed DPI (1 at 96 DPI).</summary>
        public static float Factor
        {
            get
            {
                try
                {
                    using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                        return Math.Max(1F, g.DpiX / BaseDPI);
                }
                catch (Exception)
                {
                    return 1F;
                }
            }
        }

        /// <summary>
        /// Scales a control for the screen's DPI, no further than the scale allows.
        /// </summary>
        /// <param name="c">The control.</param>
        /// <param name="max">How far the control may grow.</param>
        /// <param name="font">True to grow the control's font (its children using the same font
        /// follow it); false to grow the control's size.</param>
        public static void Adjust(Control c, Scale max, bool font)
        {
            if (c == null) return;
            float factor = Math.Min(Factor, (max == Scale.Double) ? 2F : 1F);
            if (factor <= 1.01F) return;

            if (font)
            {
                Font f = c.Font;
                c.Font = new Font(f.FontFamily, f.Size * factor, f.Style, f.Unit);
            }
            else
                c.Scale(new SizeF(factor, factor));
        }

        /// <summary>
        /// Sets a form's border. At high DPI a fixed border is made sizable, so a layout that grew
        /// with its fonts is not cut off.
        /// </summary>
        public static void SetFormBorder(Form f, FormBorderStyle style)
        {
            if (f == null) return;
            if (Factor > 1.01F && style == FormBorderStyle.FixedDialog) style = FormBorderStyle.Sizable;
            else if (Factor > 1.01F && style == FormBorderStyle.FixedToolWindow) style = FormBorderStyle.SizableToolWindow;
            f.FormBorderStyle = style;
        }
    }
}
