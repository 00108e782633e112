using System.Windows.Forms;

namespace EVTADOR.VIRTUi.UI
{
    /// <summary>
    /// Defines the behaviors for a VIRTUi dialog box.
    /// </summary>
    public interface IDialog
    {
        /// <summary>
        /// Shows the dialog box.
        /// </summary>
        /// <param name="parent">The parent window.</param>
        /// <returns>The dialog result.</returns>
        DialogResult ShowDialog(System.Windows.Forms.IWin32Window parent);

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IDialog"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        bool Visible
        {
            // Matches the Windows Forms members of the same names, so a Form can implement this
            // interface with no extra code.
            get;
            set;
        }

        /// <summary>
        /// Refreshes this window.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Closes this window.
        /// </summary>
        void Close();

        /// <summary>
        /// Disposes this window.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Hides this window.
        /// </summary>
        void Hide();

        /// <summary>
        /// Shows this window.
        /// </summary>
        void Show();
    }
}
