/*
 * Owns the link to the interface box and a fixed set of scale controllers, and passes link events
 * on to its own subscribers. The constructor resolves a communications object and MAX_SCALES
 * controllers from the Castle kernel, selects scale 1 and, by default, connects. Communication
 * errors are counted, and past RESTART_ERROR_COUNT a System.Threading.Timer runs
 * ResetCommunicationsImpl, which stops, re-resolves, restarts and reinitializes the scales; a
 * recovery event clears the count and the timer. Serial number and version strings arrive through
 * handlers and are read through properties under the shared m_iqubeLock. The current scale is a
 * 1-based index into the controller array.
 */
#region Using

using System;
using Castle.Core;
using Castle.MicroKernel;
using EVTADOR.VIRTUi.Net;
using EVTADOR.VIRTUi.Serial;
using System.Threading;
using System.Collections;
using log4net;
using System.Reflection;
using EVTADOR.VIRTUi.Scale;
using EVTADOR.Threading;
using System.Collections.Generic;
using System.Globalization;

#endregion

namespace EVTADOR.VIRTUi
{
    /// <summary>
    /// Castle lifestyle attribute: the container hands out one shared instance, so every component
    /// that resolves it sees the same link and scales.
    /// </summary>
    [Singleton]
    public class Indicator : IDisposable, IIndicator
    {
        #region Constructors

        /// <summary>
        /// Builds the link and the scale controllers, then selects scale 1. With autoStart, a
        /// failing Start is logged and swallowed, so construction still succeeds and a later Start
        /// or reset can connect. Start's boolean result is discarded here.
        /// </summary>
        public Indicator(IKernel kernel, bool autoStart)
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering Indicator"); }

            try
            {
                m_kernel = kernel;

                InitializeCommunications();
                InitializeScaleControllers();

                // Set directly rather than through CurrentScaleIndex, so scale 1 gets no
                // SetAsCurrentScale call and no CurrentScaleChanged event is raised at
                // construction.
                m_currentScale = 1;

                if (autoStart)
                    try
                    {
                        this.Start();
                    }
                    catch (Exception ex)
                    {
                        m_logger.Error(ex);
                    }                

            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting Indicator");
            }
        }

        /// <summary>
        /// Connects immediately; use the two-argument form with false to defer Start.
        /// </summary>
        public Indicator(IKernel kernel)
            : this(kernel, true)
        {
            
        }

        #region IDisposable Members

        /// <summary>
        /// Only an explicit Dispose stops communications and a pending restart. The finalizer path
        /// leaves managed objects alone. If Stop throws, m_disposed stays false and a later Dispose
        /// tries again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_disposed) 
                return;

            if (disposing)
            {
                if (m_restartCommTimer != null)
                {
                    m_restartCommTimer.Dispose();
                    m_restartCommTimer = null;
                }
                this.Stop();
                GC.SuppressFinalize(this);
            }

            m_disposed = true;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Forwards to CommunicationsError subscribers. It is reached from real link errors and
        /// from stops made via request, the latter with an empty message.
        /// </summary>
        protected virtual void OnCommunicationsError(CommunicationsErrorEventArgs e)
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering OnCommunicationsError"); }

