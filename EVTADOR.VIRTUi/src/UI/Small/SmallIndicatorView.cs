/*
 * Shows a compact, borderless scale indicator: InitializeComponent builds the readout, annunciator
 * lamps and labels, and FrontPanelButton hot spots at fixed pixel positions stand in for window
 * and front-panel buttons. The form clips itself to a rounded region on Load and on every resize.
 * UpdateCurrentScale subscribes to the current scale's events, and their handlers move to the UI
 * thread with Invoke before copying snapshot values into the display, lamps, units, capacity and
 * title. ReleaseCurrentScale is the shared unsubscribe step, run both before a new scale is taken
 * and on Dispose. Status text is read across threads synchronously and written asynchronously.
 */
namespace EVTADOR.VIRTUi.UI.Small
{
	using System;
    using System.Diagnostics;
    using System.Drawing;
	using System.Windows.Forms;

    using Castle.MicroKernel;
    using EVTADOR.VIRTUi.Scale;
    using EVTADOR.VIRTUi.Settings;
    using EVTADOR.Windows.Forms;
    using EVTADOR.Windows.Forms.MVC;

    /// <summary>
    /// Fills in the view-specific hooks of IndicatorViewBase, whose m_zero to m_print button
    /// fields, Indicator and Settings it uses.
    /// </summary>
    public class SmallIndicatorView : IndicatorViewBase
	{
        private FrontPanelButton closeButton;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Used to resolve ApplicationSettings and the controller factory; GetControllerFactory
        /// reads it, so it must be set before anything calls that override.
        /// </summary>
        private readonly IKernel m_kernel;
        private Label Display;
        /// <summary>
        /// Read once from ApplicationSettings.TitleWeight at construction, so a later settings
        /// change does not reach an open form.
        /// </summary>
        private bool m_titleWeight;
        /// <summary>
        /// The scale this view is subscribed to; it is null until UpdateCurrentScale first runs,
        /// which ReleaseCurrentScale checks for.
        /// </summary>
        private IScaleController m_currentScale;
        private FrontPanelButton minimizeButton;
        private FrontPanelButton switchViewButton;
        internal AnnunciatorControl secondaryIndicator;
        internal AnnunciatorControl primaryIndicator;
        internal AnnunciatorControl motionIndicator;
        internal AnnunciatorControl zeroIndicator;
        internal AnnunciatorControl netIndicator;
        internal AnnunciatorControl grossIndicator;
        internal Label secondaryUnitsLabel;
        internal Label primaryUnitsLabel;
        internal GradientLabel titleBar;
        internal Label capacityLabel;
        /// <summary>
        /// Holds no image; its content is drawn by ntepInfo_Paint.
        /// </summary>
        private PictureBox ntepInfo;
        internal ThemedLabel legalForTradeLabel;
        /// <summary>
        /// Read and written from any thread through GetStatusMessage and SetStatusMessage.
        /// </summary>
        private GradientLabel status;
        /// <summary>
        /// Empty in the designer and set only by DisplayCellError.
        /// </summary>
        private GradientLabel cellError;
        private GradientLabel clcLabel;
        private GradientLabel secCapLabel;
        internal ToolTip toolTip;
        internal NotifyIcon notifyIcon;

        /// <summary>
        /// The order is designer controls, then settings, then window buttons that need toolTip,
        /// with base initialization last.
        /// </summary>
        public SmallIndicatorView(IKernel kernel) : base(kernel)
		{
            this.InitializeComponent();
            // Hot spots, region and background are fixed pixels, so a font wider than Tahoma
            // (e.g. its stand-in under Mono) must not stretch the controls away from them.
            base.AutoScaleMode = AutoScaleMode.None;
            // Registered right after the controls exist so the position manager can track this
            // form from the start.
            FormPosManager.GetInstance().RegisterForm(this);
            this.m_kernel = kernel;
            ApplicationSettings applicationSettings = this.m_kernel.Resolve<ApplicationSettings>();
            this.m_titleWeight = applicationSettings.TitleWeight;
            // TopMost comes from application settings, so the window can stay above other windows.
            base.TopMost = applicationSettings.TopMost;
            // Needs toolTip, so it must follow InitializeComponent.
            this.InitializeControlButtons();
            // Tooltips for the buttons appear after a 700 ms hover.
            this.toolTip.AutomaticDelay = 700;
            // Base initialization runs last, once the kernel, settings and window buttons are in
            // place.
            this.Initialize();
		}

