/*
 * A fixed-size warning dialog built in code, with a warning icon, the demo-mode message and one OK
 * button. OK is both the accept and the cancel button, so Enter, Escape and a click all close it
 * with DialogResult.OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EVTADOR.Licensing
{
	/// <summary>
	/// Tells the user that no valid licence was found and the program runs in demo mode.
	/// </summary>
	public class InvalidLicenseForm : Form
	{
		public InvalidLicenseForm()
		{
			PictureBox icon = new PictureBox();
			icon.Image = SystemIcons.Warning.ToBitmap();
			icon.Bounds = new Rectangle(16, 16, 32, 32);
			Label message = new Label();
			message.Name = "message";
			message.Text = "No valid license was found for this computer.\r\n\r\n" +
				"VIRTUi will run in demo mode for 15 minutes.";
			message.Bounds = new Rectangle(64, 16, 296, 64);
			Button okButton = new Button();
			okButton.Name = "okButton";
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.Bounds = new Rectangle(272, 92, 88, 28);
			Controls.AddRange(new Control[] { icon, message, okButton });

			AcceptButton = okButton;
			CancelButton = okButton;
			ClientSize = new Size(376, 136);
			// Child controls that set no font of their own inherit this form font.
			Font = new Font("Tahoma", 8.25F);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Invalid License";
		}
	}
}
