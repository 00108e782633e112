/*
 * Draws one scale's live readout as a fixed-layout panel: mode, units, center-of-zero and
 * stability icons, the weight or a status word, tare, capacity labels, the scale name and a
 * selection frame. The constructor that takes a kernel resolves the settings manager. When it is
 * also given an indicator and a nonzero 1-based scale number, it subscribes to that scale's weight
 * and update-packet events and to the indicator's communications errors. Each handler marshals
 * itself onto the UI thread with Invoke, stores the new snapshot or label strings under a lock,
 * and calls Invalidate, so the Paint handler redraws from stored state. Clicking makes this scale
 * current on the indicator, and Dispose detaches the event subscriptions and releases the GDI
 * objects.
 */
#region Using Directives
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Reflection;
using System.Windows.Forms;
using Castle.Core;
using Castle.MicroKernel;
using Castle.Windsor;
using log4net;

using EVTADOR.Threading;
using EVTADOR.VIRTUi.Scale;
using EVTADOR.VIRTUi.Settings;

#endregion

namespace EVTADOR.VIRTUi.UI.Normal
{
    /// <summary>
    /// A User control that has a display cell pad as well as cal and adc counts
    /// </summary>
    [Transient]
    public class NormalScaleDisplayControl : UserControl
    {
        #region Private Member Variables

        /// <summary>
        /// One logger per class, named from the declaring type found by reflection, so the entry
        /// and exit messages below are filed under this control's type.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger( MethodInfo.GetCurrentMethod().DeclaringType );

        /// <summary>
        /// m_capacity, m_clc and m_sec hold the three label texts; they are set from the scale in
        /// the constructor and replaced by each update packet, always under m_updateLock when
        /// written by the handler.
        /// </summary>
        private string m_capacity;
        /// <summary>
        /// The RectangleF fields are fixed pixel positions within the 586 by 116 control sized in
        /// InitializeComponent; for example m_weightRect spans x 172 to 512, and the units box
        /// starts at 530, just past it.
        /// </summary>
        private RectangleF m_capacityRect;
        private RectangleF m_cellEmulatedRect;
        private StringFormat m_centerJustify;
        private string m_clc;
        private RectangleF m_clcRect;
        /// <summary>
        /// Guards the three label strings between the update-packet handler and Paint; m_weightLock
        /// plays the same role for m_snapshot.
        /// </summary>
        private readonly object m_updateLock = new object();
        private Pen m_dimGrayPen;
        /// <summary>
        /// Display color and font follow FormatSettings; they and m_displayColorBrush are rebuilt
        /// together whenever settings change.
        /// </summary>
        internal Color m_displayColor;
        private SolidBrush m_displayColorBrush;
        internal Font m_displayFont;
        private Font m_eightPoint;
        private Pen m_grayPen;
        /// <summary>
        /// Stays null on the designer constructor path, and with m_scaleNumber 0 the control never
        /// subscribes to it.
        /// </summary>
        private readonly IIndicator m_indicator;
        private readonly IKernel m_kernel;
        private SolidBrush m_lightGreyBrush;
        private RectangleF m_modeRect;

        private SolidBrush m_redBrush;
        private StringFormat m_rightJustify;
        private RectangleF m_scaleLabelRect;
        /// <summary>
        /// 1-based index into m_indicator.Scales; 0 means no scale is bound, so no scale events are
        /// wired and no scale name is drawn.
        /// </summary>
        private readonly int m_scaleNumber;
        private string m_sec;
        private RectangleF m_sectionCapacityRect;
        private Rectangle m_selectedScaleRect;
        private readonly ISettingsManager m_settingsManager;
        /// <summary>
        /// Latest weight reading, or null before the first reading and after a communications
        /// error; Paint draws nothing of its own while it is null.
        /// </summary>
        private WeightSnapshot m_snapshot;
        private RectangleF m_tareRect;
        private Font m_tenPoint;
        private Font m_twelvePoint;
        private RectangleF m_unitsRect;
        private Color m_virtuiOrange;
        private SolidBrush m_virtuiOrangeBrush;
        private Pen m_virtuiOrangePen;
        private RectangleF m_weightRect;
        private readonly object m_weightLock = new object();
        private SolidBrush m_whiteBrush;
        private System.ComponentModel.IContainer components;

