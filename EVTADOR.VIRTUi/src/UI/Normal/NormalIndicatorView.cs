/*
 * Hosts the desktop window of a weighing indicator. It stacks one display control per enabled
 * scale, places the row of front panel buttons under them, draws a background bitmap sized to that
 * stack, and routes status text, cell errors and diagnostic alerts to the status bar and to
 * desktop alerts. The kernel-taking constructor reads the TitleWeight setting and creates the
 * fonts, then calls the base Initialize. InitializeWeightDisplay sets m_scaleCount, which
 * InitializeFrontPanelButtons reads to pick the button row, and it calls InitializeBackgroundImage
 * as its last step. Handlers that can run off the UI thread check InvokeRequired and marshal
 * themselves back before they touch the title or the status bar, and the subscriptions made in
 * Load and UpdateCurrentScale are removed again in FormClosing.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Castle.MicroKernel;
using Infragistics.Win;
using Infragistics.Win.UltraWinStatusBar;
using log4net;
using EVTADOR.VIRTUi.Printing;
using EVTADOR.VIRTUi.Properties;
using EVTADOR.VIRTUi.Scale;
using EVTADOR.VIRTUi.Settings;
using EVTADOR.Windows.Forms;
using EVTADOR.Windows.Forms.MVC;
using Timer=System.Threading.Timer;

namespace EVTADOR.VIRTUi.UI.Normal
{
    /// <summary>
    /// Fills in the layout, message and scale hooks of IndicatorViewBase. Settings, the controller
    /// factory and each scale display control are resolved from the Castle kernel given to the
    /// constructor.
    /// </summary>
    public class NormalIndicatorView : IndicatorViewBase
    {  
        #region Constants

        /// <summary>
        /// These are indexes into statusBar.Panels, in the order the panels are added in
        /// InitializeComponent. Panel 4 holds the logon picture box.
        /// </summary>
        internal const int CELL_PANEL = 1;
        internal const int CLC_PANEL = 2;
        internal const int LOGON_PANEL = 4;
        internal const int SECCAP_PANEL = 3;
        /// <summary>
        /// STATUS_PANEL is the spring-sized panel that starts out as Ready, and GetStatusMessage
        /// and SetStatusMessage both go through it. CELL_PANEL is written by DisplayCellError.
        /// </summary>
        internal const int STATUS_PANEL = 0;

        #endregion

        #region Delegates

        /// <summary>
        /// Each delegate has the same signature as the method that passes itself to Invoke or
        /// BeginInvoke when it is called off the UI thread, so the marshalled call runs that same
        /// method again.
        /// </summary>
        private delegate void DisplayErrorNotificationInvoker(string errorMessage);

        private delegate string GetStatusMessageInvoker();

        private delegate void SetStatusMessageInvoker(string message);

        #endregion

        #region Instance Fields

        /// <summary>
        /// The scale whose WeightAvailable and KeyedTareRequired events are hooked right now. It is
        /// null until UpdateCurrentScale first succeeds, and it is replaced only there.
        /// </summary>
        private IScaleController m_currentScale;
        /// <summary>
        /// Both fonts belong to this form and are released in Dispose. In this class they are used
        /// only for the text drawn onto the background bitmap.
        /// </summary>
        private Font m_tahomaEight;
        private Font m_tahomaEleven;
        /// <summary>
        /// Stays null when the designer constructor is used, so GetControllerFactory and
        /// InitializeWeightDisplay need the kernel-taking constructor, or their Resolve calls throw
        /// NullReferenceException.
        /// </summary>
        private readonly IKernel m_kernel;
        /// <summary>
        /// When true, weight readings, Invalid, Overload and Error are written to the window title.
        /// When false, the title keeps the text set in InitializeComponent.
        /// </summary>
        private bool m_titleWeight;
        /// <summary>
        /// Each entry is 115 pixels below the one before, which matches one scale display row, so
        /// entry n puts the button row under n stacked displays. For example, two scales give 173 +
        /// 115 = 288.
        /// </summary>
        private static int[] BUTTON_Y_POSITIONS = new[] { 173, 288, 403, 518, 633 };
        /// <summary>
        /// The number of scale display rows in the current layout. It sizes the form and selects
        /// the button row, and it is changed only when InitializeWeightDisplay finds at least one
        /// enabled scale.
        /// </summary>
        private int m_scaleCount = 1;
        /// <summary>
        /// A single logger shared by every instance, named after the declaring type.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Construction and Finalization

        /// <summary>
        /// The designer uses this constructor. It has no kernel and does not call Initialize, so
        /// the view has no working scale logic.
        /// </summary>
        public NormalIndicatorView()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering NormalIndicatorView");
            try
            {
                // Only the controls are built and the form is registered with FormPosManager here.
                // No fonts, settings or scale layout are set up on this path.
                InitializeComponent();
                FormPosManager.GetInstance().RegisterForm(this);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting NormalIndicatorView");
            }

        }

        /// <summary>
        /// The base constructor runs with the same kernel before this body, so it runs before
        /// InitializeComponent creates any of this form's controls.
        /// </summary>
        public NormalIndicatorView(IKernel kernel)
            : base(kernel)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering NormalIndicatorView");
            try
            {
                InitializeComponent();
                FormPosManager.GetInstance().RegisterForm(this);
                // The kernel is stored before anything is resolved from it. Both the settings
                // lookup below and Initialize depend on it.
                m_kernel = kernel;

                // The TitleWeight setting is read once at construction, so a later change to it
                // does not take effect until the view is rebuilt.
                var settings = m_kernel.Resolve<IApplicationSettings>();
                // The setting is copied into a field, so the handlers never read
                // IApplicationSettings again.
                m_titleWeight = settings.TitleWeight;
                m_tahomaEight = new Font("Tahoma", 8f);
                m_tahomaEleven = new Font("Tahoma", 11f);
                // The fonts must be created before Initialize, because the background drawing uses
                // them when the layout is built.
                Initialize();
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting NormalIndicatorView");
            }

        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Writes the cell panel directly with no InvokeRequired check, so callers must already be
        /// on the UI thread.
        /// </summary>
        protected override void DisplayCellError(string message)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering DisplayCellError");
            try
            {
                statusBar.Panels[CELL_PANEL].Text = message;
            }
            finally
            {
              
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting DisplayCellError");
            }
        }

        protected override void DisplayErrorNotification(string errorMessage)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering DisplayErrorNotification");
            try
            {
                // BeginInvoke does not block the thread that raised the error, which is unlike the
                // status message methods that use Invoke.
                if(this.InvokeRequired)
                {
                    // The posted call runs this same method again on the UI thread. There
                    // InvokeRequired is false, and the alert is built.
                    var invoker = new DisplayErrorNotificationInvoker(DisplayErrorNotification);
                    this.BeginInvoke(invoker, errorMessage);
                    // Returning here stops the alert from being built a second time on the calling
                    // thread.
                    return;
                }

                // The body is assembled as paragraph-tagged text for the desktop alert, and
                // errorMessage is inserted into it unchanged.
                var text = new StringBuilder();
                text.Append("<p>Diagnostic Event Detected</p>");
                text.AppendFormat("<p>Type:{0}</p>", errorMessage);
                text.Append("<p>The error has been logged. Notify support if the error persists.</p>");
                // The alert caption, the formatted body and the alarm image from resources make up
                // one alert window. With the vertical display style set in InitializeComponent,
                // several alerts stack instead of replacing each other.
                var alert = new UltraDesktopAlertShowWindowInfo("Virtui2 Diagnostic Event", text.ToString(), Resources.alarm);
                // The sound is optional; if the file is missing, the alert still shows, only
                // without sound.
                var sound = Path.Combine(Application.StartupPath, "resources\\sounds\\error.wav");
                // The path is built from the application's startup folder, so it does not depend
                // on the current working directory.
                if(File.Exists(sound))
                    alert.Sound = sound;
                ultraDesktopAlert.Show(alert);   
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting DisplayErrorNotification");
            }
        }

        /// <summary>
        /// The factory is resolved from the kernel on every call, so the container's lifestyle
        /// decides whether the same instance comes back each time.
        /// </summary>
        protected override ControllerFactory GetControllerFactory()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering GetControllerFactory");
            try
            {
                return m_kernel.Resolve<NormalIndicatorControllerFactory>();
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting GetControllerFactory");
            }
        }

        /// <summary>
        /// The Y position comes from m_scaleCount. For example, with three enabled scales
        /// m_scaleCount is 3, and buttonTop is BUTTON_Y_POSITIONS[2] = 403.
        /// </summary>
        protected override void InitializeFrontPanelButtons()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering InitializeFrontPanelButtons");
            try
            {
                // BUTTON_Y_POSITIONS has five entries, so m_scaleCount must stay between 1 and 5;
                // a sixth enabled scale would throw IndexOutOfRangeException here. It works
                // because InitializeWeightDisplay sets m_scaleCount before this runs; if the order
                // is swapped, the buttons stay at the one-scale row.
                var buttonTop = BUTTON_Y_POSITIONS[m_scaleCount - 1];

                // Buttons are created once and moved on later calls, so a layout rebuild never
                // leaves a second set of buttons on the drawing surface.
                if (m_print == null)
                    m_print = new FrontPanelButton(mainDrawingSurface,
                                                           new Rectangle(new Point(357, buttonTop),
                                                                         new Size(93, 50)),
                                                           null, Resources.PRINTbutton,Resources.PRINTbutton_Glow);
                else
                    m_print.Location = new Point(357, buttonTop);
                // Each button is 93 wide, and the left edges step by 85 (17, 102, 187, 272, 357),
                // so each button overlaps its neighbour by 8 pixels.
                if (m_units == null)
                    m_units = new FrontPanelButton(mainDrawingSurface,
                                                           new Rectangle(new Point(272, buttonTop),
                                                                         new Size(93, 50)), null,
                                                           Resources.UNITSbutton, Resources.UNITSbutton_Glow);
                else
                    m_units.Location = new Point(272, buttonTop);
                if (m_tare == null)
                    m_tare = new FrontPanelButton(mainDrawingSurface,
                                                          new Rectangle(new Point(187, buttonTop),
                                                                        new Size(93, 50)), null, 
                                                          Resources.TAREbutton, Resources.TAREbutton_Glow);
                else
                    m_tare.Location = new Point(187, buttonTop);
                if (m_grossNet == null)
                    m_grossNet = new FrontPanelButton(mainDrawingSurface,
                                                              new Rectangle(new Point(102, buttonTop),
                                                                            new Size(93, 50)),
                                                              null, Resources.GNbutton, Resources.GNbutton_Glow);
                else
                    m_grossNet.Location = new Point(102, buttonTop);
                // The zero button is leftmost at x = 17, and print is rightmost at x = 357, ending
                // at 450.
                if (m_zero == null)
                    m_zero = new FrontPanelButton(mainDrawingSurface,
                                                          new Rectangle(new Point(17, buttonTop), new Size(93, 50)),
                                                          null, Resources.ZERObutton, Resources.ZERObutton_Glow);
                else
                    m_zero.Location = new Point(17, buttonTop);
            }
            finally
            {
              
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting InitializeFrontPanelButtons");
            }
        }

        protected override void InitializeWeightDisplay()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering InitializeWeightDisplay");
            try
            {
                // Every child of the drawing surface is removed here, not only the scale displays.
                if (mainDrawingSurface.Controls.Count > 0)
                {
                    // Children are removed from the last index down, so removing one does not
                    // shift the indexes still to be visited. Each one is detached and disposed so
                    // the old scale displays do not keep their handles.
                    for (int i = mainDrawingSurface.Controls.Count - 1; i >= 0; i--)
                    {
                        // Visible is set false and Parent cleared before Dispose, so the control
                        // is hidden and detached before its handle is released.
                        Control child = mainDrawingSurface.Controls[i];
                        mainDrawingSurface.Controls.Remove(child);
                        child.Visible = false;
                        child.Parent = null;
                        child.Dispose();
                    }
                    mainDrawingSurface.Controls.Clear();
                }

                // Row heights and the width come from the three screen images, so the layout
                // follows the size of that artwork.
                var topHeight = Resources.VIRTUiScreen_Top.Height;
                var bottomHeight = Resources.VIRTUiScreen_Bottom.Height;
                var scaleHeight = Resources.VIRTUiScreen_Middle.Height;
                var scaleWidth = Resources.VIRTUiScreen_Middle.Width;

                int displayCount = 0;
                // Scales are visited in array order, so the displays run top to bottom in
                // scale-number order.
                for (int i = 0; i < Indicator.Scales.Length; i++)
                {

                    if (Indicator.Scales[i].Enabled)
                    {
                        // Displays stack straight under the top image and use displayCount, not i,
                        // so disabled scales leave no gaps. For example, with the top image 100
                        // high and the middle 115, the second enabled display sits at 100 + 115 =
                        // 215.
                        var locationY = topHeight + (scaleHeight * displayCount);

                        var kargs = new Hashtable();
                        // The scale number passed to the container is one-based, so it maps to the
                        // same index used by Indicator.Scales[ScaleNumber - 1] in the weight
                        // handler.
                        kargs.Add("scaleNumber", i + 1);
                        // The Hashtable hands scaleNumber to the container as a named constructor
                        // argument for the display control.
                        var weightDisplay = m_kernel.Resolve<NormalScaleDisplayControl>(kargs);

                        weightDisplay.Size = new Size(scaleWidth, scaleHeight);
                        weightDisplay.Location = new Point(0, locationY);
                        // Names use the display position and not the scale number. If scales 1 and
                        // 3 are enabled, their displays are NormalScaleDisplayControl0 and
                        // NormalScaleDisplayControl1.
                        weightDisplay.Name = "NormalScaleDisplayControl" + displayCount;
                        weightDisplay.Parent = mainDrawingSurface;

                        mainDrawingSurface.Controls.Add(weightDisplay);
                        displayCount++;
                    }
                }

                // When no scale is enabled, m_scaleCount keeps its earlier value, which is 1 on
                // first use. One placeholder display with scale number 0 is shown so the window
                // still has a body.
                if (displayCount > 0)
                {
                    // Only a real count of displays is stored, so the button row and form height
                    // match the number of visible rows.
                    m_scaleCount = displayCount;
                }
                else
                {
                    var locationY = topHeight;
                    var kargs = new Hashtable();
                    // Scale number 0 is outside the one-based range, so this placeholder matches
                    // no entry of Indicator.Scales.
                    kargs.Add("scaleNumber", 0);
                    var weightDisplay = m_kernel.Resolve<NormalScaleDisplayControl>(kargs);

                    weightDisplay.Size = new Size(scaleWidth, scaleHeight);
                    weightDisplay.Location = new Point(0, locationY);
                    // displayCount is 0 on this path, so the placeholder is named
                    // NormalScaleDisplayControl0.
                    weightDisplay.Name = "NormalScaleDisplayControl" + displayCount;
                    weightDisplay.Parent = mainDrawingSurface;

                    mainDrawingSurface.Controls.Add(weightDisplay);
                }

                var statusBarHeight = statusBar.Height;
                // The form height is the top, bottom, all scale rows and the status bar added
                // together. The menu strip height is added on the next line because ClientSize
                // includes it. For example, 100 + 80 + 2×115 + 25 = 435, plus 24 for the menu,
                // gives 459.
                var clientSize = new Size(scaleWidth, topHeight + bottomHeight + (scaleHeight * m_scaleCount) + statusBarHeight);
                ClientSize =  new Size(clientSize.Width, clientSize.Height + menuStrip1.Height);
                // The layout runs after ClientSize changes, so the docked drawing surface is laid
                // out against the new size before the background is drawn.
                mainDrawingSurface.PerformLayout();
                // The background is drawn for the drawing area only, without the status bar or
                // menu, so its height is smaller than the client size set above.
                InitializeBackgroundImage(new Size(scaleWidth, topHeight + bottomHeight + (scaleHeight * m_scaleCount)));
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting InitializeWeightDisplay");
            }
        }

        protected override void UpdateCurrentScale()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering UpdateCurrentScale");
            try
            {
                // The scale events are always wired: keyed tare requests need the keypad, and
                // the weight handler itself checks TitleWeight.
                {
                    // The old scale is unhooked before switching, so its events no longer update
                    // the title and the view is not called twice for one reading.
                    if(m_currentScale != null)
                    {
                        // Removal uses the same method groups as the subscription, so it takes off
                        // exactly those delegates. If the same scale is chosen again, it is
                        // unhooked and hooked once more, not hooked twice.
                        m_currentScale.WeightAvailable -= m_currentScale_WeightAvailable;
                        m_currentScale.KeyedTareRequired -= m_currentScale_KeyedTareRequired;
                    }

                    // If Indicator.CurrentScale is null, the next line throws. The catch below
                    // logs the error, and m_currentScale is left null with nothing subscribed.
                    m_currentScale = Indicator.CurrentScale;
                    m_currentScale.WeightAvailable += m_currentScale_WeightAvailable;
                    m_currentScale.KeyedTareRequired += m_currentScale_KeyedTareRequired;
                }
            }
            catch(Exception ex)
            {
                // The error is logged and not rethrown, so callers of UpdateCurrentScale do not
                // see the failure.
                m_logger.Error(ex);
            }
            finally
            {
              
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting UpdateCurrentScale");
            }
        }

        void Indicator_CommunicationsError(object sender, CommunicationsErrorEventArgs e)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering Indicator_CommunicationsError");
            try
            {
                // Invoke re-enters this handler on the UI thread. The title changes to "Error"
                // only when the title is being used to show weight.
                if (InvokeRequired)
                {
                    EventHandler<CommunicationsErrorEventArgs> invoker = Indicator_CommunicationsError;
                    // The sender is replaced with this form when the handler is called again,
                    // which does no harm because the handler never reads sender.
                    Invoke(invoker, new object[] { this, e });
                }
                else
                {
                    if (m_titleWeight)
                    {
                        // The title stays Error until the next weight reading overwrites it.
                        Text = "Error";
                    }
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting Indicator_CommunicationsError");
            }
        }

        /// <summary>
        /// Each call makes a new bitmap at the given size and swaps it into the drawing surface.
        /// </summary>
        void InitializeBackgroundImage(Size clientSize)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering InitializeBackgroundImage");
            try
            {
                var bitmap = new Bitmap(clientSize.Width, clientSize.Height);
                // The Graphics object is disposed as soon as drawing ends, before the bitmap is
                // handed to the picture box.
                var g = Graphics.FromImage(bitmap);

                var topY = 0;
                // The bottom image is anchored to the bitmap's bottom edge. The scale displays
                // cover the space in between, so the middle image is never drawn here.
                var bottomY = clientSize.Height - Resources.VIRTUiScreen_Bottom.Height;
                // The top image goes at y = 0. For example, with a height of 410 and a bottom
                // image 80 high, the bottom image starts at 410 − 80 = 330.
                g.DrawImage(Resources.VIRTUiScreen_Top, 0, topY);
                g.DrawImage(Resources.VIRTUiScreen_Bottom, 0, bottomY);
                // The label text is drawn at fixed pixel positions near the top, so it stays in
                // place whatever the scale count.
                g.DrawString("Class: III/IIIL", m_tahomaEight, Brushes.LightGray, 210, 40);
                g.DrawString("n", m_tahomaEight, Brushes.LightGray, 290, 40);
                g.DrawString("max", m_tahomaEight, Brushes.LightGray, 296, 43);
                g.DrawString(": 10000", m_tahomaEight, Brushes.LightGray, 318, 40);
                g.DrawString(Resources.NTEPCCNumber, m_tahomaEight, Brushes.LightGray, 470, 40);
                g.DrawString(String.Format(Resources.ManufacturerModelName),m_tahomaEleven,Brushes.WhiteSmoke,372,13);
                g.Dispose();
                // The background of the layout before is released once replaced.
                var previousBitmap = mainDrawingSurface.Image;
                // The old image is disposed only after the new one is assigned, so the picture box
                // is never left holding a disposed image.
                mainDrawingSurface.Image = bitmap;
                if (previousBitmap != null)
                    previousBitmap.Dispose();

            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting InitializeBackgroundImage");
            }
        }

        void m_currentScale_WeightAvailable(object sender, WeightAvailableEventArgs e)
        {
            // Invoke blocks the scale thread until the title is updated, so readings are applied
            // one at a time and in order.
            if(InvokeRequired)
            {
                EventHandler<WeightAvailableEventArgs> invoker = m_currentScale_WeightAvailable;
                Invoke(invoker, new object[] { sender, e });
            }
            else
            {
                // An ObjectDisposedException thrown while the form is being torn down is
                // swallowed, so a late reading does not fail on the scale's thread.
                try
                {
                    if (m_titleWeight)
                    {
                        // For example, if DisplayWeight shows 12.5, the units are lb and the scale
                        // is named Scale 1, a stable reading gives "Scale 1: 12.5 lb " with a
                        // trailing space, and an unstable one gives "Scale 1: 12.5 lb [M]".
                        var snapshot = e.Snapshot;
                        // A valid reading is checked first. When a snapshot is both invalid and
                        // overloaded, the title shows "Invalid".
                        if((!snapshot.IsInvalid)
                            && (!snapshot.IsOverload))
                        {
                            // ScaleNumber is one-based. A snapshot with scale number 0 would index
                            // -1 and throw, and this catch does not handle that. An unstable
                            // reading gets the [M] marker.
                            Text = String.Format("{3}: {0} {1} {2}", snapshot.DisplayWeight, snapshot.PrintableUnitsString, (snapshot.IsStable ? "" : "[M]"), Indicator.Scales[snapshot.ScaleNumber - 1].Name);
                        }
                        else if(snapshot.IsInvalid)
                            Text = "Invalid";
                        else if(snapshot.IsOverload)
                            Text = "Overload";
                    }
                }
                catch(ObjectDisposedException)
                {
                }
            }
        }
       

        void NormalIndicatorView_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering NormalIndicatorView_FormClosing");
            try
            {
                // This unsubscribes the handlers added in Load and UpdateCurrentScale, so the
                // indicator and its scale no longer hold on to a closed form.
                Indicator.CommunicationsError -= Indicator_CommunicationsError;
                // m_currentScale is still null if UpdateCurrentScale has never succeeded, and then
                // there is nothing to unhook.
                if (m_currentScale != null)
                {
                    m_currentScale.WeightAvailable -= m_currentScale_WeightAvailable;
                    m_currentScale.KeyedTareRequired -= m_currentScale_KeyedTareRequired;
                }
            }
            finally
            {
              
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting NormalIndicatorView_FormClosing");
            }
        }

        void NormalIndicatorView_Load(object sender, EventArgs e)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering NormalIndicatorView_Load");
            try
            {
                // This subscription is paired with the removal in NormalIndicatorView_FormClosing.
                Indicator.CommunicationsError += Indicator_CommunicationsError;
            }
            finally
            {
              
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting NormalIndicatorView_Load");
            }
        }

        public override string GetStatusMessage()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering GetStatusMessage");
            try
            {
                if(InvokeRequired)
                {
                    var invoker = new GetStatusMessageInvoker(GetStatusMessage);
                    // This runs the read on the UI thread and blocks until the text comes back, so
                    // the caller gets the panel text and not a pending call.
                    return (string) Invoke(invoker);
                }
                // On the UI thread the panel text is read directly, and the logging in finally
                // still runs on both paths.
                return statusBar.Panels[STATUS_PANEL].Text;
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting GetStatusMessage");
            }
        }

        public override void SetStatusMessage(string message)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering SetStatusMessage");
            try
            {
                if(InvokeRequired)
                {
                    var invoker = new SetStatusMessageInvoker(SetStatusMessage);
                    // Invoke waits for the UI thread, so the panel already shows the new text when
                    // SetStatusMessage returns to a background caller.
                    Invoke(invoker, message);
                }
                else
                {
                    try
                    {
                        // Write failures are only written to trace output, so a status message is
                        // never allowed to throw back to a background caller.
                        statusBar.Panels[STATUS_PANEL].Text = message;
                    }
                    catch(Exception ex)
                    {
                        // The failure goes to Trace, not to m_logger, so it appears only where a
                        // trace listener is configured.
                        System.Diagnostics.Trace.WriteLine("Error when trying to write message to status bar:" + ex.ToString());
                    }
                }
            }
            finally
            {
             
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting SetStatusMessage");
            }
        }

        #endregion

        #region Windows Designer Generated Code

        /// <summary>
        /// Builds the status bar with five panels, the docked drawing surface, the menu strip and
        /// the desktop alert, and wires Load and FormClosing. MinimizeBox, Opacity and TopMost are
        /// read from appSettings through AppSettingsReader, which throws if a key is missing or
        /// cannot be converted to the requested type.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel4 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel5 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NormalIndicatorView));
            Infragistics.Win.Appearance ultraDesktopAlertIcon = new Infragistics.Win.Appearance();
            System.Configuration.AppSettingsReader settingsReader1 = new System.Configuration.AppSettingsReader();
            this.logonStatus = new System.Windows.Forms.PictureBox();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.imageListMenu = new System.Windows.Forms.ImageList(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.mainDrawingSurface = new System.Windows.Forms.PictureBox();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loginToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logoffToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.userManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.smallViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.applicationConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.communicationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.displayConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.virtuiConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.resetCommunicationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ultraDesktopAlert = new Infragistics.Win.Misc.UltraDesktopAlert(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.logonStatus)).BeginInit();
            this.statusBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainDrawingSurface)).BeginInit();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDesktopAlert)).BeginInit();
            this.SuspendLayout();
            // 
            // logonStatus
            // 
            this.logonStatus.BackColor = System.Drawing.Color.Transparent;
            this.logonStatus.Location = new System.Drawing.Point(615, 3);
            this.logonStatus.Name = "logonStatus";
            this.logonStatus.Size = new System.Drawing.Size(18, 21);
            this.logonStatus.TabIndex = 35;
            this.logonStatus.TabStop = false;
            // 
            // statusBar
            // 
            this.statusBar.Controls.Add(this.logonStatus);
            this.statusBar.Location = new System.Drawing.Point(0, 382);
            this.statusBar.Name = "statusBar";
            statusPanel1.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            statusPanel1.Text = "Ready";
            statusPanel1.Width = 175;
            statusPanel2.Width = 75;
            statusPanel5.Control = this.logonStatus;
            statusPanel5.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.ControlContainer;
            statusPanel5.Width = 20;
            this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            statusPanel1,
            statusPanel2,
            statusPanel3,
            statusPanel4,
            statusPanel5});
            this.statusBar.Size = new System.Drawing.Size(634, 25);
            this.statusBar.TabIndex = 31;
            // 
            // imageListMenu
            // 
            this.imageListMenu.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMenu.ImageStream")));
            this.imageListMenu.TransparentColor = System.Drawing.Color.Magenta;
            this.imageListMenu.Images.SetKeyName(0, "");
            this.imageListMenu.Images.SetKeyName(1, "");
            this.imageListMenu.Images.SetKeyName(2, "");
            this.imageListMenu.Images.SetKeyName(3, "");
            this.imageListMenu.Images.SetKeyName(4, "");
            this.imageListMenu.Images.SetKeyName(5, "");
            this.imageListMenu.Images.SetKeyName(6, "");
            this.imageListMenu.Images.SetKeyName(7, "");
            this.imageListMenu.Images.SetKeyName(8, "");
            this.imageListMenu.Images.SetKeyName(9, "");
            this.imageListMenu.Images.SetKeyName(10, "");
            this.imageListMenu.Images.SetKeyName(11, "");
            this.imageListMenu.Images.SetKeyName(12, "");
            this.imageListMenu.Images.SetKeyName(13, "");
            this.imageListMenu.Images.SetKeyName(14, "");
            this.imageListMenu.Images.SetKeyName(15, "");
            this.imageListMenu.Images.SetKeyName(16, "");
            this.imageListMenu.Images.SetKeyName(17, "");
            this.imageListMenu.Images.SetKeyName(18, "");
            this.imageListMenu.Images.SetKeyName(19, "");
            this.imageListMenu.Images.SetKeyName(20, "");
            this.imageListMenu.Images.SetKeyName(21, "App.ico");
            // 
            // notifyIcon
            // 
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "VIRTUi";
            this.notifyIcon.Visible = true;
            // 
            // mainDrawingSurface
            // 
            this.mainDrawingSurface.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainDrawingSurface.Location = new System.Drawing.Point(0, 24);
            this.mainDrawingSurface.Name = "mainDrawingSurface";
            this.mainDrawingSurface.Size = new System.Drawing.Size(634, 358);
            this.mainDrawingSurface.TabIndex = 35;
            this.mainDrawingSurface.TabStop = false;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(634, 24);
            this.menuStrip1.TabIndex = 40;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loginToolStripMenuItem,
            this.logoffToolStripMenuItem,
            this.userManagerToolStripMenuItem,
            this.toolStripMenuItem1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // loginToolStripMenuItem
            // 
            this.loginToolStripMenuItem.Image = global::EVTADOR.VIRTUi.Properties.Resources.login16;
            this.loginToolStripMenuItem.Name = "loginToolStripMenuItem";
            this.loginToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.loginToolStripMenuItem.Text = "Login...";
            // 
            // logoffToolStripMenuItem
            // 
            this.logoffToolStripMenuItem.Image = global::EVTADOR.VIRTUi.Properties.Resources.logout16;
            this.logoffToolStripMenuItem.Name = "logoffToolStripMenuItem";
            this.logoffToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.logoffToolStripMenuItem.Text = "Logoff";
            // 
            // userManagerToolStripMenuItem
            // 
            this.userManagerToolStripMenuItem.Image = global::EVTADOR.VIRTUi.Properties.Resources.users_16;
            this.userManagerToolStripMenuItem.Name = "userManagerToolStripMenuItem";
            this.userManagerToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.userManagerToolStripMenuItem.Text = "User Manager";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(149, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Image = global::EVTADOR.VIRTUi.Properties.Resources.exit_16;
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.editToolStripMenuItem.Text = "&Edit";
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Image = global::EVTADOR.VIRTUi.Properties.Resources.copy_clipboard_16;
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
            this.copyToolStripMenuItem.Text = "&Copy";
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.smallViewToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.viewToolStripMenuItem.Text = "&View";
            this.viewToolStripMenuItem.Visible = false;
            // 
            // smallViewToolStripMenuItem
            // 
            this.smallViewToolStripMenuItem.Image = global::EVTADOR.VIRTUi.Properties.Resources.process_16;
            this.smallViewToolStripMenuItem.Name = "smallViewToolStripMenuItem";
            this.smallViewToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.smallViewToolStripMenuItem.Text = "Small View";
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.applicationConfigurationToolStripMenuItem,
            this.toolStripMenuItem2,
            this.communicationsToolStripMenuItem,
            this.toolStripMenuItem3,
            this.displayConfigurationToolStripMenuItem,
            this.toolStripMenuItem4,
            this.virtuiConfigurationToolStripMenuItem});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(58, 20);
            this.settingsToolStripMenuItem.Text = "&Settings";
            // 
            // applicationConfigurationToolStripMenuItem
            // 
            this.applicationConfigurationToolStripMenuItem.Name = "applicationConfigurationToolStripMenuItem";
            this.applicationConfigurationToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
            this.applicationConfigurationToolStripMenuItem.Text = "Application Configuration...";
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(214, 6);
            // 
            // communicationsToolStripMenuItem
            // 
            this.communicationsToolStripMenuItem.Image = global::EVTADOR.VIRTUi.Properties.Resources.ftp_connect16;
            this.communicationsToolStripMenuItem.Name = "communicationsToolStripMenuItem";
            this.communicationsToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
            this.communicationsToolStripMenuItem.Text = "Communications...";
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(214, 6);
            // 
            // displayConfigurationToolStripMenuItem
            // 
            this.displayConfigurationToolStripMenuItem.Image = global::EVTADOR.VIRTUi.Properties.Resources.window_options_16;
            this.displayConfigurationToolStripMenuItem.Name = "displayConfigurationToolStripMenuItem";
            this.displayConfigurationToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
            this.displayConfigurationToolStripMenuItem.Text = "Display Configuration...";
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(214, 6);
            // 
            // virtuiConfigurationToolStripMenuItem
            // 
            this.virtuiConfigurationToolStripMenuItem.Image = global::EVTADOR.VIRTUi.Properties.Resources.logo_48;
            this.virtuiConfigurationToolStripMenuItem.Name = "virtuiConfigurationToolStripMenuItem";
            this.virtuiConfigurationToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
            this.virtuiConfigurationToolStripMenuItem.Text = "Virtui2 Configuration...";
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contentsToolStripMenuItem,
            this.toolStripMenuItem5,
            this.resetCommunicationsToolStripMenuItem,
            this.toolStripMenuItem6,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // contentsToolStripMenuItem
            // 
            this.contentsToolStripMenuItem.Image = global::EVTADOR.VIRTUi.Properties.Resources.help_16;
            this.contentsToolStripMenuItem.Name = "contentsToolStripMenuItem";
            this.contentsToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.contentsToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.contentsToolStripMenuItem.Text = "&Contents...";
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(190, 6);
            // 
            // resetCommunicationsToolStripMenuItem
            // 
            this.resetCommunicationsToolStripMenuItem.Name = "resetCommunicationsToolStripMenuItem";
            this.resetCommunicationsToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.resetCommunicationsToolStripMenuItem.Text = "Reset Communications";
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(190, 6);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Image = global::EVTADOR.VIRTUi.Properties.Resources.about_16;
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.aboutToolStripMenuItem.Text = "&About...";
            // 
            // ultraDesktopAlertIcon
            // 
            ultraDesktopAlertIcon.Image = global::EVTADOR.VIRTUi.Properties.Resources.help_16;
            this.ultraDesktopAlert.CaptionAreaAppearance = ultraDesktopAlertIcon;
            this.ultraDesktopAlert.MultipleWindowDisplayStyle = Infragistics.Win.Misc.MultipleWindowDisplayStyle.Vertical;
            this.ultraDesktopAlert.Style = Infragistics.Win.Misc.DesktopAlertStyle.Office2007;
            this.ultraDesktopAlert.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;
            // 
            // NormalIndicatorView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(634, 407);
            this.Controls.Add(this.mainDrawingSurface);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.statusBar);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.MinimizeBox = ((bool)(settingsReader1.GetValue("MinimizeBox", typeof(bool))));
            this.Name = "NormalIndicatorView";
            this.Opacity = ((double)(settingsReader1.GetValue("Opacity", typeof(double))));
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Northwind Scales - VIRTUi2";
            this.TopMost = ((bool)(settingsReader1.GetValue("TopMost", typeof(bool))));
            this.Load += new System.EventHandler(this.NormalIndicatorView_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NormalIndicatorView_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.logonStatus)).EndInit();
            this.statusBar.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainDrawingSurface)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDesktopAlert)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The fonts are created in code and not in components, so they must be disposed
                // here by hand.
                if (m_tahomaEight != null)
                    m_tahomaEight.Dispose();
                if (m_tahomaEleven != null)
                    m_tahomaEleven.Dispose();
                // The designer-created components (image list, tool tip, notify icon and desktop
                // alert) are disposed through this container.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The base Dispose runs last, after the fonts and components owned here are released.
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated fields
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Internal fields can be reached by other types in the same assembly.
        /// </summary>
        internal OpenFileDialog openFileDialog;
        internal SaveFileDialog saveFileDialog;
        /// <summary>
        /// Its panels are addressed by the index constants at the top of the class.
        /// </summary>
        internal UltraStatusBar statusBar;
        internal ImageList imageListMenu;
        internal ToolTip toolTip;
        internal PictureBox logonStatus;
        internal NotifyIcon notifyIcon;
        /// <summary>
        /// Holds the scale display controls, is handed to each front panel button, and shows the
        /// background bitmap built in InitializeBackgroundImage.
        /// </summary>
        internal PictureBox mainDrawingSurface;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        internal ToolStripMenuItem loginToolStripMenuItem;
        internal ToolStripMenuItem logoffToolStripMenuItem;
        internal ToolStripMenuItem userManagerToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        internal ToolStripMenuItem exitToolStripMenuItem;
        internal ToolStripMenuItem editToolStripMenuItem;
        internal ToolStripMenuItem viewToolStripMenuItem;
        internal ToolStripMenuItem settingsToolStripMenuItem;
        internal ToolStripMenuItem helpToolStripMenuItem;
        internal ToolStripMenuItem copyToolStripMenuItem;
        internal ToolStripMenuItem smallViewToolStripMenuItem;
        internal ToolStripMenuItem applicationConfigurationToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        internal ToolStripMenuItem communicationsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        internal ToolStripMenuItem displayConfigurationToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem4;
        internal ToolStripMenuItem virtuiConfigurationToolStripMenuItem;
        internal ToolStripMenuItem contentsToolStripMenuItem;
        internal ToolStripMenuItem aboutToolStripMenuItem;
        private Infragistics.Win.Misc.UltraDesktopAlert ultraDesktopAlert;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripSeparator toolStripMenuItem5;
        internal ToolStripMenuItem resetCommunicationsToolStripMenuItem;

        #endregion
    }
}