        protected override void DisplayCellError(string message)
		{
            // Writes the label directly with no thread check, so the caller must already be on the
            // UI thread.
            this.cellError.Text = message;
		}

		/// <summary>
		/// Error notifications are not shown in this compact view.
		/// </summary>
		protected override void DisplayErrorNotification(string errorMessage)
		{
		}

        protected override ControllerFactory GetControllerFactory()
        {
            // The small view gets whatever controllers the container builds through its registered
            // SmallIndicatorControllerFactory.
            return this.m_kernel.Resolve<SmallIndicatorControllerFactory>();
        }

		protected override void InitializeFrontPanelButtons()
		{
            // Created once, like the normal view's: the controller wires the first ones, and a
            // second set would leave dead hot spots on the form.
            if (base.m_zero != null)
            {
                return;
            }
            // All five front-panel buttons share y = 189 and size 82 x 32, spaced about 96 pixels
            // apart starting at x = 23, in a row below the readout.
            base.m_zero = new FrontPanelButton(this, new System.Drawing.Rectangle(new System.Drawing.Point(23, 189), new System.Drawing.Size(82, 32)), this.toolTip);
            // The tooltips name F5 to F9 in button order: zero, gross/net, tare, units, print.
            base.m_zero.TooltipText = "(F5)";
            base.m_grossNet = new FrontPanelButton(this, new System.Drawing.Rectangle(new System.Drawing.Point(119, 189), new System.Drawing.Size(82, 32)), this.toolTip);
            base.m_grossNet.TooltipText = "(F6)";
            base.m_tare = new FrontPanelButton(this, new System.Drawing.Rectangle(new System.Drawing.Point(216, 189), new System.Drawing.Size(82, 32)), this.toolTip);
            base.m_tare.TooltipText = "(F7)";
            base.m_units = new FrontPanelButton(this, new System.Drawing.Rectangle(new System.Drawing.Point(311, 189), new System.Drawing.Size(82, 32)), this.toolTip);
            base.m_units.TooltipText = "(F8)";
            base.m_print = new FrontPanelButton(this, new System.Drawing.Rectangle(new System.Drawing.Point(407, 189), new System.Drawing.Size(82, 32)), this.toolTip);
            base.m_print.TooltipText = "(F9)";
		}

        protected override void InitializeWeightDisplay()
        {
            // The colour is looked up by name; Color.FromName does not throw on an unknown name
            // but returns a colour that has no ARGB value.
            this.Display.ForeColor = Color.FromName(this.Settings.FormatSettings.DisplayColor);
        }

        /// <summary>
        /// As in the normal view, the old scale is let go and the current scale's weights, labels
        /// and keyed tare requests come to this view.
        /// </summary>
        protected override void UpdateCurrentScale()
        {
            // Unsubscribing first keeps the previous scale from still raising events into this
            // view, and keeps a repeat call on the same scale from adding each handler twice.
            this.ReleaseCurrentScale();
            this.m_currentScale = base.Indicator.CurrentScale;
            this.m_currentScale.WeightAvailable += this.m_currentScale_WeightAvailable;
            this.m_currentScale.UpdatePacketReceived += this.m_currentScale_UpdatePacketReceived;
            this.m_currentScale.KeyedTareRequired += this.m_currentScale_KeyedTareRequired;
            // Called once by hand with null arguments so the capacity, CLC and secondary-capacity
            // labels fill in at once rather than on the first packet; the handler does not read e.
            this.m_currentScale_UpdatePacketReceived(this, null);
        }

