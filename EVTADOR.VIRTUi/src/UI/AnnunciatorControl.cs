/*
 * Draws a round indicator lamp over the client area as a radial gradient, from a center color to
 * BackColor at the edge: red while on, WhiteSmoke while off. On, Off and State all set the one
 * flag the paint handler reads, and they invalidate the control so the new color shows.
 */
#define TRACE

using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EVTADOR.VIRTUi.UI
{
	public class AnnunciatorControl : System.Windows.Forms.UserControl
	{
		private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

		internal bool m_state;
		public AnnunciatorControl()
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering AnnunciatorControl");

			try
			{
				this.InitializeComponent();

				// Double buffering with all painting in WM_PAINT avoids flicker, and ResizeRedraw
				// repaints the whole lamp on resize so the ellipse follows the new size.
				this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
				this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
				this.SetStyle(ControlStyles.ResizeRedraw, true);
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting AnnunciatorControl");
			}
		}

		private void LEDControl_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			using (GraphicsPath gp = new GraphicsPath())
			{
				gp.AddEllipse(ClientRectangle);				
				using (PathGradientBrush brush = new PathGradientBrush(gp))
				{
					brush.WrapMode = WrapMode.Tile;

					if (m_state)
					{
						// FocusScales of 0.1 keep pure red over a small central area before it
						// blends toward BackColor, which gives a lit glow; the off branch keeps
						// the default focus, so WhiteSmoke fades from the exact center.
						brush.FocusScales = new System.Drawing.PointF(0.1F, 0.1F);
						brush.SurroundColors = new System.Drawing.Color[] { BackColor };
						brush.CenterColor = System.Drawing.Color.Red;
					}
					else
					{
						brush.SurroundColors = new System.Drawing.Color[] { BackColor };
						brush.CenterColor = System.Drawing.Color.WhiteSmoke;
					}

					e.Graphics.FillRectangle(brush, ClientRectangle);
				}
			}
		}

		public void Off()
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering Off");

			try
			{
				// The control repaints only when the state actually changes, so repeated Off calls
				// cost nothing, while the State setter always invalidates.
				if (m_state)
				{
					m_state = false;
					Invalidate(ClientRectangle);
				}
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting Off");
			}
		}

		public void On()
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering On");

			try
			{
				if (!m_state)
				{
					m_state = true;
					Invalidate(ClientRectangle);
				}
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting On");
			}
		}

		public bool State
		{
			get
			{
				return m_state;
			}
			set
			{
				m_state = value;
				Invalidate(ClientRectangle);
			}
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			// 
			// AnnunciatorControl
			// 
			DoubleBuffered = true;
			Name = "AnnunciatorControl";
			Paint += LEDControl_Paint;
			ResumeLayout(false);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
