/*
 * About dialog on DialogBase: a logo box and three labels laid out in code, with the inherited
 * closeButton turned into an OK button that also answers Escape. Its properties map straight onto
 * the labels, the logo picture and the window title, so a caller fills them in before showing it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EVTADOR.Windows.Forms
{
	/// <summary>
	/// Shows the application's name, version, further information and logo.
	/// </summary>
	public class AboutForm : DialogBase
	{
		private readonly PictureBox m_logo = new PictureBox();
		private readonly Label m_name = new Label();
		private readonly Label m_version = new Label();
		private readonly Label m_secondaryInfo = new Label();
		private string m_applicationVersion;

		public AboutForm()
		{
			m_logo.Bounds = new Rectangle(16, 16, 48, 48);
			// Zoom scales any logo to fit the 48 by 48 box while keeping its proportions.
			m_logo.SizeMode = PictureBoxSizeMode.Zoom;
			m_name.Bounds = new Rectangle(80, 16, 264, 20);
			m_name.Font = new Font("Tahoma", 10F, FontStyle.Bold);
			m_version.Bounds = new Rectangle(80, 40, 264, 18);
			m_secondaryInfo.Bounds = new Rectangle(80, 62, 264, 40);
			Controls.AddRange(new Control[] { m_logo, m_name, m_version, m_secondaryInfo });

			closeButton.Text = "OK";
			closeButton.DialogResult = DialogResult.OK;
			closeButton.Location = new Point(256, 108);
			AcceptButton = closeButton;
			CancelButton = closeButton;
			ClientSize = new Size(360, 152);
		}

		public string Title { get { return Text; } set { Text = value; } }

		public string ApplicationName { get { return m_name.Text; } set { m_name.Text = value; } }

		public string ApplicationVersion
		{
			get { return m_applicationVersion; }
			set
			{
				// The raw value is kept apart from the label text, so the getter returns e.g. 1.2
				// while the label shows Version 1.2.
				m_applicationVersion = value;
				m_version.Text = "Version " + value;
			}
		}

		public string SecondaryInfo { get { return m_secondaryInfo.Text; } set { m_secondaryInfo.Text = value; } }

		public Image Logo { get { return m_logo.Image; } set { m_logo.Image = value; } }
	}
}