            try
            {
                if (CommunicationsError != null)
                    CommunicationsError(this, e);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting OnCommunicationsError");
            }
        }

        /// <summary>
        /// Reached on a recovery reported by the link, on a start made via request, and at the end
        /// of a successful reset.
        /// </summary>
        protected virtual void OnCommunicationsErrorRecovered(EventArgs e)
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering OnCommunicationsErrorRecovered"); }

            try
            {
                if (CommunicationsErrorRecovered != null)
                    CommunicationsErrorRecovered(this, e);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting OnCommunicationsErrorRecovered");
            }
        }

        /// <summary>
        /// Raised only by the CurrentScaleIndex setter, and only when the index actually changes.
        /// </summary>
        protected virtual void OnCurrentScaleChanged(EventArgs e)
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering OnCurrentScaleChanged"); }

            try
            {
                if (CurrentScaleChanged != null)
                    CurrentScaleChanged(this, e);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting OnCurrentScaleChanged");
            }
        }

        protected virtual void OnEnabledScalesReceived(EnabledScalesReceivedEventArgs e)
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering OnEnabledScalesReceived"); }

            try
            {
                if (EnabledScalesReceived != null)
                    EnabledScalesReceived(this, e);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting OnEnabledScalesReceived");
            }
        }

        #endregion

        #endregion

        #region Destructor

        /// <summary>
        /// Runs only if Dispose was never called. It passes false so that the finalizer thread
        /// touches no managed objects, including the timer and the link.
        /// </summary>
        ~Indicator()
        {
            Dispose(false);
        }

        #endregion

        #region Methods

        #region Private

        /// <summary>
        /// Replaces the link with a fresh instance from the kernel. The old instance is first
        /// detached from every handler so it can no longer raise events into this object, then
        /// closed and released back to the container. Used both at construction and by each reset.
        /// </summary>
        private void InitializeCommunications()
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering InitializeCommunications"); }

            try
            {
                if (m_communications != null)
                {
                    m_communications.CommunicationsError -= new EventHandler<CommunicationsErrorEventArgs>(m_communications_CommunicationsError);
                    m_communications.CommunicationsErrorRecovered -= new EventHandler(m_communications_CommunicationsErrorRecovered);
                    m_communications.SerialNumberMessageReceived -= new EventHandler<MessageReceivedEventArgs>(m_communications_SerialNumberMessageReceived);
                    m_communications.VersionNumberMessageReceived -= new EventHandler<MessageReceivedEventArgs>(m_communications_VersionNumberMessageReceived);
                    m_communications.CommunicationsStartedViaRequest -= new EventHandler(m_communications_CommunicationsStartedViaRequest);
                    m_communications.CommunicationsStoppedViaRequest -= new EventHandler(m_communications_CommunicationsStoppedViaRequest);
                    m_communications.EnabledScalesReceived -= new EventHandler<EnabledScalesReceivedEventArgs>(m_communications_EnabledScalesReceived);
                    m_communications.DiagnosticStateChanged -= new EventHandler<DiagnosticStateChangedEventArgs>(m_communications_DiagnosticStateChanged);

                    // Errors from closing the old link are swallowed so that a broken link can
                    // still be released and replaced.
                    try
                    {
                        m_communications.Close();
                    }
                    catch (Exception)
                    {
                    }

                    m_kernel.ReleaseComponent(m_communications);
                    m_communications = null;
                }

                // If the kernel yields null, no handlers are attached and m_communications stays
                // null.
                m_communications = m_kernel.Resolve<IVirtuiServiceCommunications>();

                if (m_communications != null)
                {
                    m_communications.CommunicationsError += new EventHandler<CommunicationsErrorEventArgs>(m_communications_CommunicationsError);
                    m_communications.CommunicationsErrorRecovered += new EventHandler(m_communications_CommunicationsErrorRecovered);
                    m_communications.SerialNumberMessageReceived += new EventHandler<MessageReceivedEventArgs>(m_communications_SerialNumberMessageReceived);
                    m_communications.VersionNumberMessageReceived += new EventHandler<MessageReceivedEventArgs>(m_communications_VersionNumberMessageReceived);
                    m_communications.CommunicationsStartedViaRequest += new EventHandler(m_communications_CommunicationsStartedViaRequest);
                    m_communications.CommunicationsStoppedViaRequest += new EventHandler(m_communications_CommunicationsStoppedViaRequest);
                    m_communications.EnabledScalesReceived += new EventHandler<EnabledScalesReceivedEventArgs>(m_communications_EnabledScalesReceived);
                    m_communications.DiagnosticStateChanged += new EventHandler<DiagnosticStateChangedEventArgs>(m_communications_DiagnosticStateChanged);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting InitializeCommunications");
            }
        }

        /// <summary>
        /// Creates MAX_SCALES controllers numbered 1 to 5. Each gets this indicator and its number
        /// as named arguments to the kernel, so scale number n sits at array index n - 1.
        /// </summary>
        private void InitializeScaleControllers()
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering InitializeScaleControllers"); }

            try
            {
                m_scales = new IScaleController[MAX_SCALES];

                for (int i = 0; i < m_scales.Length; i++)
                {
                    Hashtable args = new Hashtable();
                    args.Add("indicator", this);
                    args.Add("scaleNumber", i + 1);

                    m_scales[i] = m_kernel.Resolve<IScaleController>(args);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting InitializeScaleControllers");
            }
        }

        #region Event Handlers

        /// <summary>
        /// Each error is forwarded first, then counted. With RESTART_ERROR_COUNT at 100, the 101st
        /// error since the last recovery is the first to start the restart timer, and later errors
        /// create no second timer while one exists. The timer first fires after RESTART_COMM_TIME
        /// (7000 ms) and then every 7000 ms until it is disposed.
        /// </summary>
        private void m_communications_CommunicationsError(object sender, CommunicationsErrorEventArgs e)
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering m_communications_CommunicationsError"); }

            try
            {
                OnCommunicationsError(new CommunicationsErrorEventArgs(e.Message));

                Interlocked.Increment(ref m_commErrorsReceived);

                // If the counter for communication errors exceeds the threshold start a timer to restart
                // communication (re-initialize the serial port).
                if (Interlocked.Read(ref m_commErrorsReceived) > RESTART_ERROR_COUNT && m_restartCommTimer == null)
                    m_restartCommTimer = new Timer(RestartCommTimerCallback, null, RESTART_COMM_TIME, RESTART_COMM_TIME);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting m_communications_CommunicationsError");
            }
        }

        /// <summary>
        /// A recovery clears the error count and cancels any pending restart, so a link that heals
        /// on its own is not reset.
        /// </summary>
        private void m_communications_CommunicationsErrorRecovered(object sender, EventArgs e)
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering m_communications_CommunicationsErrorRecovered"); }

            try
            {
                Interlocked.Exchange(ref m_commErrorsReceived, 0);

                if (m_restartCommTimer != null)
                {
                    m_restartCommTimer.Dispose();
                    m_restartCommTimer = null;
                }

                OnCommunicationsErrorRecovered(EventArgs.Empty);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting m_communications_CommunicationsErrorRecovered");
            }
        }

        /// <summary>
        /// Treats a start requested through the link as a recovery for subscribers, without
        /// touching the error count or the timer.
        /// </summary>
        private void m_communications_CommunicationsStartedViaRequest(object sender, EventArgs e)
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering m_communications_CommunicationsStartedViaRequest"); }

            try
            {
                OnCommunicationsErrorRecovered(EventArgs.Empty);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting m_communications_CommunicationsStartedViaRequest");
            }
        }

        /// <summary>
        /// Treats a stop requested through the link as an error for subscribers, with an empty
        /// message. It is not counted, so it cannot trigger a restart.
        /// </summary>
        private void m_communications_CommunicationsStoppedViaRequest(object sender, EventArgs e)
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering m_communications_CommunicationsStoppedViaRequest"); }

            try
            {
                OnCommunicationsError(new CommunicationsErrorEventArgs(String.Empty));
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting m_communications_CommunicationsStoppedViaRequest");
            }
        }

        private void m_communications_DiagnosticStateChanged(object sender, DiagnosticStateChangedEventArgs e)
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering m_communications_DiagnosticStateChanged"); }

            try
            {
                OnDiagnosticStateChanged(e);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting m_communications_DiagnosticStateChanged");
            }
        }

        /// <summary>
        /// Each controller is enabled exactly when its invariant-culture number string appears in
        /// the received list. For example, a list of "1" and "3" enables scales 1 and 3 and
        /// disables 2, 4 and 5. Controllers are updated before subscribers are told.
        /// </summary>
        private void m_communications_EnabledScalesReceived(object sender, EnabledScalesReceivedEventArgs e)
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering m_communications_EnabledScalesReceived"); }

            try
            {
                List<string> enabled = new List<string>(e.EnabledScales);

                foreach (IScaleController scale in m_scales)
                    scale.Enabled = enabled.Contains(scale.ScaleNumber.ToString(CultureInfo.InvariantCulture));

                OnEnabledScalesReceived(e);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting m_communications_EnabledScalesReceived");
            }
        }

        /// <summary>
        /// Stores the string under m_iqubeLock, the same lock the IqubeSerialNumber getter takes.
        /// </summary>
        private void m_communications_SerialNumberMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering m_communications_SerialNumberMessageReceived"); }

            try
            {
                using (TimedLock.Lock(m_iqubeLock))
                {
                    m_iqubeSerialNumber = e.Message;
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting m_communications_SerialNumberMessageReceived");
            }
        }

        /// <summary>
        /// Same pattern as the serial number handler, backing IqubeVersion.
        /// </summary>
        private void m_communications_VersionNumberMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering m_communications_VersionNumberMessageReceived"); }

            try
            {
                using (TimedLock.Lock(m_iqubeLock))
                {
                    m_iqubeVersion = e.Message;
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting m_communications_VersionNumberMessageReceived");
            }
        }

        /// <summary>
        /// Runs on a thread-pool or timer thread. The timer is disposed first so it does not fire
        /// again in the middle of a reset. The order is stop, wait, resolve a new link, connect,
        /// wait, reinitialize every scale, then report recovery. A CommunicationsException from any
        /// step is logged and a new timer is armed for another attempt in 7000 ms; other exceptions
        /// are not caught here.
        /// </summary>
        private void ResetCommunicationsImpl(object state)
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering ResetCommunicationsImpl"); }

            try
            {
                if (m_restartCommTimer != null)
                {
                    m_restartCommTimer.Dispose();
                    m_restartCommTimer = null;
                }

                this.Stop();

                // WaitDelay is called with 1000 between closing the old link and resolving the new
                // one, and again after Start.
                WaitDelay.GetInstance().Wait(1000);
                
                InitializeCommunications();
                
                // Start's return value is not checked; only an exception keeps the recovery event
                // from being raised.
                this.Start();

                WaitDelay.GetInstance().Wait(1000);

                // Every controller is reinitialized only after the new link has been started.
                foreach (IScaleController scale in m_scales)
                    scale.Reinitialize();

                OnCommunicationsErrorRecovered(EventArgs.Empty);
            }
            catch (CommunicationsException ex)
            {
                m_logger.Error(ex);

                m_restartCommTimer = new Timer(RestartCommTimerCallback, null, RESTART_COMM_TIME, RESTART_COMM_TIME);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting ResetCommunicationsImpl");
            }
        }

        /// <summary>
        /// Timer callback. The reset it calls disposes this timer before doing any other work.
        /// </summary>
        private void RestartCommTimerCallback(object state)
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering RestartCommTimerCallback"); }

            try
            {
                ResetCommunicationsImpl(null);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting RestartCommTimerCallback");
            }
        }

        #endregion

        #endregion

        #region Public

        #region IDisposable Members

        public void Dispose()
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering Dispose"); }

            try
            {
                Dispose(true);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting Dispose");
            }
        }

        #endregion

        #region IIndicator Members

        /// <summary>
        /// Raises the <see cref="E:DiagnosticStateChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="DiagnosticStateChangedEventArgs"/> instance containing the event data.</param>
        public virtual void OnDiagnosticStateChanged(DiagnosticStateChangedEventArgs e)
        {
            if (DiagnosticStateChanged != null)
                DiagnosticStateChanged(this, e);
        }

        /// <summary>
        /// Returns at once. The reset runs on a thread-pool thread, and its success shows up as
        /// CommunicationsErrorRecovered.
        /// </summary>
        public void ResetCommunications()
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering ResetCommunications"); }

            try
            {
                ThreadPool.QueueUserWorkItem(ResetCommunicationsImpl);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting ResetCommunications");
            }
        }

        /// <summary>
        /// Returns whatever Connect reports. A CommunicationsTimeoutException is logged and
        /// rethrown, while other exceptions pass through unlogged. m_communications must already
        /// have been set by InitializeCommunications.
        /// </summary>
        public bool Start()
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering Start"); }

            try
            {
                return m_communications.Connect();
            }
            catch (CommunicationsTimeoutException ex)
            {
                m_logger.Error("", ex);

                throw;
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting Start");
            }
        }

        /// <summary>
        /// Closes the link but keeps the instance; only InitializeCommunications releases it.
        /// Exceptions from Close propagate to the caller, which is what leaves Dispose(bool)
        /// retryable.
        /// </summary>
        public void Stop()
        {
            if (m_logger.IsInfoEnabled) { m_logger.Info("Entering Stop"); }

            try
            {
                m_communications.Close();
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting Stop");
            }
        }

        /// <summary>
        /// Returns the instance that is current at call time. A reset replaces it, so a held
        /// reference can point to a released link.
        /// </summary>
        public IVirtuiServiceCommunications Communications
        {
            get { return m_communications; }
        }

        /// <summary>
        /// Gets the current scale.
        /// </summary>
        /// <value>The current scale.</value>
        public IScaleController CurrentScale
        {
            // The index is 1-based: a CurrentScaleIndex of 1 reads m_scales[0].
            get { return m_scales[CurrentScaleIndex - 1]; }
        }

        /// <summary>
        /// Gets or sets the index of the current scale.
        /// </summary>
        /// <value>The index of the current scale.</value>
        /// <exception cref="ArgumentOutOfRangeException">CurrentScale set with value less than zero.
        /// or
        /// CurrentScale set with value greater than available scales.</exception>
        public int CurrentScaleIndex
        {
            get { return m_currentScale; }
            // Accepts 1 to m_scales.Length, that is 1 to 5. Setting the same value does nothing
            // and raises no event. For example, changing from 1 to 3 calls SetAsCurrentScale on
            // m_scales[2] and then raises CurrentScaleChanged.
            set
            {
                if (value <= 0 || value > m_scales.Length)
                    throw new ArgumentOutOfRangeException();
                
                if (m_currentScale == value)
                    return;

                m_currentScale = value;

                m_scales[m_currentScale - 1].SetAsCurrentScale();

                OnCurrentScaleChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Null until the link reports a serial number. It is read under the same lock its handler
        /// writes under.
        /// </summary>
        public string IqubeSerialNumber
        {
            get
            {
                using (TimedLock.Lock(m_iqubeLock))
                {
                    return m_iqubeSerialNumber;
                }
            }
        }

        /// <summary>
        /// Null until the link reports a version, and guarded by the same lock as the serial
        /// number.
        /// </summary>
        public string IqubeVersion
        {
            get
            {
                using (TimedLock.Lock(m_iqubeLock))
                {
                    return m_iqubeVersion;
                }
            }
        }

        /// <summary>
        /// Returns the internal array itself, not a copy, so changes to its entries affect the
        /// indicator.
        /// </summary>
        public IScaleController[] Scales
        {
            get { return m_scales; }
        }

        #endregion

        #endregion

        #endregion

        #region Fields

        #region Static

        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Guards only the two iqube strings, shared by their handlers and their getters.
        /// </summary>
        private readonly object m_iqubeLock = new object();

        public const int MAX_SCALES = 5;

        /// <summary>
        /// Due time and period, in milliseconds, for the restart timer.
        /// </summary>
        private const int RESTART_COMM_TIME = 7000;
        /// <summary>
        /// Number of errors tolerated since the last recovery before a restart is scheduled; the
        /// count must exceed it.
        /// </summary>
        private const int RESTART_ERROR_COUNT = 100;

        #endregion

        #region Instance

        #region Communication related

        /// <summary>
        /// Updated with Interlocked because error events and the reset can run on different
        /// threads. It is zeroed only by a recovery reported from the link.
        /// </summary>
        private long m_commErrorsReceived;

        #endregion

        #region Other

        private IVirtuiServiceCommunications m_communications;

        private int m_currentScale;
        private bool m_disposed;

        private string m_iqubeSerialNumber;
        private string m_iqubeVersion;

        private readonly IKernel m_kernel;

        /// <summary>
        /// Non-null while a restart is pending. It is created by the error handler or by a failed
        /// reset, and disposed by recovery, by the reset and by Dispose.
        /// </summary>
        private Timer m_restartCommTimer;

        private IScaleController[] m_scales;

        #endregion

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the scale controller can not communicate with the interface box.
        /// </summary>
        public event EventHandler<CommunicationsErrorEventArgs> CommunicationsError;

        /// <summary>
        /// Occurs when the scale controller is able to restore communications with the interface box.
        /// </summary>
        public event EventHandler CommunicationsErrorRecovered;

        /// <summary>
        /// Occurs when the current scale changes.
        /// </summary>
        public event EventHandler CurrentScaleChanged;

        /// <summary>
        /// Occurs when the diagnostic state reported by the interface box changes.
        /// </summary>
        public event EventHandler<DiagnosticStateChangedEventArgs> DiagnosticStateChanged;

        /// <summary>
        /// Raised after each scale's Enabled flag has been set from the received list.
        /// </summary>
        public event EventHandler<EnabledScalesReceivedEventArgs> EnabledScalesReceived;

        #endregion
    }
}
