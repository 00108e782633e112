using System.Drawing;
using System.Windows.Forms;

namespace EVTADOR.Windows.Forms
{
	/// <summary>
	/// A fixed dialog with a close button; derived dialogs place the button and may change what a
	/// click on it does.
	/// </summary>
	public class DialogBase : Form
	{
		protected Button closeButton;

		public DialogBase()
		{
			closeButton = new Button();
			closeButton.Name = "closeButton";
			closeButton.Size = new Size(88, 32);
			closeButton.Text = "&Close";
			closeButton.Click += (sender, e) => OnCloseButtonClick();
			Controls.Add(closeButton);

			Font = new Font("Tahoma", 8.25F);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// Runs when the close button is clicked; closes the dialog.
		/// </summary>
		protected virtual void OnCloseButtonClick()
		{
			Close();
		}
	}
}