        private void ReleaseCurrentScale()
        {
            // Before any scale has been set this does nothing, so Dispose can call it at any time.
            if (this.m_currentScale != null)
            {
                this.m_currentScale.WeightAvailable -= this.m_currentScale_WeightAvailable;
                this.m_currentScale.UpdatePacketReceived -= this.m_currentScale_UpdatePacketReceived;
                this.m_currentScale.KeyedTareRequired -= this.m_currentScale_KeyedTareRequired;
            }
        }

        /// <summary>
        /// Shows a weight the way the normal scale display paints it, and puts it in the title
        /// when TitleWeight is on.
        /// </summary>
        private void m_currentScale_WeightAvailable(object sender, WeightAvailableEventArgs e)
        {
            // Scale events can arrive on another thread; Invoke reruns this handler on the UI
            // thread and blocks the raising thread until it finishes.
            if (this.InvokeRequired)
            {
                base.Invoke(new EventHandler<WeightAvailableEventArgs>(this.m_currentScale_WeightAvailable), new object[] { sender, e });
                return;
            }
            WeightSnapshot snapshot = e.Snapshot;
            // Overload wins over invalid, invalid over warmup, and only a reading with none of
            // these shows DisplayWeight; e.g. a snapshot that is both invalid and warming up shows
            // Resources.Invalid.
            this.Display.Text = snapshot.IsOverload ? EVTADOR.VIRTUi.Properties.Resources.Overload : snapshot.IsInvalid ? EVTADOR.VIRTUi.Properties.Resources.Invalid : snapshot.IsWarmup ? EVTADOR.VIRTUi.Properties.Resources.Warmup : snapshot.DisplayWeight;
            this.grossIndicator.State = snapshot.WeighMode == WeighMode.Gross;
            // Net lights whenever the mode is not Gross, so exactly one of the two lamps is on.
            this.netIndicator.State = !this.grossIndicator.State;
            this.zeroIndicator.State = snapshot.IsCenterOfZero;
            // The motion lamp lights while the reading is not stable.
            this.motionIndicator.State = !snapshot.IsStable;
            // The lamp beside the label naming the unit lights; a unit neither label names
            // takes the primary label.
            if (this.secondaryUnitsLabel.Text != snapshot.PrintableUnitsString)
            {
                this.primaryUnitsLabel.Text = snapshot.PrintableUnitsString;
            }
            // E.g. with labels lb and kg: a kg snapshot leaves primary as lb and lights the
            // secondary lamp; a g snapshot rewrites primary to g and lights the primary lamp.
            this.primaryIndicator.State = this.primaryUnitsLabel.Text == snapshot.PrintableUnitsString;
            this.secondaryIndicator.State = !this.primaryIndicator.State;
            // The Not Legal For Trade banner is visible only for emulated readings.
            this.legalForTradeLabel.Visible = snapshot.IsEmulated;
            if (this.m_titleWeight)
            {
                // Invalid or overload copies the display text; otherwise the title reads e.g.
                // "Scale1: 12.5 lb [M]" while in motion. A warming-up reading still shows its
                // weight here, not the warmup text.
                this.Text = (snapshot.IsInvalid || snapshot.IsOverload) ? this.Display.Text : string.Format("{3}: {0} {1} {2}", snapshot.DisplayWeight, snapshot.PrintableUnitsString, snapshot.IsStable ? "" : "[M]", this.m_currentScale.Name);
            }
        }

