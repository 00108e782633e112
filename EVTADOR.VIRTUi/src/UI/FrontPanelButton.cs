/*
 * Draws an image region on a host control and turns the host's mouse events into button events.
 * The constructor hooks the host's mouse and paint events and starts a 200 ms timer. Mouse moves
 * store the last pointer position. Both moves and timer ticks then decide whether that position is
 * inside the rectangle, raise MouseOver or MouseLeave, and invalidate the rectangle so the paint
 * handler draws the normal or rollover image. A click needs a press inside the rectangle, then a
 * release inside it while Enabled is true. Dispose disposes the timer and unhooks the host's
 * events.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace EVTADOR.VIRTUi.UI
{
    /// <summary>
    /// Not a control itself: it holds a rectangle in the host's client coordinates and does its
    /// hit-testing, painting and tooltip work through the host passed to the constructor.
    /// </summary>
    public class FrontPanelButton : IDisposable
    {

        #region Delegates

        /// <summary>
        /// All three delegates match the EventHandler signature, and each is raised with this as
        /// sender and EventArgs.Empty.
        /// </summary>
        public delegate void ClickEventHandler(object sender, System.EventArgs e);
        public delegate void MouseLeaveEventHandler(object sender, System.EventArgs e);
        public delegate void MouseOverEventHandler(object sender, System.EventArgs e);

        #endregion

        #region Data Members

        /// <summary>
        /// Every logging call is guarded by IsInfoEnabled, so the message calls are skipped when
        /// info logging is off.
        /// </summary>
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private Control m_control = null;
        private bool m_disposed = false;
        /// <summary>
        /// Set only by a press inside the rectangle and cleared by the next release, wherever that
        /// release lands.
        /// </summary>
        private bool m_isDown = false;
        /// <summary>
        /// Chooses which image Render draws; both the move handler and the timer tick write it.
        /// </summary>
        private bool m_mouseIsOver = false;
        /// <summary>
        /// True after any move over the host and false after the host's MouseLeave. This lets the
        /// timer treat the pointer as outside once it has left the host, even while m_x and m_y
        /// still hold a point inside the rectangle.
        /// </summary>
        private bool m_mouseOverParent = false;
        private System.Windows.Forms.Timer m_mousePositionTimer;
        private System.Drawing.Image m_normalImage = null;
        /// <summary>
        /// The button's area in host coordinates; hit tests include both the far right and bottom
        /// edges.
        /// </summary>
        private System.Drawing.Rectangle m_rect;
        private System.Drawing.Image m_rolloverImage = null;
        private System.Windows.Forms.ToolTip m_toolTip = null;
        private string m_tooltipText = null;
        /// <summary>
        /// The last pointer position seen by the move handler. The timer reads these rather than
        /// the live cursor, so they go stale once the host stops reporting moves.
        /// </summary>
        private int m_x = 0;
        private int m_y = 0;

        #endregion

        #region Events

        public event ClickEventHandler Click;
        public event MouseLeaveEventHandler MouseLeave;
        public event MouseOverEventHandler MouseOver;

        #endregion

        #region Construction & Cleanup

        /// <summary>
        /// Builds a button with no tooltip and no images, so nothing is drawn until images are
        /// supplied some other way.
        /// </summary>
        public FrontPanelButton(Control control, System.Drawing.Rectangle buttonRectangle)
            : this(control, buttonRectangle, null, null, null)
        {

        }

        public FrontPanelButton(Control control, System.Drawing.Rectangle buttonRectangle, ToolTip toolTip)
            : this(control, buttonRectangle, toolTip, null, null)
        {

        }

        /// <summary>
        /// A null control skips hooking events, so no mouse input or paint reaches the button. The
        /// timer still starts regardless.
        /// </summary>
        public FrontPanelButton(Control control, System.Drawing.Rectangle buttonRectangle, ToolTip toolTip, System.Drawing.Image normalImage, System.Drawing.Image rolloverImage)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering FrontPanelButton");
            }
            try
            {

                this.m_control = control;

                if (this.m_control != null)
                {
                    this.m_control.MouseDown += container_MouseDown;
                    this.m_control.MouseUp += container_MouseUp;
                    this.m_control.MouseMove += container_MouseMove;
                    this.m_control.MouseLeave += m_control_MouseLeave;
                    this.m_control.Paint += Render;
                }

                this.m_rect = buttonRectangle;

                this.m_mousePositionTimer = new System.Windows.Forms.Timer();
                // The pointer state is re-evaluated five times a second even when no mouse moves
                // arrive.
                this.m_mousePositionTimer.Interval = (200);
                this.m_mousePositionTimer.Tick += m_mousePositionTimer_Tick;
                this.m_mousePositionTimer.Enabled = true;

                this.m_toolTip = toolTip;
                this.m_normalImage = normalImage;
                this.m_rolloverImage = rolloverImage;
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting FrontPanelButton");
                }
            }
        }

        /// <summary>
        /// Rechecks the stored position. When it is outside the rectangle or the host was left,
        /// MouseLeave is raised and the tooltip is cleared on every tick, not only on the
        /// transition; otherwise MouseOver is raised on every tick. Example: for a rectangle at
        /// (10,10) sized 50×20, a last move at (70,25) fails CheckX because 70 &gt; 10+50, so the
        /// leave path runs.
        /// </summary>
        private void m_mousePositionTimer_Tick(object sender, EventArgs e)
        {
            if ((!this.CheckX(this.m_x)) || (!this.CheckY(this.m_y)) ||
                (!this.m_mouseOverParent))
            {
                this.OnMouseLeave(EventArgs.Empty);
                if (this.m_mouseIsOver)
                {
                    this.m_mouseIsOver = false;
                }


                this.HideToolTip();
            }
            else
            {
                this.OnMouseOver(EventArgs.Empty);
                if (!this.m_mouseIsOver) this.m_mouseIsOver = true;
            }

            // Repaints only the button area so the right image is drawn. false leaves child
            // controls of the host untouched. A button without a host has nothing to repaint.
            if (this.m_control != null)
                this.m_control.Invalidate(this.m_rect, false);
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the resources held by the button.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering Dispose");
            }
            try
            {
                // If disposing is true, the method has been called directly or indirectly
                // by a user's code. Managed and unmanaged resources can be disposed.
                // If disposing is false, the method has been called by the runtime from 
                // inside the finalizer and you should not reference other objects
                // Only unmanaged resources can be disposed. 
                if (this.m_disposed) return;

                // Only the disposing path touches other objects. Disposing the timer stops the
                // ticks that would otherwise keep repainting the host.
                if (disposing)
                {
                    if (this.m_mousePositionTimer != null) this.m_mousePositionTimer.Dispose();

                    // The host lives on, so the handlers the constructor added come off it.
                    if (this.m_control != null)
                    {
                        this.m_control.MouseDown -= container_MouseDown;
                        this.m_control.MouseUp -= container_MouseUp;
                        this.m_control.MouseMove -= container_MouseMove;
                        this.m_control.MouseLeave -= m_control_MouseLeave;
                        this.m_control.Paint -= Render;
                    }

                    // Suppressed only after an explicit dispose, so the finalizer is not run for a
                    // button that has already been cleaned up.
                    GC.SuppressFinalize(this);
                }

                // Set on both paths, so any later call returns at the guard above.
                this.m_disposed = true;
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting Dispose");
                }
            }
        }

        #endregion

        /// <summary>
        /// Raises Click only when there are subscribers; container_MouseUp is its only caller here.
        /// </summary>
        protected virtual void OnClick(System.EventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering OnClick");
            }
            try
            {
                if (this.Click != null)
                {
                    this.Click(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting OnClick");
                }
            }
        }

        /// <summary>
        /// Called only from the timer tick. MouseLeave therefore arrives up to 200 ms after the
        /// pointer leaves, and it repeats on each tick while the pointer stays outside.
        /// </summary>
        protected virtual void OnMouseLeave(System.EventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering OnMouseLeave");
            }
            try
            {
                if (this.MouseLeave != null)
                {
                    this.MouseLeave(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting OnMouseLeave");
                }
            }
        }

        /// <summary>
        /// Called from both the move handler and the timer, so subscribers receive it repeatedly
        /// while the pointer stays inside.
        /// </summary>
        protected virtual void OnMouseOver(System.EventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering OnMouseOver");
            }
            try
            {

                if (this.MouseOver != null)
                {
                    this.MouseOver(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting OnMouseOver");
                }
            }
        }


        /// <summary>
        /// Reaches only Dispose(false), which sets the disposed flag and touches no other object.
        /// </summary>
        ~FrontPanelButton()
        {
            // Do not re-create Dispose clean-up code here. Calling Dispose(false) 
            // is optimal for readability and maintainability.
            this.Dispose(false);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Inclusive at both ends: for Left 10 and Width 50, both X = 10 and X = 60 pass, which
        /// covers 51 columns.
        /// </summary>
        private bool CheckX(int X)
        {
            return (X >= m_rect.Left && X <= m_rect.Left + m_rect.Width);
        }

        /// <summary>
        /// Same inclusive test on the vertical axis, using Top and Height.
        /// </summary>
        private bool CheckY(int Y)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering CheckY");
            }
            try
            {
                return (Y >= m_rect.Top && Y <= m_rect.Top + m_rect.Height);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting CheckY");
                }
            }
        }

        /// <summary>
        /// Arms a click only for presses inside the rectangle. The mouse button is not checked, so
        /// any button arms it.
        /// </summary>
        private void container_MouseDown(object sender, MouseEventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering container_MouseDown");
            }
            try
            {

                if (CheckX(e.X) && CheckY(e.Y))
                {
                    m_isDown = true;
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting container_MouseDown");
                }
            }

        }

        /// <summary>
        /// Every move over the host stores the position and marks the pointer as over the host. The
        /// tooltip text is reapplied on each move inside the rectangle.
        /// </summary>
        private void container_MouseMove(object sender, MouseEventArgs e)
        {
            this.m_x = e.X;
            this.m_y = e.Y;
            this.m_mouseOverParent = true;


            if (CheckX(e.X) && CheckY(e.Y))
            {
                this.OnMouseOver(EventArgs.Empty);

                DisplayToolTip();
                m_mouseIsOver = true;
            }
            else
            {
                m_mouseIsOver = false;
            }
            m_control.Invalidate(m_rect, false);
        }

        /// <summary>
        /// A click needs an armed press, a release inside the rectangle and Enabled true. The press
        /// flag is cleared either way. Example: press at (20,15) and release at (80,15) on a
        /// rectangle at (10,10) sized 50×20 gives no click and leaves the button unarmed.
        /// </summary>
        private void container_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering container_MouseUp");
            }
            try
            {
                if (m_isDown)
                {
                    if (CheckX(e.X) && CheckY(e.Y) && m_enabled)
                    {
                        OnClick(EventArgs.Empty);
                    }

                    m_isDown = false;
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting container_MouseUp");
                }
            }
        }


        /// <summary>
        /// The tooltip is attached to the whole host, not the rectangle. It stays set until the
        /// timer judges the pointer outside and HideToolTip replaces the text.
        /// </summary>
        private void DisplayToolTip()
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering DisplayToolTip");
            }
            try
            {
                if ((m_toolTip != null) && (m_control != null))
                {
                    m_toolTip.SetToolTip(m_control, m_tooltipText);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting DisplayToolTip");
                }
            }
        }

        /// <summary>
        /// Assigns an empty text to the host rather than removing the ToolTip, so the same ToolTip
        /// can be reused on the next hover.
        /// </summary>
        private void HideToolTip()
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering HideToolTip");
            }
            try
            {
                if ((m_toolTip != null) && (m_control != null))
                {
                    m_toolTip.SetToolTip(m_control, "");
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting HideToolTip");
                }
            }
        }

        /// <summary>
        /// Only clears the flag; the next timer tick acts on it.
        /// </summary>
        private void m_control_MouseLeave(object sender, EventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering m_control_MouseLeave");
            }
            try
            {

                this.m_mouseOverParent = false;
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting m_control_MouseLeave");
                }
            }
        }

        private void Render(object sender, PaintEventArgs e)
        {
            this.Render(e.Graphics);
        }

        /// <summary>
        /// Draws over whatever the host has already painted in the rectangle. If the image for the
        /// current state is null, nothing is drawn for it.
        /// </summary>
        private void Render(Graphics g)
        {
            if (!m_mouseIsOver)
            {
                if (m_normalImage != null)
                {
                    g.DrawImage(m_normalImage, m_rect);
                }
            }
            else
            {
                if (m_rolloverImage != null)
                {
                    g.DrawImage(m_rolloverImage, m_rect);
                }
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The public entry point; runs the full managed clean-up through Dispose(true).
        /// </summary>
        public void Dispose()
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering Dispose");
            }
            try
            {
                // Do not re-create Dispose clean-up code here.
                // Calling Dispose(true) is optimal for readability and maintainability.
                this.Dispose(true);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting Dispose");
                }
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Checked only at release. Hover events, images and the tooltip behave the same when the
        /// button is disabled.
        /// </summary>
        bool m_enabled = true;
        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        /// <summary>
        /// Read when the tooltip is applied on the next move inside the rectangle, so a change
        /// shows on the following hover.
        /// </summary>
        public string TooltipText
        {
            get
            {
                return m_tooltipText;
            }
            set
            {
                m_tooltipText = value;
            }
        }

        /// <summary>
        /// Invalidates the whole host, so both the old and the new button areas are repainted.
        /// </summary>
        public System.Drawing.Point Location
        {
            get
            {
                return m_rect.Location;
            }
            set
            {
                this.m_rect.Location = value;
                this.m_control.Invalidate(false);
            }
        }

        /// <summary>
        /// Like Location, this repaints the whole host so that a shrinking button leaves no stale
        /// image behind.
        /// </summary>
        public System.Drawing.Size Size
        {
            get
            {
                return m_rect.Size;
            }
            set
            {
                this.m_rect.Size = value;
                this.m_control.Invalidate(false);
            }
        }

        #endregion
    }
}
