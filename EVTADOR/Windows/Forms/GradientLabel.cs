/*
 * A Label whose background is either the normal one or a linear gradient from LeftColor to
 * RightColor. It can also draw a one-pixel rectangle in BorderColor round its edge, over the text.
 * Each setter invalidates, so a change repaints at once.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EVTADOR.Windows.Forms
{
	/// <summary>
	/// A label with an optional gradient background and an optional coloured border.
	/// </summary>
	public class GradientLabel : Label
	{
		private Color m_leftColor = SystemColors.Control;
		private Color m_rightColor = SystemColors.Control;
		private Color m_borderColor = SystemColors.ControlDark;
		private LinearGradientMode m_direction = LinearGradientMode.Horizontal;
		private bool m_enableGradient;
		private bool m_enableColorBorder;

		public GradientLabel()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public Color LeftColor { get { return m_leftColor; } set { m_leftColor = value; Invalidate(); } }

		public Color RightColor { get { return m_rightColor; } set { m_rightColor = value; Invalidate(); } }

		public Color BorderColor { get { return m_borderColor; } set { m_borderColor = value; Invalidate(); } }

		public LinearGradientMode Direction { get { return m_direction; } set { m_direction = value; Invalidate(); } }

		public bool EnableGradient { get { return m_enableGradient; } set { m_enableGradient = value; Invalidate(); } }

		public bool EnableColorBorder { get { return m_enableColorBorder; } set { m_enableColorBorder = value; Invalidate(); } }

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (m_enableGradient)
			{
				using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, m_leftColor, m_rightColor, m_direction))
				{
					e.Graphics.FillRectangle(brush, ClientRectangle);
				}
			}
			else
			{
				base.OnPaintBackground(e);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The border is drawn after base.OnPaint so it lies on top of the text.
			base.OnPaint(e);
			if (m_enableColorBorder)
			{
				using (Pen pen = new Pen(m_borderColor))
				{
					// Width - 1 and Height - 1 because DrawRectangle with a one-pixel pen covers
					// one pixel past its width and height; the full size would put the right and
					// bottom edges outside the control.
					e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
				}
			}
		}
	}
}