        private void m_currentScale_UpdatePacketReceived(object sender, UpdatePacketReceivedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                base.Invoke(new EventHandler<UpdatePacketReceivedEventArgs>(this.m_currentScale_UpdatePacketReceived), new object[] { sender, e });
                return;
            }
            // The capacity label is too narrow for the "Capacity" prefix; its designer text shows it bare.
            this.capacityLabel.Text = this.m_currentScale.CapacityLabel;
            // These lines read m_currentScale, so this handler must not run before
            // UpdateCurrentScale has set it; the scale values are inserted into resource format
            // strings.
            this.clcLabel.Text = string.Format(EVTADOR.VIRTUi.Properties.Resources.CLCLabel, this.m_currentScale.ClcLabel);
            this.secCapLabel.Text = string.Format(EVTADOR.VIRTUi.Properties.Resources.SecCLabel, this.m_currentScale.SecLabel);
        }

        private void InitializeControlButtons()
        {
            // The three window controls sit in the top-right corner at y = 10, each 22 x 19,
            // replacing the caption buttons that the borderless style removes.
            this.switchViewButton = new FrontPanelButton(this, new System.Drawing.Rectangle(new System.Drawing.Point(411, 10), new System.Drawing.Size(22, 19)), this.toolTip);
            // Unlike the F-key hints, these tooltip texts come from resources.
            this.switchViewButton.TooltipText = EVTADOR.VIRTUi.Properties.Resources.SwitchToNormalView;
            this.minimizeButton = new FrontPanelButton(this, new System.Drawing.Rectangle(new System.Drawing.Point(443, 10), new System.Drawing.Size(22, 19)), this.toolTip);
            this.minimizeButton.TooltipText = EVTADOR.VIRTUi.Properties.Resources.Minimize;
            this.closeButton = new FrontPanelButton(this, new System.Drawing.Rectangle(new System.Drawing.Point(474, 10), new System.Drawing.Size(22, 19)), this.toolTip);
            this.closeButton.TooltipText = EVTADOR.VIRTUi.Properties.Resources.Close;
        }

        /// <summary>
        /// Draws the certification details in four strings, with "max" offset down and right of "n"
        /// so it reads as a subscript.
        /// </summary>
        private void ntepInfo_Paint(object sender, PaintEventArgs e)
        {
            // A new Tahoma font is made and disposed on every paint; the drawn text is fixed and
            // does not come from the scale.
            using (Font font = new Font("Tahoma", 8f))
            {
                e.Graphics.DrawString("Class: III/IIIL", font, Brushes.Gainsboro, 2f, 2f);
                e.Graphics.DrawString("n", font, Brushes.Gainsboro, 2f, 17f);
                e.Graphics.DrawString("max", font, Brushes.Gainsboro, 8f, 21f);
                // x = 31 places the value after the lowered "max", so the pieces read as one line.
                e.Graphics.DrawString(": 10000", font, Brushes.Gainsboro, 31f, 17f);
            }
        }

        private void SetRegion()
        {
            // The form has no border, so its visible shape comes from this region: the client
            // rectangle with corners rounded by radius 10.
            using (System.Drawing.Drawing2D.GraphicsPath path = GraphicsHelper.GetRoundedRectanglePath(base.ClientRectangle, 10))
            {
                // The path is disposed after use; the Region constructor keeps its own copy of the
                // shape.
                base.Region = new System.Drawing.Region(path);
            }
        }

        private void SmallIndicatorView_Load(object sender, EventArgs e)
        {
            // Done on Load rather than in the constructor so the region is built from the final
            // client size.
            this.SetRegion();
            // Replaces the designer's title text with the resource string once the form loads.
            this.titleBar.Text = EVTADOR.VIRTUi.Properties.Resources.ManufacturerModelName;
        }

        /// <summary>
        /// The region matches a fixed rectangle, so it must be rebuilt whenever the size changes or
        /// the form would be clipped to its old bounds.
        /// </summary>
        private void SmallIndicatorView_SizeChanged(object sender, EventArgs e)
        {
            this.SetRegion();
        }

