/*
 * Paints the panel background itself. It draws either a linear gradient from LeftColor to
 * RightColor in the chosen direction or the normal Panel background. On top come a horizontal
 * caption bar in the system caption colours inside the padding, the caption text, and a one-pixel
 * border round the client area. Every property setter calls Invalidate, so a change shows at the
 * next paint.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EVTADOR.Windows.Forms
{
	/// <summary>
	/// A panel with a caption bar across its top and an optional gradient background.
	/// </summary>
	public class CaptionedPanel : Panel
	{
		private string m_captionText = "";
		private Font m_captionFont = SystemFonts.CaptionFont;
		private Color m_captionForeColor = SystemColors.ActiveCaptionText;
		private Color m_leftColor = SystemColors.Window;
		private Color m_rightColor = SystemColors.Control;
		private LinearGradientMode m_direction = LinearGradientMode.Vertical;
		private bool m_enableGradient;

		public CaptionedPanel()
		{
			// ResizeRedraw repaints everything on resize, which the gradient and the caption width
			// need because they depend on the size. Double buffering hides the separate
			// background, caption and border passes.
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
		}

		public string CaptionText { get { return m_captionText; } set { m_captionText = value; Invalidate(); } }

		public Font CaptionFont { get { return m_captionFont; } set { m_captionFont = value; Invalidate(); } }

		public Color CaptionForeColor { get { return m_captionForeColor; } set { m_captionForeColor = value; Invalidate(); } }

		public Color LeftColor { get { return m_leftColor; } set { m_leftColor = value; Invalidate(); } }

		public Color RightColor { get { return m_rightColor; } set { m_rightColor = value; Invalidate(); } }

		public LinearGradientMode Direction { get { return m_direction; } set { m_direction = value; Invalidate(); } }

		public bool EnableGradient { get { return m_enableGradient; } set { m_enableGradient = value; Invalidate(); } }

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Rectangle client = ClientRectangle;
			// When the padding uses up the width or height, nothing is painted at all, not even
			// the normal background. This also keeps the gradient brushes from getting a rectangle
			// of zero width or height, which LinearGradientBrush rejects.
			if (client.Width <= Padding.Horizontal || client.Height <= Padding.Vertical)
			{
				return;
			}

			if (m_enableGradient)
			{
				using (LinearGradientBrush brush = new LinearGradientBrush(client, m_leftColor, m_rightColor, m_direction))
				{
					e.Graphics.FillRectangle(brush, client);
				}
			}
			else
			{
				base.OnPaintBackground(e);
			}

			// Caption bar inside the padding, then a thin frame round the panel.
			Rectangle caption = new Rectangle(Padding.Left, Padding.Top, client.Width - Padding.Horizontal, m_captionFont.Height + 8);
			// The caption is one font height plus 8 pixels tall (e.g. 26 pixels for an 18-pixel
			// font) and spans from the left to the right padding.
			using (LinearGradientBrush brush = new LinearGradientBrush(caption, SystemColors.ActiveCaption, SystemColors.GradientActiveCaption, LinearGradientMode.Horizontal))
			{
				e.Graphics.FillRectangle(brush, caption);
			}

			// EndEllipsis cuts a caption too long for the bar with an ellipsis instead of wrapping
			// it.
			TextRenderer.DrawText(e.Graphics, m_captionText, m_captionFont, caption, m_captionForeColor,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			// Drawn last so neither the gradient nor the caption bar covers the border.
			ControlPaint.DrawBorder(e.Graphics, client, SystemColors.ControlDark, ButtonBorderStyle.Solid);
		}
	}
}