        #endregion

        #region Constructors and Destructors 

        /// <summary>
        /// Initializes a new instance of the <see cref="NormalScaleDisplayControl"/> class.
        /// this is to make the designer work
        /// </summary>
        public NormalScaleDisplayControl()
        {
            // Entry and exit are logged only when Info is enabled, and the finally block logs the
            // exit even if setup throws.
            if ( m_logger.IsInfoEnabled )
            {
               m_logger.Info( "Entering NormalScaleDisplayControl" );
            }

            try
            {
                InitializeComponent();
                // UserPaint, with all painting done in WM_PAINT and optimized double buffering,
                // lets every Invalidate redraw the whole panel off-screen, which avoids flicker at
                // the rate weights arrive.
                SetStyle( ControlStyles.AllPaintingInWmPaint, true );
                SetStyle( ControlStyles.OptimizedDoubleBuffer, true );
                SetStyle( ControlStyles.UserPaint, true );

                // Right-justified, vertically centered format used for the weight and status
                // words, so they stay anchored at the right edge of m_weightRect whatever their
                // length.
                m_rightJustify = new StringFormat();
                m_rightJustify.LineAlignment = StringAlignment.Center;
                m_rightJustify.Alignment = StringAlignment.Far;

                // Centered format used only for the Gross/Net mode word.
                m_centerJustify = new StringFormat();
                m_centerJustify.LineAlignment = StringAlignment.Center;
                m_centerJustify.Alignment = StringAlignment.Center;

                // These three fonts are the only GDI objects the designer constructor creates;
                // Dispose releases them without null checks because every instance runs this
                // constructor.
                m_twelvePoint = new Font( "Tahoma", 12.0F );
                m_tenPoint = new Font( "Tahoma", 10.0F );
                m_eightPoint = new Font( "Tahoma", 8.0F );
            }
            finally
            {
                if ( m_logger.IsInfoEnabled )
                {
                    m_logger.Info( "Exiting NormalScaleDisplayControl" );
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NormalScaleDisplayControl"/> class.
        /// </summary>
        /// <param name="kernel">The kernel.</param>
        /// <param name="indicator">The indicator.</param>
        /// <param name="scaleNumber">The scale number.</param>
        public NormalScaleDisplayControl( IKernel kernel, IIndicator indicator, int scaleNumber )
            : this()
        {
            if ( m_logger.IsInfoEnabled )
            {
            	m_logger.Info("Entering NormalScaleDisplayControl");
       		}

            try
            {
                // The fields are set after : this() has already built the formats and fonts; the
                // kernel is used only to resolve the settings manager.
                m_kernel = kernel;
                m_indicator = indicator;
                m_scaleNumber = scaleNumber;

                m_settingsManager = m_kernel.Resolve<ISettingsManager>();
                // Subscribed whether or not an indicator is given; Dispose removes this handler.
                m_settingsManager.SettingsChanged += m_settingsManager_SettingsChanged;

                m_displayColor = Color.FromName( m_settingsManager.FormatSettings.DisplayColor );
                // Enum.Parse accepts a FontStyle member name, or a comma-separated combination
                // such as Bold, Italic that yields both flags; any other text throws, and the
                // constructor fails.
                var fontStyle = (FontStyle)Enum.Parse( typeof(FontStyle), m_settingsManager.FormatSettings.FontStyle );
                m_displayFont = new Font( m_settingsManager.FormatSettings.FontName, m_settingsManager.FormatSettings.FontSize, fontStyle );

                // Example: scaleNumber 2 wires Scales[1]. A null indicator or scale number 0
                // leaves the control showing only its background, because m_snapshot then stays
                // null.
                if ( ( m_indicator != null ) && ( m_scaleNumber != 0 ) )
                {
                    m_indicator.CommunicationsError += m_indicator_CommunicationsError;
                    m_indicator.Scales[ m_scaleNumber - 1 ].WeightAvailable += ScaleController_WeightAvailable;
                    m_indicator.Scales[ m_scaleNumber - 1 ].UpdatePacketReceived += ScaleController_UpdatePacketReceived;
                    // Initial label texts, so the capacity labels have values before the first
                    // update packet arrives.
                    m_clc = m_indicator.Scales[ m_scaleNumber - 1 ].ClcLabel;
                    m_sec = m_indicator.Scales[ m_scaleNumber - 1 ].SecLabel;
                    m_capacity = m_indicator.Scales[ m_scaleNumber - 1 ].CapacityLabel;
                }

                m_virtuiOrange = Color.FromArgb( 250, 166, 26 );
                m_virtuiOrangeBrush = new SolidBrush( m_virtuiOrange );
                m_displayColorBrush = new SolidBrush( m_displayColor );
                m_redBrush = new SolidBrush( Color.Red );
                m_lightGreyBrush = new SolidBrush( Color.LightGray );
                m_whiteBrush = new SolidBrush( Color.White );

                // The pens are two pixels wide and draw the status icons and the selection frame.
                m_virtuiOrangePen = new Pen( m_virtuiOrange, 2.0f );
                m_dimGrayPen = new Pen( Color.DimGray, 2.0f );
                m_grayPen = new Pen( Color.Gray, 2.0f );

                m_modeRect = new RectangleF( new PointF( 22.0f, 10.0f ), new SizeF( 60.0f, 26.0f ) );
                m_unitsRect = new RectangleF( new PointF( 530.0f, 12.0f ), new SizeF( 40.0f, 26.0f ) );
                m_capacityRect = new RectangleF( new PointF( 416.0f, 89.0f ), new SizeF( 142.0f, 18.0f ) );
                m_clcRect = new RectangleF( new PointF( 255.0f, 89.0f ), new SizeF( 142.0f, 18.0f ) );
                m_sectionCapacityRect = new RectangleF( new PointF( 95.0f, 89.0f ), new SizeF( 142.0f, 18.0f ) );
                m_weightRect = new RectangleF( new PointF( 172.0f, 12.0f ), new SizeF( 340.0f, 60.0f ) );
                m_tareRect = new RectangleF( new PointF( 376.0f, 66.0f ), new SizeF( 150.0f, 18.0f ) );
                m_scaleLabelRect = new RectangleF( new PointF( 98.0f, 12.0f ), new SizeF( 100.0f, 18.0f ) );
                // Frame drawn when this scale is current, spanning (15,2) to (570,110), so it
                // encloses nearly the whole control.
                m_selectedScaleRect = new Rectangle( new Point( 15, 2 ), new Size( 555, 108 ) );
                m_cellEmulatedRect = new RectangleF( new PointF( 98.0f, 66.0f ), new SizeF( 200.0f, 18.0f ) );
            }
            finally
            {
                if ( m_logger.IsInfoEnabled )
                {
                    m_logger.Info( "Exiting NormalScaleDisplayControl" );
                }
            }
        }

        #endregion

        /// <summary>
        /// Handles the CommunicationsError event of the m_indicator control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EVTADOR.VIRTUi.Scale.CommunicationsErrorEventArgs"/> instance containing the event data.</param>
        private void m_indicator_CommunicationsError( object sender, CommunicationsErrorEventArgs e )
        {
            if ( m_logger.IsInfoEnabled )
            {
                m_logger.Info( "Entering m_indicator_CommunicationsError" );
            }

            try
            {
                // A handler raised on another thread re-enters itself through Invoke. Invoke
                // blocks the caller until the UI thread has run the same method with the same
                // arguments, and on that thread InvokeRequired is false.
                if ( InvokeRequired == false )
                {
                    using ( var timedLock = TimedLock.Lock( m_weightLock ) )
                    {
                        // Clearing the snapshot makes Paint return early, so the stale weight and
                        // status icons disappear until a new reading arrives.
                        m_snapshot = null;
                    }
                    // Invalidate(false) repaints this control only, not any child controls.
                    Invalidate( false );
                }
                else
                {
                    var communicationsErrorEventHandler = new EventHandler<CommunicationsErrorEventArgs>( m_indicator_CommunicationsError );
                    Invoke( communicationsErrorEventHandler, new object[] { sender, e } );
                }
            }
            catch ( Exception )
            {
                // NOTE: if the form closes while a GUI update is running, invoke will fail
            }
            finally
            {
                if ( m_logger.IsInfoEnabled )
                {
                    m_logger.Info( "Exiting m_indicator_CommunicationsError" );
                }
            }
        }

        /// <summary>
        /// Handles the SettingsChanged event of the m_settingsManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void m_settingsManager_SettingsChanged( object sender, EventArgs e )
        {
            if ( m_logger.IsInfoEnabled )
            {
				m_logger.Info("Entering m_settingsManager_SettingsChanged");
            }

            try
            {
                // This handler has no catch, so an exception from Invoke or from parsing the
                // FontStyle text propagates to whoever raised SettingsChanged, after the exit log.
                if ( InvokeRequired == false )
                {
                    // Color, font and brush are rebuilt from FormatSettings on the UI thread, and
                    // Invalidate then repaints the weight and units with them. The font and brush
                    // they replace are released.
                    m_displayColor = Color.FromName( m_settingsManager.FormatSettings.DisplayColor );
                    var fontStyle = (FontStyle)Enum.Parse( typeof( FontStyle ), m_settingsManager.FormatSettings.FontStyle );
                    m_displayFont?.Dispose();
                    m_displayColorBrush?.Dispose();
                    m_displayFont = new Font( m_settingsManager.FormatSettings.FontName, m_settingsManager.FormatSettings.FontSize, fontStyle );
                    m_displayColorBrush = new SolidBrush( m_displayColor );

                    Invalidate( false );
                }
                else
                {
                    var settingsChangedEventHandler = new EventHandler( m_settingsManager_SettingsChanged );
                    Invoke( settingsChangedEventHandler, new object[] { sender, e } );
                }
            }
            finally
            {
                if ( m_logger.IsInfoEnabled )
                {
                    m_logger.Info( "Exiting m_settingsManager_SettingsChanged" );
                }
            }
        }

        /// <summary>
        /// Event handler called when scale user control is clicked
        /// </summary>
        /// <param name="sender">The caller of the event</param>
        /// <param name="e">The event parameters</param>
        private void NormalScaleDisplayControl_Click( object sender, EventArgs e )
        {
            if ( m_logger.IsInfoEnabled )
            {
				m_logger.Info("Entering NormalScaleDisplayControl_Click");
            }

            try
            {
                // With no bound scale, a click only repaints.
                if ( m_scaleNumber != 0 )
                {
                    // CurrentScaleIndex is stored 1-based here; Paint compares it with
                    // m_scaleNumber to choose the red name and the frame.
                    m_indicator.CurrentScaleIndex = m_scaleNumber;
                }

                // Repaints at once, so the red name and the frame show without waiting for the
                // next weight.
                Invalidate( false );
            }
            finally
            {
                if ( m_logger.IsInfoEnabled )
                {
                    m_logger.Info( "Exiting NormalScaleDisplayControl_Click" );
                }
            }
        }

        /// <summary>
        /// Processes a display control repaint
        /// </summary>
        /// <param name="sender">The caller of the event</param>
        /// <param name="e">The paint event arguments</param>
        private void NormalScaleDisplayControl_Paint( object sender, PaintEventArgs e )
        {
            // Checked before any lock is taken; a null snapshot leaves only the background image
            // drawn by the base control.
            if ( m_snapshot == null )
            {
                return;
            }

            // Each element takes its own short lock through TimedLock and releases it in a finally
            // block through Dispose, rather than holding one lock for the whole paint.
            var timedLock = TimedLock.Lock( m_weightLock );

            try
            {
                // WeighMode.Gross shows the GROSS label, and every other mode shows NET.
                e.Graphics.DrawString( m_snapshot.WeighMode == WeighMode.Gross ? Properties.Resources.GROSSLabel : Properties.Resources.NETLabel, m_twelvePoint, m_virtuiOrangeBrush, m_modeRect, m_centerJustify );
            }
            finally
            {
                timedLock.Dispose();
            }

            timedLock = TimedLock.Lock( m_weightLock );

            try
            {
                e.Graphics.DrawString( m_snapshot.PrintableUnitsString, m_twelvePoint, m_displayColorBrush, m_unitsRect );
            }
            finally
            {
                timedLock.Dispose();
            }

            timedLock = TimedLock.Lock( m_weightLock );

            try
            {
                // Center-of-zero icon: two arrows pointing at a small ellipse, orange when the
                // flag is set and dim gray otherwise.
                Pen pen = m_snapshot.IsCenterOfZero ? m_virtuiOrangePen : m_dimGrayPen;
                e.Graphics.DrawLine( pen, new Point( 32, 48 ), new Point( 47, 48 ) );
                e.Graphics.DrawLine( pen, new Point( 40, 43 ), new Point( 47, 48 ) );
                e.Graphics.DrawLine( pen, new Point( 40, 53 ), new Point( 47, 48 ) );
                e.Graphics.DrawEllipse( pen, new Rectangle( new Point( 47, 40 ), new Size( 10, 16 ) ) );

                e.Graphics.DrawLine( pen, new Point( 72, 48 ), new Point( 57, 48 ) );
                e.Graphics.DrawLine( pen, new Point( 65, 43 ), new Point( 57, 48 ) );
                e.Graphics.DrawLine( pen, new Point( 65, 53 ), new Point( 57, 48 ) );
            }
            finally
            {
                timedLock.Dispose();
            }

            timedLock = TimedLock.Lock( m_weightLock );

            try
            {
                // Stability icon, drawn from six line segments in the same orange-or-gray scheme.
                Pen pen = m_snapshot.IsStable ? m_virtuiOrangePen : m_dimGrayPen;
                e.Graphics.DrawLine( pen, new Point( 35, 74 ), new Point( 50, 74 ) );
                e.Graphics.DrawLine( pen, new Point( 54, 74 ), new Point( 69, 74 ) );
                e.Graphics.DrawLine( pen, new Point( 35, 74 ), new Point( 35, 65 ) );
                e.Graphics.DrawLine( pen, new Point( 69, 74 ), new Point( 69, 65 ) );
                e.Graphics.DrawLine( pen, new Point( 35, 65 ), new Point( 50, 74 ) );
                e.Graphics.DrawLine( pen, new Point( 54, 74 ), new Point( 69, 65 ) );
            }
            finally
            {
                timedLock.Dispose();
            }

            // The three capacity labels lock m_updateLock, the same lock the update-packet handler
            // uses when it writes their strings.
            timedLock = TimedLock.Lock( m_updateLock );

            try
            {
                // Each resource text is used as a format string, with the stored label text as its
                // argument.
                e.Graphics.DrawString( string.Format( Properties.Resources.CapacityLabel, m_capacity ), m_tenPoint, m_lightGreyBrush, m_capacityRect );
            }
            finally
            {
                timedLock.Dispose();
            }

            timedLock = TimedLock.Lock( m_updateLock );

            try
            {
                e.Graphics.DrawString( string.Format( Properties.Resources.CLCLabel, m_clc ), m_tenPoint, m_lightGreyBrush, m_clcRect );
            }
            finally
            {
                timedLock.Dispose();
            }

            timedLock = TimedLock.Lock( m_updateLock );

            try
            {
                e.Graphics.DrawString( string.Format( Properties.Resources.SecCLabel, m_sec ), m_tenPoint, m_lightGreyBrush, m_sectionCapacityRect );
            }
            finally
            {
                timedLock.Dispose();
            }

            timedLock = TimedLock.Lock( m_weightLock );

            try
            {
                // Status words take precedence in a fixed order: overload, then invalid, then
                // warmup. Example: a snapshot that is both overloaded and warming up shows the
                // overload text. DisplayWeight is drawn only when all three flags are clear.
                if ( !m_snapshot.IsOverload && !m_snapshot.IsInvalid && !m_snapshot.IsWarmup )
                {
                    e.Graphics.DrawString( m_snapshot.DisplayWeight, m_displayFont, m_displayColorBrush, m_weightRect, m_rightJustify );
                }
                else if ( m_snapshot.IsOverload )
                {
                    e.Graphics.DrawString( Properties.Resources.Overload, m_displayFont, m_displayColorBrush, m_weightRect, m_rightJustify );
                }
                else if ( m_snapshot.IsInvalid )
                {
                    e.Graphics.DrawString( Properties.Resources.Invalid, m_displayFont, m_displayColorBrush, m_weightRect, m_rightJustify );
                }
                else if ( m_snapshot.IsWarmup )
                {
                    e.Graphics.DrawString( Properties.Resources.Warmup, m_displayFont, m_displayColorBrush, m_weightRect, m_rightJustify );
                }
            }
            finally
            {
                timedLock.Dispose();
            }

            timedLock = TimedLock.Lock( m_weightLock );

            try
            {
                // The tare value shows whenever the scale is neither overloaded nor invalid, so it
                // stays visible during warmup; overload wins when both flags are set.
                if ( !m_snapshot.IsOverload && !m_snapshot.IsInvalid )
                {
                    e.Graphics.DrawString( string.Format( Properties.Resources.TareLabel, m_snapshot.TareDisplayWeight ), m_tenPoint, m_displayColorBrush, m_tareRect );
                }
                else if ( m_snapshot.IsOverload )
                {
                    e.Graphics.DrawString( Properties.Resources.TareOverloadLabel, m_tenPoint, m_displayColorBrush, m_tareRect );
                }
                else if ( m_snapshot.IsInvalid )
                {
                    e.Graphics.DrawString( Properties.Resources.TareInvalid, m_tenPoint, m_displayColorBrush, m_tareRect );
                }
            }
            finally
            {
                timedLock.Dispose();
            }

            // The name lookup needs a bound scale, so an unbound control skips it.
            if ( m_scaleNumber != 0 )
            {
                timedLock = TimedLock.Lock( m_weightLock );

                try
                {
                    e.Graphics.DrawString( m_indicator.Scales[ m_scaleNumber - 1 ].Name, m_tenPoint, ( m_indicator.CurrentScaleIndex == m_scaleNumber ) ? m_redBrush : m_whiteBrush, m_scaleLabelRect );
                }
                finally
                {
                    timedLock.Dispose();
                }
            }

            // Drawn regardless of m_scaleNumber, but it is only reached with a snapshot, and a
            // snapshot only arrives through a bound indicator.
            if ( m_indicator.CurrentScaleIndex == m_scaleNumber )
            {
                e.Graphics.DrawRectangle( m_grayPen, m_selectedScaleRect );
            }

            // The emulation warning goes last, in eight-point red, in the lower area below the
            // scale name.
            if ( m_snapshot.IsEmulated )
            {
                e.Graphics.DrawString( Properties.Resources.EmulationEnabledNotLegalForTrade, m_eightPoint, m_redBrush, m_cellEmulatedRect );
            }
        }

        /// <summary>
        /// Updates the cal and adc counts.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EVTADOR.VIRTUi.Scale.UpdatePacketReceivedEventArgs"/> instance containing the event data.</param>
        private void ScaleController_UpdatePacketReceived( object sender, UpdatePacketReceivedEventArgs e )
        {
            if ( m_logger.IsInfoEnabled )
            {
                m_logger.Info( "Entering ScaleController_UpdatePacketReceived" );
            }

            try
            {
                // Same marshalling pattern as the communications-error handler; the three strings
                // are replaced together under one hold of m_updateLock.
                if ( InvokeRequired == false )
                {
                    using ( var timedLock = TimedLock.Lock( m_updateLock ) )
                    {
                        m_clc = e.CLCLabel;
                        m_sec = e.SecCLabel;
                        m_capacity = e.Capacity;
                    }

                    Invalidate( false );
                }
                else
                {
                    var updatePacketReceivedEventHandler = new EventHandler<UpdatePacketReceivedEventArgs>( ScaleController_UpdatePacketReceived );
                    Invoke( updatePacketReceivedEventHandler, new object[] { sender, e } );
                }
            }
            catch ( Exception )
            {
                // NOTE: if the form closes while a GUI update is running, invoke will fail
            }
            finally
            {
                if ( m_logger.IsInfoEnabled )
                {
                    m_logger.Info( "Exiting ScaleController_UpdatePacketReceived" );
                }
            }
        }

        /// <summary>
        /// Updates the weight display.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EVTADOR.VIRTUi.Scale.WeightAvailableEventArgs"/> instance containing the event data.</param>
        private void ScaleController_WeightAvailable( object sender, WeightAvailableEventArgs e )
        {
            try
            {
                // The snapshot reference is swapped under m_weightLock, and the whole panel is
                // then repainted on the UI thread.
                if ( InvokeRequired == false )
                {
                    using ( var timedLock = TimedLock.Lock( m_weightLock ) )
                    {
                        m_snapshot = e.Snapshot;
                    }
                    Invalidate( false );
                }
                else
                {
                    var weightAvailableEventHandler = new EventHandler<WeightAvailableEventArgs>( ScaleController_WeightAvailable );
                    Invoke( weightAvailableEventHandler, new object[] { sender, e } );
                }
            }
            catch ( Exception )
            {
                // NOTE: if the form closes while a GUI update is running, invoke will fail
            }
        }

        /// <summary>
        /// The 1-based scale number given at construction, or 0 for a control built by the designer
        /// constructor.
        /// </summary>
        public int ScaleNumber
        {
            get
            {
                return m_scaleNumber;
            }
        }
    
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            // Managed cleanup runs only from Dispose(true); the finalizer path goes straight to
            // the base.
            if( disposing )
            {
                if( components != null )
                {
                    components.Dispose();
                }

                if( m_indicator != null)
                {
                    m_indicator.CommunicationsError -= m_indicator_CommunicationsError;

                    // Detaches from the same scale entry, Scales[m_scaleNumber - 1], that the
                    // constructor subscribed to, so the indicator's delegates no longer reference
                    // this control.
                    if ( m_scaleNumber > 0 )
                    {
                        var scale = m_indicator.Scales[ m_scaleNumber - 1 ];
                        scale.WeightAvailable -= ScaleController_WeightAvailable;
                        scale.UpdatePacketReceived -= ScaleController_UpdatePacketReceived;
                    }
                }

                // The settings manager lives on, so it must stop calling this control.
                if( m_settingsManager != null )
                {
                    m_settingsManager.SettingsChanged -= m_settingsManager_SettingsChanged;
                }

                // Fonts, brushes and pens are GDI objects created by the constructors and released
                // only here. The designer constructor creates only the three Tahoma fonts.
                m_displayFont?.Dispose();
                m_twelvePoint.Dispose();
                m_tenPoint.Dispose();
                m_eightPoint.Dispose();
                m_virtuiOrangeBrush?.Dispose();
                m_displayColorBrush?.Dispose();
                m_redBrush?.Dispose();
                m_lightGreyBrush?.Dispose();
                m_whiteBrush?.Dispose();
                m_virtuiOrangePen?.Dispose();
                m_dimGrayPen?.Dispose();
                m_grayPen?.Dispose();
            }

            // Base disposal runs last on both paths, after the handlers are detached and the GDI
            // objects are released.
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // NormalScaleDisplayControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::EVTADOR.VIRTUi.Properties.Resources.VIRTUiScreen_Middle;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.DoubleBuffered = true;
            this.Name = "NormalScaleDisplayControl";
            this.Size = new System.Drawing.Size(586, 116);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.NormalScaleDisplayControl_Paint);
            this.Click += new System.EventHandler(this.NormalScaleDisplayControl_Click);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
