/*
 * Controls one numbered scale behind an indicator. It listens on the indicator's shared
 * communications channel, keeps only the data addressed to its own scale number, and sends that
 * scale text commands. Weight packets go through ParseWeight, which builds a WeightSnapshot,
 * caches it in Snapshot and raises WeightAvailable at a capped rate. Update packets refresh the
 * labels, name and tare function under m_updateLock and are then forwarded as
 * UpdatePacketReceived. A communications error removes both packet subscriptions, and the
 * recovered event adds them back through Reinitialize. The command methods catch every exception,
 * so callers never see a send failure.
 */
using System.Reflection;

using Castle.Core;

using log4net;

using EVTADOR.Threading;
using EVTADOR.Win32;

namespace EVTADOR.VIRTUi.Scale
{
    /// <summary>
    /// Castle's Transient lifestyle gives every resolve a new instance, so each controller holds
    /// its own subscriptions, labels and cached snapshot.
    /// </summary>
    [Transient]
    public class ScaleController : IScaleController
    {
        #region Static Fields

        // Fields
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Instance Fields

        // Fields
        private WeightSnapshot m_cachedSnapshot = null;
        /// <summary>
        /// Only the DemoMode accessors take this lock, so the per-packet demo check never waits on
        /// the label or snapshot locks.
        /// </summary>
        private readonly object DemoModeLock = new object();
        private bool m_demoMode = false;
        private bool m_enabled = false;
        private readonly IIndicator m_indicator = null;
        private string m_name;
        /// <summary>
        /// The scale this instance answers for. Packets carrying another number are ignored, and
        /// every scale-specific command embeds it; for example, 3 gives "SC3.ZERO\r".
        /// </summary>
        private readonly int m_scaleNumber;
        private string m_capacity = "";
        /// <summary>
        /// Assigned only from update packets for this scale. Until the first one arrives it holds
        /// the enum's default value, and that value picks TareScale's branch.
        /// </summary>
        private TareFunctions m_tareFunction;
        private string m_clcLabel = "";
        private string m_secLabel = "";
        /// <summary>
        /// Guards capacity, both labels, the name and the tare function together, so the label and
        /// name getters never see a half-applied update.
        /// </summary>
        private object m_updateLock = new object();
        private object SnapshotLock = new object();
        /// <summary>
        /// Value of Winmm.TimeGetTime when the last weight packet was accepted. It starts at 0, so
        /// the first packet passes the rate cap whenever the clock already reads above 200.
        /// </summary>
        private int m_lastUpdateTime;

        #endregion

        #region Constructors and Destructor

        // Methods
        public ScaleController(IIndicator indicator, int scaleNumber)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering ScaleController");
            try
            {
                if (indicator == null)
                {
                    throw new System.ArgumentNullException("indicator can not be null.");
                }

                // From here on, the indicator's communications object holds references to this
                // controller's handlers. Within this class, only the error handler removes them.
                m_indicator = indicator;
                m_scaleNumber = scaleNumber;
                // subscribe for data from the iQube2
                m_indicator.Communications.WeightPacketReceived += Communications_WeightPacketReceived;
                m_indicator.Communications.UpdatePacketReceived += Communications_UpdatePacketReceived;

                //subscribe to the indicator's error event
                m_indicator.CommunicationsError += Indicator_CommunicationsError;
                // The two error subscriptions stay in place for the controller's life, unlike the
                // packet handlers. This lets a recovery re-add the packet subscriptions after an
                // error removed them.
                m_indicator.CommunicationsErrorRecovered += Indicator_CommunicationsErrorRecovered;
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting ScaleController");
            }
        }

        #endregion

        #region Instance Events

        // Events
        public event System.EventHandler<KeyedTareRequiredEventArgs> KeyedTareRequired;

        /// <summary>
        /// Raised asynchronously, only after this scale's configuration fields have been stored.
        /// </summary>
        public event System.EventHandler<UpdatePacketReceivedEventArgs> UpdatePacketReceived;

