/*
 * A modal dialog for keying a tare. It has a text box that accepts only digits, control keys and
 * one decimal separator of the current culture, a three-column grid of key buttons that append to
 * that text, and buttons to accept, cancel or clear the tare. The caller reads TareValue and
 * ClearTare after ShowDialog returns OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EVTADOR.VIRTUi.UI
{
    /// <summary>
    /// Numeric keypad for entering a keyed tare in the scale's units, or clearing the tare.
    /// </summary>
    public class Keypad : Form
    {
        private readonly TextBox tareValue = new TextBox();
        private bool m_clearTare;

        public Keypad(string units)
        {
            Text = "Keyed Tare";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(196, 290);
            KeyPreview = true;

            tareValue.SetBounds(8, 8, 132, 24);
            tareValue.TextAlign = HorizontalAlignment.Right;
            tareValue.Font = new Font("Courier New", 12F);
            // Typed characters pass the same test as the key buttons. Control characters get
            // through so Backspace still works, and a second separator is refused because
            // IsDecimalPoint turns false once the text holds one.
            tareValue.KeyPress += (sender, e) => e.Handled = !char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && !IsDecimalPoint(e.KeyChar);
            Controls.Add(tareValue);
            Controls.Add(new Label { Text = units, Bounds = new Rectangle(144, 12, 44, 20) });

            string[] keys = { "7", "8", "9", "4", "5", "6", "1", "2", "3", "0", CultureDecimalPoint, "C" };
            for (int i = 0; i < keys.Length; i++)
            {
                // Keys go row by row in three columns. For example, key 10 (the separator) has
                // column 10 % 3 = 1 and row 10 / 3 = 3, so it sits at x = 8 + 62 = 70 and y = 40 +
                // 3 * 44 = 172.
                Button key = new Button { Text = keys[i], Bounds = new Rectangle(8 + (i % 3) * 62, 40 + (i / 3) * 44, 56, 38) };
                key.Click += Key_Click;
                Controls.Add(key);
            }

            Button clearTare = new Button { Text = "Clear Tare", Bounds = new Rectangle(8, 220, 180, 28) };
            clearTare.Click += (sender, e) =>
            {
                // Sets the text to 0 as well as the flag, so a caller that reads only TareValue
                // also gets zero; setting DialogResult closes the modal dialog.
                m_clearTare = true;
                tareValue.Text = "0";
                DialogResult = DialogResult.OK;
            };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(8, 254, 87, 28) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(101, 254, 87, 28) };
            Controls.AddRange(new Control[] { clearTare, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// The tare entered, as text in the current culture.
        /// </summary>
        public string TareValue
        {
            get { return tareValue.Text; }
        }

        /// <summary>
        /// True when the user chose to clear the tare instead of keying one.
        /// </summary>
        public bool ClearTare
        {
            get { return m_clearTare; }
        }

        private static string CultureDecimalPoint
        {
            get { return System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator; }
        }

        private bool IsDecimalPoint(char c)
        {
            // Compared as strings because the culture gives its separator as a string rather than
            // a char.
            return c.ToString() == CultureDecimalPoint && !tareValue.Text.Contains(CultureDecimalPoint);
        }

        private void Key_Click(object sender, EventArgs e)
        {
            string key = ((Button)sender).Text;
            // C empties the text. Any other key is appended only if it is a digit or an allowed
            // separator, so a second separator press is dropped.
            if (key == "C")
                tareValue.Text = string.Empty;
            else if (char.IsDigit(key[0]) || IsDecimalPoint(key[0]))
                tareValue.Text += key;
        }
    }
}
