using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FenviRex {
   /// <summary>
   /// RichTextBox that appends coloured, optionally timestamped lines and can drop the oldest lines
   /// beyond MaximumLines.
   /// </summary>
   public class BoundedRichTextBox : RichTextBox {
      private const Int32 WM_VSCROLL = 0x0115;
      private readonly IntPtr SB_PAGEBOTTOM = new IntPtr(7);
      private readonly object _lock = new object();

      private Int32 _maxLines;

      [DllImport("user32.dll", CharSet = CharSet.Auto)]
      public static extern IntPtr SendMessage(IntPtr hwnd, UInt32 msg, IntPtr wparam, IntPtr lparam);

      [System.ComponentModel.Description("The maximum number of lines to display.")]
      [System.ComponentModel.DefaultValue(0)]
      public Int32 MaximumLines {
         get { return _maxLines; }
         // Negative values become 0, which turns trimming off.
         set { _maxLines = Math.Max(0, value); }
      }

      [System.ComponentModel.Description("Whether the text will be automatically trimmed.")]
      [System.ComponentModel.DefaultValue(false)]
      public Boolean AutoTrim { get; set; }

      public void AddText(String msg, Color c, Boolean showTimestamp, Boolean freeze) {
         String prefix = String.Empty;

         // Appending to a disposed control is silently skipped.
         if (IsDisposed) { return; }

         if (showTimestamp) {
            prefix = $"[{DateTime.Now.ToString("HH:mm:ss")}] ";
         }

         lock (_lock) {
            // Moving the caret to the end makes the insert an append in colour c.
            SelectionStart = Text.Length;
            SelectionLength = 0;
            SelectionColor = c;

            // The newline goes before each entry except the first, so the box never starts with a
            // blank line.
            if (SelectionStart > 0) {
               SelectedText = "\n" + prefix + msg;
            } else {
               SelectedText = prefix + msg;
            }

            if (!freeze) {
               // Attempts to scroll to the bottom, but
               // it doesn't always do it.
               SendMessage(Handle, WM_VSCROLL, SB_PAGEBOTTOM, IntPtr.Zero);
            }

            // need to reset the starting and length, so that the
            // next time we add text the color is the default color
            SelectionLength = 0;

            if (AutoTrim) {
               Trim();
            }
         }
      }

      public Boolean Trim() {
         lock (_lock) {
            String[] lines = Lines;
            Int32 numLines = lines.Length;

            // We want to only trim if we are greater than the maximum and
            // 10% more than the maximum as RTF streaming is somewhat expensive
            if (_maxLines == 0 || numLines < (_maxLines * 1.10)) {
               // With MaximumLines 100, trimming starts at 110 lines and cuts back to 100.
               return false;
            }

            // Work happens on a scratch copy, and removing a selection inside the RTF keeps the
            // remaining lines' colours.
            RichTextBox _scratch = new RichTextBox {
               Rtf         = Rtf,
               SelectionStart = 0
            };

            for (Int32 idx = 0; idx < (numLines - _maxLines); idx++) {
               // The +1 covers each line's newline: removing "ab" and "c" selects 5 characters.
               _scratch.SelectionLength += lines[idx].Length + 1;
            }

            _scratch.SelectedText = String.Empty;

            Clear();
            Rtf = _scratch.Rtf;

            // Scroll the text to the bottom...
            SelectionStart  = Text.Length;
            SelectionLength = 0;
            SendMessage(Handle, WM_VSCROLL, SB_PAGEBOTTOM, IntPtr.Zero);
         }

         return true;
      }
   }
}