        /// <summary>
        /// Raised from ParseWeight at most once per 200-unit window, always through FireAsync.
        /// </summary>
        public event System.EventHandler<WeightAvailableEventArgs> WeightAvailable;

        #endregion

        #region Instance Methods

        // Methods
        protected virtual void OnKeyedTareRequired(KeyedTareRequiredEventArgs e)
        {
            // note: don't fire async, need to call back synchronously
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering OnKeyedTareRequired");
            try
            {
                // Must stay synchronous because TareScale reads Cancel, ClearTare and TareValue
                // from this same args object as soon as this returns. An asynchronous raise would
                // let it read the defaults before any handler had run.
                if (KeyedTareRequired != null)
                {
                    KeyedTareRequired(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting OnKeyedTareRequired");
            }
        }

        protected void OnUpdatePacketReceived(UpdatePacketReceivedEventArgs e)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering OnUpdatePacketReceived");
            try
            {
                if (UpdatePacketReceived != null) EventsHelper.FireAsync(UpdatePacketReceived, new object[] { this, e });
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting OnUpdatePacketReceived");
            }
        }

        /// <summary>
        /// fireAsync chooses between EventsHelper.FireAsync and calling the handlers directly on
        /// the caller's thread; ParseWeight passes true.
        /// </summary>
        protected virtual void OnWeightAvailable(bool fireAsync, WeightAvailableEventArgs e)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering OnWeightAvailable");
            try
            {
                if (WeightAvailable != null)
                {
                    if (fireAsync)
                    {
                        EventsHelper.FireAsync(WeightAvailable, new object[] { this, e });
                    }
                    else
                    {
                        WeightAvailable(this, e);
                    }
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting OnWeightAvailable");
            }
        }

        private void Communications_UpdatePacketReceived(object sender, UpdatePacketReceivedEventArgs e)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering Communications_UpdatePacketReceived");
            try
            {
                // The channel is shared by every scale on the indicator, so only packets whose
                // ScaleNumber equals this controller's number are applied and forwarded.
                if (e.ScaleNumber == m_scaleNumber)
                {
                    // All five fields are written under the same lock the label and name getters
                    // take, so a reader gets either the complete old set or the complete new set.
                    using (TimedLock.Lock(m_updateLock))
                    {
                        m_capacity = e.Capacity;
                        m_clcLabel = e.CLCLabel;
                        m_secLabel = e.SecCLabel;
                        m_name = e.Name;
                        m_tareFunction = e.TareFunction;
                    }

                    // Raised after the lock is released, so subscribers that read the label
                    // properties already see the new values and don't block on the lock.
                    OnUpdatePacketReceived(e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Communications_UpdatePacketReceived");
            }
        }

        private void Communications_WeightPacketReceived(object sender, WeightPacketReceivedEventArgs e)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering Communications_WeightPacketReceived");
            try
            {
                // With demo mode on and a license manager present, an expired demo drops the
                // packet before parsing, so Snapshot and WeightAvailable stop changing. With no
                // license manager, packets are parsed even in demo mode.
                if (DemoMode && App.LicenseManager != null)
                {
                    if (App.LicenseManager.DemoExpired)
                    {
                        return;
                    }
                }
                ParseWeight(e.Packet);
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Communications_WeightPacketReceived");
            }
        }

        /// <summary>
        /// Handles the CommunicationsError event of the m_indicator control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CommunicationsErrorEventArgs" /> instance containing the event data.</param>
        private void Indicator_CommunicationsError(object sender, CommunicationsErrorEventArgs e)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering Indicator_CommunicationsError");
            try
            {
                // Removing both packet handlers stops parsing and update forwarding until the
                // recovered event calls Reinitialize. Snapshot keeps its last value in the
                // meantime.
                m_indicator.Communications.WeightPacketReceived -= Communications_WeightPacketReceived;
                m_indicator.Communications.UpdatePacketReceived -= Communications_UpdatePacketReceived;
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Indicator_CommunicationsError");
            }
        }

