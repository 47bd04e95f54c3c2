using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace FenviRex
{
    /// <summary>
    /// A text box that takes only digits, and a number no larger than Maximum.
    /// </summary>
    public class NumberBox : TextBox
    {
        /// <summary>The largest number accepted.</summary>
        [DefaultValue(int.MaxValue)]
        public int Maximum { get; set; } = int.MaxValue;

        /// <summary>The number typed, or 0 if the box is empty.</summary>
        [Browsable(false)]
        public int Value
        {
            get { return int.TryParse(Text, out int v) ? v : 0; }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Control characters (backspace, copy, paste ...) pass; anything else must be a digit.
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
                e.Handled = true;

            base.OnKeyPress(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Pasted or assigned text: drop the non-digits and cap the number at Maximum.
            string digits = string.Empty;
            foreach (char c in Text)
            {
                if (char.IsDigit(c)) digits += c;
            }

            if (digits.Length > 0 && (!long.TryParse(digits, out long v) || v > Maximum))
                digits = Maximum.ToString();

            if (digits != Text)
            {
                int pos = SelectionStart;
                Text = digits;
                SelectionStart = Math.Min(pos, Text.Length);
                return;
            }

            base.OnTextChanged(e);
        }
    }
}
