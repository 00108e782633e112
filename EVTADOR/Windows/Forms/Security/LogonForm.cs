/*
 * Modal logon dialog on DialogBase, resolved through ILogonForm. It has two text boxes, the
 * password one masked, and OK as the accept button; the inherited closeButton serves as Cancel and
 * also answers Escape. The caller reads UserName and Password once ShowDialog returns OK, and
 * neither value is trimmed or checked here.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EVTADOR.Windows.Forms.Security
{
	/// <summary>
	/// Asks for a user name and a password; OK accepts them, Cancel drops them.
	/// </summary>
	public class LogonForm : DialogBase, ILogonForm
	{
		private readonly TextBox m_userName = new TextBox();
		private readonly TextBox m_password = new TextBox();

		public LogonForm()
		{
			Label userNameLabel = new Label();
			// The ampersands give Alt+U and Alt+P access keys, which move focus to the text box
			// that follows each label in the tab order.
			userNameLabel.Text = "&User name";
			userNameLabel.Bounds = new Rectangle(16, 16, 200, 16);
			m_userName.Name = "userName";
			m_userName.Bounds = new Rectangle(16, 34, 200, 21);
			Label passwordLabel = new Label();
			passwordLabel.Text = "&Password";
			passwordLabel.Bounds = new Rectangle(16, 64, 200, 16);
			m_password.Name = "password";
			m_password.Bounds = new Rectangle(16, 82, 200, 21);
			m_password.UseSystemPasswordChar = true;

			Button okButton = new Button();
			okButton.Name = "okButton";
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.Bounds = new Rectangle(232, 16, 88, 32);
			closeButton.Text = "Cancel";
			closeButton.DialogResult = DialogResult.Cancel;
			closeButton.Location = new Point(232, 56);

			Controls.AddRange(new Control[] { userNameLabel, m_userName, passwordLabel, m_password, okButton });
			AcceptButton = okButton;
			CancelButton = closeButton;
			ClientSize = new Size(336, 120);
			Text = "Log On";
		}

		public string UserName
		{
			get { return m_userName.Text; }
		}

		public string Password
		{
			get { return m_password.Text; }
		}
	}
}
