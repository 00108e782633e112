using System;
using System.Drawing;
using System.Windows.Forms;

namespace EVTADOR.Windows.Forms
{
	/// <summary>
	/// A borderless start-up picture with a status line and a copyright notice drawn over it.
	/// </summary>
	public class SplashForm : Form
	{
		private string m_status = "";

		public SplashForm()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			TopMost = true;
			ClientSize = new Size(400, 330);
			Font = new Font("Tahoma", 8.25F);
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
		}

		/// <summary>
		/// Where the status line is drawn.
		/// </summary>
		public Rectangle StatusLocation { get; set; }

		public string Copyright { get; set; } = "";

		public Color CopyrightColor { get; set; } = Color.White;

		/// <summary>
		/// Where the copyright notice is drawn.
		/// </summary>
		public Rectangle CopyrightLocation { get; set; }

		/// <summary>
		/// The status line; set on the form's thread.
		/// </summary>
		internal string Status
		{
			get { return m_status; }
			set
			{
				m_status = value;
				Invalidate(StatusLocation);
			}
		}

		/// <summary>
		/// The form takes the size of its picture.
		/// </summary>
		protected override void OnBackgroundImageChanged(EventArgs e)
		{
			base.OnBackgroundImageChanged(e);
			if (BackgroundImage != null)
			{
				ClientSize = BackgroundImage.Size;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			TextRenderer.DrawText(e.Graphics, m_status, Font, StatusLocation, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			TextRenderer.DrawText(e.Graphics, Copyright, Font, CopyrightLocation, CopyrightColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
		}
	}
}