        private void Indicator_CommunicationsErrorRecovered(object sender, System.EventArgs e)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering m_indicator_CommunicationsErrorRecovered");
            try
            {
                // Re-adds the packet subscriptions that Indicator_CommunicationsError removed.
                Reinitialize();
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting m_indicator_CommunicationsErrorRecovered");
            }
        }

        private void ParseWeight(string weightPacket)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering ParseWeight");
            try
            {
                //get the scale number, parse string as an int
                int scaleIndex = 0;
                // Character 1 holds the scale digit. If it doesn't parse, scaleIndex stays 0 and
                // the packet is processed without the scale check, with ScaleNumber 0 in the
                // snapshot.
                if (int.TryParse(weightPacket.Substring(1, 1), out scaleIndex))
                {
                    //if the parse is successful, check if this packet is intended for this scale instance
                    //if not, exit from the function now
                    if (scaleIndex != m_scaleNumber) return;
                }

                //parse the fixed length elements of the weight packet
                string weightString = weightPacket.Substring(2, 8);
                // The layout is fixed by zero-based index: weight at 2-9, tare at 10-16, units at
                // 17, weigh mode at 18, modifier at 19 and diagnostic state at 20. A packet
                // shorter than 21 characters makes Substring throw out of this handler.
                string tareString = weightPacket.Substring(10, 7);
                // Spaces are stripped from the weight and tare fields; for example, the
                // 8-character weight field "  12.345" is stored as "12.345".
                string unitsString = weightPacket.Substring(17, 1);
                string weighmodeString = weightPacket.Substring(18, 1);
                string modifierString = weightPacket.Substring(19, 1);
                string diagnosticState = weightPacket.Substring(20, 1);

                //create the weight snapshot object
                WeightSnapshot snapshot = new WeightSnapshot();
                //parse the weight string
                snapshot.DisplayWeight = weightString.Replace(" ", "");
                //parse the tare string
                snapshot.TareDisplayWeight = tareString.Replace(" ", "");
                //parse the diagnostic state
                snapshot.DiagnosticState = diagnosticState;
                //parse the weighing units
                snapshot.UnitsString = unitsString;
                //set the scale number
                snapshot.ScaleNumber = scaleIndex;
                //determine the weigh mode
                if (weighmodeString == "G")
                {
                    // Upper-case G or N marks a gross or net reading with IsEmulated false, and
                    // lower-case marks the same mode with IsEmulated true. Any other letter leaves
                    // WeighMode and IsEmulated as the new WeightSnapshot initialised them.
                    snapshot.WeighMode = WeighMode.Gross;
                    snapshot.IsEmulated = false;
                }
                else if (weighmodeString == "g")
                {
                    snapshot.WeighMode = WeighMode.Gross;
                    snapshot.IsEmulated = true;
                }
                else if (weighmodeString == "N")
                {
                    snapshot.WeighMode = WeighMode.Net;
                    snapshot.IsEmulated = false;
                }
                else if (weighmodeString == "n")
                {
                    snapshot.WeighMode = WeighMode.Net;
                    snapshot.IsEmulated = true;
                }
                //determine weight flags                
                if (modifierString == "I")
                {
                    snapshot.IsInvalid = true;
                    snapshot.IsCenterOfZero = false;
                    snapshot.IsStable = false;
                    snapshot.IsOverload = false;
                    snapshot.IsWarmup = false;
                }
                else if (modifierString == "M")
                {
                    snapshot.IsStable = false;
                    snapshot.IsCenterOfZero = false;
                    snapshot.IsOverload = false;
                    snapshot.IsInvalid = false;
                    snapshot.IsWarmup = false;
                }
                else if (modifierString == "O")
                {
                    snapshot.IsOverload = true;
                    snapshot.IsCenterOfZero = false;
                    snapshot.IsStable = false;
                    snapshot.IsInvalid = false;
                    snapshot.IsWarmup = false;
                }
                else if (modifierString == "Z")
                {
                    snapshot.IsStable = true;
                    snapshot.IsCenterOfZero = true;
                    snapshot.IsOverload = false;
                    snapshot.IsInvalid = false;
                    snapshot.IsWarmup = false;
                }
                else if (modifierString == "W")
                {
                    snapshot.IsStable = true;
                    snapshot.IsCenterOfZero = false;
                    snapshot.IsOverload = false;
                    snapshot.IsInvalid = false;
                    snapshot.IsWarmup = true;
                }
                else
                {
                    snapshot.IsStable = true;
                    snapshot.IsCenterOfZero = false;
                    snapshot.IsOverload = false;
                    snapshot.IsInvalid = false;
                    snapshot.IsWarmup = false;
                }

                // since weight packets are sent to the Android device at a 5hz rate 
                // we are capping the rate at which we parse/send up the weight as 
                // weight for display is not required to work at that rate
                if (Winmm.TimeGetTime() - m_lastUpdateTime > 200)
                {
                    // cache the most recent snapshot
                    this.Snapshot = snapshot;
                    // The timestamp is refreshed only when a snapshot is accepted, so dropped
                    // packets don't extend the window. For example, with the last accepted at
                    // 1000, a packet at 1150 is parsed and then discarded (150 is not over 200),
                    // and one at 1250 is cached and published. Snapshot is set before the event,
                    // so handlers that read it get the same object.
                    m_lastUpdateTime = Winmm.TimeGetTime();
                    // pass the weight along to the lighting system
                    OnWeightAvailable(true, new WeightAvailableEventArgs(snapshot));
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting ParseWeight");
            }
        }

        public void ClearTare()
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering ClearTare");
            try
            {
                // Sent directly whatever m_tareFunction is; for example, scale 2 gives
                // "SC2.CLRTAR\r".
                m_indicator.Communications.Send(string.Format("SC{0}.CLRTAR\r", m_scaleNumber));
            }
            catch
            {
                // cant throw exceptions from here
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting ClearTare");
            }
        }

        public void Print()
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering Print");
            try
            {
                // Unlike the other commands, this one carries no scale number.
                m_indicator.Communications.Send("KPRINT\r");
            }
            catch
            {
                // cant throw exceptions from here
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Print");
            }
        }

        public void Reinitialize()
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering Reinitialize");
            try
            {
                // subscribe for data from the iQube2
                m_indicator.Communications.WeightPacketReceived += Communications_WeightPacketReceived;
                // Each call adds one more subscription per event, so this pairs with the removal
                // in Indicator_CommunicationsError. Calling it while still subscribed makes every
                // packet get handled twice.
                m_indicator.Communications.UpdatePacketReceived += Communications_UpdatePacketReceived;
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Reinitialize");
            }
        }

        public void SetAsCurrentScale()
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering SetAsCurrentScale");
            try
            {
                // Carries the scale number without the SCn. prefix; for example, scale 2 gives
                // "SETCURRENTSCALE=2\r".
                m_indicator.Communications.Send(string.Format("SETCURRENTSCALE={0}\r", m_scaleNumber));
            }
            catch
            {
                // cant throw exceptions from here
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting SetAsCurrentScale");
            }
        }

        public void TareScale()
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering TareScale");
            try
            {
                //tare the scale
                if (m_tareFunction != TareFunctions.Keyed)
                {
                    // Any tare function other than Keyed sends a plain tare command, such as
                    // "SC1.TARE\r". Keyed asks subscribers for the value first.
                    m_indicator.Communications.Send(string.Format("SC{0}.TARE\r", m_scaleNumber));
                }
                else
                {
                    // With no subscriber the args keep their defaults, so Cancel and ClearTare are
                    // false and "SCn.SETTARE=0\r" is sent. If a handler sets Cancel, nothing is
                    // sent.
                    KeyedTareRequiredEventArgs e = new KeyedTareRequiredEventArgs();
                    OnKeyedTareRequired(e);
                    if (!e.Cancel)
                    {
                        // ClearTare takes precedence over TareValue. Otherwise the value is sent;
                        // for example, scale 1 with TareValue 2.50m gives "SC1.SETTARE=2.50\r",
                        // because decimal keeps its trailing zeros when formatted.
                        if (e.ClearTare)
                        {
                            m_indicator.Communications.Send(string.Format("SC{0}.CLRTAR\r", m_scaleNumber));
                        }
                        else
                        {
                            // The decimal is formatted with the invariant culture, so the indicator
                            // gets a decimal point whatever the machine's locale.
                            m_indicator.Communications.Send(string.Format(System.Globalization.CultureInfo.InvariantCulture, "SC{0}.SETTARE={1}\r", m_scaleNumber, e.TareValue));
                        }
                    }
                }
            }
            catch
            {
                // cant throw exceptions from here
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting TareScale");
            }
        }

        public void ToggleUnits()
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering ToggleUnits");
            try
            {
                m_indicator.Communications.Send(string.Format("SC{0}.UNITS\r", m_scaleNumber));
            }
            catch
            {
                // cant throw exceptions from here
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting ToggleUnits");
            }
        }

        public void ToggleWeighMode()
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering ToggleWeighMode");
            try
            {
                // Snapshot.WeighMode changes only when a later weight packet reports the new mode,
                // since nothing here touches the cached snapshot.
                m_indicator.Communications.Send(string.Format("SC{0}.GROSSNET\r", m_scaleNumber));
            }
            catch
            {
                // cant throw exceptions from here
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting ToggleWeighMode");
            }
        }

        public void ZeroScale()
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering ZeroScale");
            try
            {
                m_indicator.Communications.Send(string.Format("SC{0}.ZERO\r", m_scaleNumber));
            }
            catch
            {
                // cant throw exceptions from here
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting ZeroScale");
            }
        }

        #endregion

        #region Instance Properties

        // Properties
        public string CapacityLabel
        {
            get
            {
                // Labels are read under the same lock that Communications_UpdatePacketReceived
                // writes them with.
                using (TimedLock.Lock(m_updateLock))
                {
                    return m_capacity;
                }
            }
        }

        public string ClcLabel
        {
            get
            {
                using (TimedLock.Lock(m_updateLock))
                {
                    return m_clcLabel;
                }
            }
        }

        public bool DemoMode
        {
            get
            {
                using (TimedLock.Lock(DemoModeLock))
                {
                    return m_demoMode;
                }
            }
            set
            {
                using (TimedLock.Lock(DemoModeLock))
                {
                    m_demoMode = value;
                }
            }
        }

        public bool Enabled
        {
            get
            {
                return m_enabled;
            }
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                }
            }
        }

        public string Name
        {
            get
            {
                using (TimedLock.Lock(m_updateLock))
                {
                    return m_name;
                }
            }
        }

        public int ScaleNumber
        {
            get
            {
                return m_scaleNumber;
            }
        }

        public string SecLabel
        {
            get
            {
                using (TimedLock.Lock(m_updateLock))
                {
                    return m_secLabel;
                }
            }
        }

        public WeightSnapshot Snapshot
        {
            get
            {
                //use a cached snapshot and a lock so that consumers always get a complete snapshot
                using (TimedLock.Lock(SnapshotLock))
                {
                    // Returns the shared reference. A new WeightSnapshot is built for each
                    // accepted packet and isn't modified after caching. The value is null until
                    // the first packet passes the rate cap.
                    return m_cachedSnapshot;
                }
            }
            // Private, so ParseWeight is the only place that replaces it.
            private set
            {
                using (TimedLock.Lock(SnapshotLock))
                {
                    m_cachedSnapshot = value;
                }
            }
        }

        public TareFunctions TareFunction
        {
            get
            {
                // Reflects the last update packet for this scale and decides which path TareScale
                // takes.
                return m_tareFunction;
            }
        }

        #endregion
    }
}