        public override string GetStatusMessage()
        {
            // On the UI thread the label is read directly; otherwise the method calls itself
            // through Invoke, where InvokeRequired is then false.
            if (!this.InvokeRequired)
            {
                return this.status.Text;
            }
            // The private delegate type gives Invoke a signature matching this method.
            GetStatusMessageInvoker method = new GetStatusMessageInvoker(GetStatusMessage);
            // Invoke blocks until the UI thread runs this, so the caller gets the label text
            // synchronously; if the UI thread is itself waiting on the caller, this call
            // deadlocks.
            return (string)base.Invoke(method, new object[0]);
        }

        public override void SetStatusMessage(string message)
        {
            if (this.InvokeRequired)
            {
                SetStatusMessageInvoker method = new SetStatusMessageInvoker(SetStatusMessage);
                // BeginInvoke does not wait, so callers on worker threads are never blocked by the
                // UI thread; messages set this way can appear after a later direct call.
                base.BeginInvoke(method, new object[] { message });
            }
            else
            {
                // A failure to update the status label is only traced, so a bad message never
                // propagates out of the indicator view.
                try
                {
                    this.status.Text = message;
                }
                catch (Exception exception)
                {
                    // The full exception text goes to the trace listeners.
                    Trace.WriteLine("Error when trying to write message to status bar:" + exception.ToString());
                }
            }
        }

        /// <summary>
        /// Exposes the window-control buttons; this class attaches no click handling to them
        /// itself.
        /// </summary>
        public FrontPanelButton CloseButton
        {
            get
            {
                return this.closeButton;
            }
        }

        public FrontPanelButton MinimizeButton
        {
            get
            {
                return this.minimizeButton;
            }
        }

        public FrontPanelButton SwitchViewButton
        {
            get
            {
                return this.switchViewButton;
            }
        }

        /// <summary>
        /// Designer layout for a 512 x 264 borderless form: lamps at x = 82 and x = 416 in 19-pixel
        /// steps, an LCD-font readout, two units labels, and four 109-pixel labels along the bottom
        /// edge anchored bottom-left. It also hooks the Load, SizeChanged and ntepInfo Paint
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SmallIndicatorView));
            this.secondaryIndicator = new AnnunciatorControl();
            this.primaryIndicator = new AnnunciatorControl();
            this.motionIndicator = new AnnunciatorControl();
            this.zeroIndicator = new AnnunciatorControl();
            this.netIndicator = new AnnunciatorControl();
            this.grossIndicator = new AnnunciatorControl();
            this.titleBar = new EVTADOR.Windows.Forms.GradientLabel();
            this.Display = new System.Windows.Forms.Label();
            this.secondaryUnitsLabel = new System.Windows.Forms.Label();
            this.primaryUnitsLabel = new System.Windows.Forms.Label();
            this.capacityLabel = new System.Windows.Forms.Label();
            this.ntepInfo = new System.Windows.Forms.PictureBox();
            this.legalForTradeLabel = new EVTADOR.Windows.Forms.ThemedLabel();
            this.status = new EVTADOR.Windows.Forms.GradientLabel();
            this.cellError = new EVTADOR.Windows.Forms.GradientLabel();
            this.clcLabel = new EVTADOR.Windows.Forms.GradientLabel();
            this.secCapLabel = new EVTADOR.Windows.Forms.GradientLabel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.SuspendLayout();
            // secondaryIndicator
            this.secondaryIndicator.BackColor = System.Drawing.Color.Transparent;
            this.secondaryIndicator.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.secondaryIndicator.Location = new System.Drawing.Point(416, 74);
            this.secondaryIndicator.Name = "secondaryIndicator";
            this.secondaryIndicator.Size = new System.Drawing.Size(17, 17);
            this.secondaryIndicator.State = false;
            this.secondaryIndicator.TabIndex = 11;
            // primaryIndicator
            this.primaryIndicator.BackColor = System.Drawing.Color.Transparent;
            this.primaryIndicator.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.primaryIndicator.Location = new System.Drawing.Point(416, 55);
            this.primaryIndicator.Name = "primaryIndicator";
            this.primaryIndicator.Size = new System.Drawing.Size(17, 17);
            this.primaryIndicator.State = false;
            this.primaryIndicator.TabIndex = 10;
            // motionIndicator
            this.motionIndicator.BackColor = System.Drawing.Color.Transparent;
            this.motionIndicator.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.motionIndicator.Location = new System.Drawing.Point(82, 112);
            this.motionIndicator.Name = "motionIndicator";
            this.motionIndicator.Size = new System.Drawing.Size(17, 17);
            this.motionIndicator.State = false;
            this.motionIndicator.TabIndex = 9;
            // zeroIndicator
            this.zeroIndicator.BackColor = System.Drawing.Color.Transparent;
            this.zeroIndicator.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.zeroIndicator.Location = new System.Drawing.Point(82, 93);
            this.zeroIndicator.Name = "zeroIndicator";
            this.zeroIndicator.Size = new System.Drawing.Size(17, 17);
            this.zeroIndicator.State = false;
            this.zeroIndicator.TabIndex = 8;
            // netIndicator
            this.netIndicator.BackColor = System.Drawing.Color.Transparent;
            this.netIndicator.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.netIndicator.Location = new System.Drawing.Point(82, 74);
            this.netIndicator.Name = "netIndicator";
            this.netIndicator.Size = new System.Drawing.Size(17, 17);
            this.netIndicator.State = false;
            this.netIndicator.TabIndex = 7;
            // grossIndicator
            this.grossIndicator.BackColor = System.Drawing.Color.Transparent;
            this.grossIndicator.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grossIndicator.Location = new System.Drawing.Point(82, 55);
            this.grossIndicator.Name = "grossIndicator";
            this.grossIndicator.Size = new System.Drawing.Size(17, 17);
            this.grossIndicator.State = false;
            this.grossIndicator.TabIndex = 6;
            // titleBar
            this.titleBar.BackColor = System.Drawing.Color.Transparent;
            this.titleBar.BorderColor = System.Drawing.SystemColors.Highlight;
            this.titleBar.Direction = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.titleBar.EnableColorBorder = false;
            this.titleBar.EnableGradient = false;
            this.titleBar.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleBar.ForeColor = System.Drawing.Color.Black;
            this.titleBar.LeftColor = System.Drawing.SystemColors.ActiveCaption;
            this.titleBar.Location = new System.Drawing.Point(120, 12);
            this.titleBar.Name = "titleBar";
            this.titleBar.RightColor = System.Drawing.SystemColors.InactiveCaption;
            this.titleBar.Size = new System.Drawing.Size(272, 16);
            this.titleBar.TabIndex = 5;
            this.titleBar.Text = "EVTADOR - Model: VIRTUi";
            this.titleBar.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // Display
            this.Display.BackColor = System.Drawing.Color.Black;
            this.Display.Font = new System.Drawing.Font("LCD", 32.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Display.ForeColor = System.Drawing.Color.Red;
            this.Display.Location = new System.Drawing.Point(128, 64);
            this.Display.Name = "Display";
            this.Display.Size = new System.Drawing.Size(264, 52);
            this.Display.TabIndex = 3;
            this.Display.Text = "";
            this.Display.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // SecondaryUnitsLabel
            this.secondaryUnitsLabel.BackColor = System.Drawing.Color.Transparent;
            this.secondaryUnitsLabel.Font = new System.Drawing.Font("Arial Rounded MT Bold", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.secondaryUnitsLabel.ForeColor = System.Drawing.Color.Silver;
            this.secondaryUnitsLabel.Location = new System.Drawing.Point(440, 74);
            this.secondaryUnitsLabel.Name = "secondaryUnitsLabel";
            this.secondaryUnitsLabel.Size = new System.Drawing.Size(66, 18);
            this.secondaryUnitsLabel.TabIndex = 30;
            this.secondaryUnitsLabel.Text = "kg";
            this.secondaryUnitsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // PrimaryUnitsLabel
            this.primaryUnitsLabel.BackColor = System.Drawing.Color.Transparent;
            this.primaryUnitsLabel.Font = new System.Drawing.Font("Arial Rounded MT Bold", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.primaryUnitsLabel.ForeColor = System.Drawing.Color.Silver;
            this.primaryUnitsLabel.Location = new System.Drawing.Point(440, 55);
            this.primaryUnitsLabel.Name = "primaryUnitsLabel";
            this.primaryUnitsLabel.Size = new System.Drawing.Size(66, 18);
            this.primaryUnitsLabel.TabIndex = 29;
            this.primaryUnitsLabel.Text = "lb";
            this.primaryUnitsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // capacityLabel
            this.capacityLabel.BackColor = System.Drawing.Color.Transparent;
            this.capacityLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.capacityLabel.ForeColor = System.Drawing.Color.Gainsboro;
            this.capacityLabel.Location = new System.Drawing.Point(408, 104);
            this.capacityLabel.Name = "capacityLabel";
            this.capacityLabel.Size = new System.Drawing.Size(88, 21);
            this.capacityLabel.TabIndex = 31;
            this.capacityLabel.Text = "3000 x 0.15 lb";
            this.capacityLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // ntepInfo
            this.ntepInfo.BackColor = System.Drawing.Color.Transparent;
            this.ntepInfo.Location = new System.Drawing.Point(215, 122);
            this.ntepInfo.Name = "ntepInfo";
            this.ntepInfo.Size = new System.Drawing.Size(112, 32);
            this.ntepInfo.TabIndex = 32;
            this.ntepInfo.TabStop = false;
            this.ntepInfo.Paint += new System.Windows.Forms.PaintEventHandler(this.ntepInfo_Paint);
            // legalForTradeLabel
            this.legalForTradeLabel.BackColor = System.Drawing.Color.Transparent;
            this.legalForTradeLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.legalForTradeLabel.ForeColor = System.Drawing.Color.Red;
            this.legalForTradeLabel.Location = new System.Drawing.Point(186, 36);
            this.legalForTradeLabel.Name = "legalForTradeLabel";
            this.legalForTradeLabel.Size = new System.Drawing.Size(170, 19);
            this.legalForTradeLabel.TabIndex = 33;
            this.legalForTradeLabel.Text = "Not Legal For Trade";
            this.legalForTradeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.legalForTradeLabel.UseMnemonic = false;
            this.legalForTradeLabel.Visible = false;
            // status
            this.status.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.status.BackColor = System.Drawing.Color.Transparent;
            this.status.BorderColor = System.Drawing.Color.Maroon;
            this.status.Direction = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.status.EnableColorBorder = false;
            this.status.EnableGradient = false;
            this.status.LeftColor = System.Drawing.Color.WhiteSmoke;
            this.status.Location = new System.Drawing.Point(26, 231);
            this.status.Name = "status";
            this.status.RightColor = System.Drawing.Color.LightGray;
            this.status.Size = new System.Drawing.Size(109, 16);
            this.status.TabIndex = 34;
            this.status.Text = "Ready";
            this.status.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // cellError
            this.cellError.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cellError.BackColor = System.Drawing.Color.Transparent;
            this.cellError.BorderColor = System.Drawing.Color.Maroon;
            this.cellError.Direction = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.cellError.EnableColorBorder = false;
            this.cellError.EnableGradient = false;
            this.cellError.LeftColor = System.Drawing.Color.WhiteSmoke;
            this.cellError.Location = new System.Drawing.Point(144, 231);
            this.cellError.Name = "cellError";
            this.cellError.RightColor = System.Drawing.Color.LightGray;
            this.cellError.Size = new System.Drawing.Size(109, 16);
            this.cellError.TabIndex = 35;
            this.cellError.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // clcLabel
            this.clcLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.clcLabel.BackColor = System.Drawing.Color.Transparent;
            this.clcLabel.BorderColor = System.Drawing.Color.Maroon;
            this.clcLabel.Direction = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.clcLabel.EnableColorBorder = false;
            this.clcLabel.EnableGradient = false;
            this.clcLabel.LeftColor = System.Drawing.Color.WhiteSmoke;
            this.clcLabel.Location = new System.Drawing.Point(262, 231);
            this.clcLabel.Name = "clcLabel";
            this.clcLabel.RightColor = System.Drawing.Color.LightGray;
            this.clcLabel.Size = new System.Drawing.Size(109, 16);
            this.clcLabel.TabIndex = 36;
            this.clcLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // secCapLabel
            this.secCapLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.secCapLabel.BackColor = System.Drawing.Color.Transparent;
            this.secCapLabel.BorderColor = System.Drawing.Color.Maroon;
            this.secCapLabel.Direction = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.secCapLabel.EnableColorBorder = false;
            this.secCapLabel.EnableGradient = false;
            this.secCapLabel.LeftColor = System.Drawing.Color.WhiteSmoke;
            this.secCapLabel.Location = new System.Drawing.Point(380, 231);
            this.secCapLabel.Name = "secCapLabel";
            this.secCapLabel.RightColor = System.Drawing.Color.LightGray;
            this.secCapLabel.Size = new System.Drawing.Size(109, 16);
            this.secCapLabel.TabIndex = 37;
            this.secCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // notifyIcon
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "VIRTUi";
            this.notifyIcon.Visible = true;
            // SmallIndicatorView
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.BackColor = System.Drawing.Color.Gray;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(512, 264);
            this.ControlBox = false;
            this.Controls.Add(this.secCapLabel);
            this.Controls.Add(this.clcLabel);
            this.Controls.Add(this.cellError);
            this.Controls.Add(this.status);
            this.Controls.Add(this.legalForTradeLabel);
            this.Controls.Add(this.ntepInfo);
            this.Controls.Add(this.capacityLabel);
            this.Controls.Add(this.secondaryUnitsLabel);
            this.Controls.Add(this.primaryUnitsLabel);
            this.Controls.Add(this.Display);
            this.Controls.Add(this.netIndicator);
            this.Controls.Add(this.zeroIndicator);
            this.Controls.Add(this.grossIndicator);
            this.Controls.Add(this.motionIndicator);
            this.Controls.Add(this.primaryIndicator);
            this.Controls.Add(this.secondaryIndicator);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SmallIndicatorView";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "VIRTUi";
            this.SizeChanged += new System.EventHandler(this.SmallIndicatorView_SizeChanged);
            this.Load += new System.EventHandler(this.SmallIndicatorView_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The window-control buttons are created outside InitializeComponent and are not in the
        /// components container, so they are disposed here by hand.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed parts are released only when disposing is true; unsubscribing first stops
            // scale events from reaching a form being torn down.
            if (disposing)
            {
                this.ReleaseCurrentScale();
                if (this.switchViewButton != null)
                {
                    this.switchViewButton.Dispose();
                }
                if (this.minimizeButton != null)
                {
                    this.minimizeButton.Dispose();
                }
                if (this.closeButton != null)
                {
                    this.closeButton.Dispose();
                }
                // The container owns the tooltip and tray icon created in InitializeComponent.
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            // The base class disposes its own parts last, after this view's.
            base.Dispose(disposing);
        }

        /// <summary>
        /// These delegate types let GetStatusMessage and SetStatusMessage pass themselves to Invoke
        /// and BeginInvoke.
        /// </summary>
        private delegate string GetStatusMessageInvoker();

        private delegate void SetStatusMessageInvoker(string message);
	}
}
