/*
 * Holds the remote UI server address, port and printer name, which are read from and written to an
 * IPersistSettings store under the "Remote UI Server" section. The constructor calls the base Load
 * at once. Every property access and every load or save goes through TimedLock on a private
 * SettingsLock object. The address and port setters raise a dirty flag when the value really
 * changes. After a successful save, FireChangedEvents raises CommSettingsChanged once and clears
 * that flag. Changing the printer name never raises the flag.
 */
using System;


using EVTADOR.Settings;
using EVTADOR.Threading;
using System.Threading;
using System.Reflection;
using System.Globalization;

namespace EVTADOR.VIRTUi.Settings
{
    public class CommunicationsSettings : SettingsBase
    {

        /// <summary>
        /// These defaults are the fallback passed to GetSetting when the store lacks an entry, and
        /// LoadDefaults assigns them too. The port default goes to the store as the invariant
        /// string "20356".
        /// </summary>
        public const string DEFAULT_SERVER_ADDRESS = "127.0.0.1";
        public const int DEFAULT_SERVER_PORT = 20356;

        // Communication Settings
        private string m_printerName;
        private string m_serverAddress;
        private int m_serverPort;

        // UI Flags
        private bool m_commSettingsChanged;

        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public CommunicationsSettings(IPersistSettings settings)
            : base(settings)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering CommunicationsSettings");

            //load the settings
            try
            {
                // SettingsLock is a field initializer, so it already exists when this runs.
                // Without that, the lock calls in LoadSettings would have nothing to lock.
                Load();
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting CommunicationsSettings");
            }

        }

        /// <summary>
        /// this object is used to synchronize any settings access operation
        /// </summary>
        private Object SettingsLock = new Object();

        protected override bool LoadSettings(IPersistSettings persistSettings)
        {

            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering LoadSettings");

            try
            {
                // All three reads happen under SettingsLock, the same lock the property getters
                // take. A reader on another thread therefore waits until this block ends.
                using (TimedLock.Lock(SettingsLock))
                {
                    SettingsDecryptFunctor decrypt = new SettingsDecryptFunctor(Decrypt);
                    // load the settings
                    try
                    {
                        // server & printer set up
                        m_serverAddress = persistSettings.GetSetting(
                            "Remote UI Server",
                            "Address",
                            DEFAULT_SERVER_ADDRESS,
                            decrypt);
                        // The stored port is parsed with the invariant culture. A value such as
                        // "abc", or one beyond int range, throws, and the catch below returns
                        // false. By that point the address has already been replaced, while the
                        // printer name keeps its previous value.
                        m_serverPort = int.Parse(persistSettings.GetSetting(
                            "Remote UI Server",
                            "Port",
                            DEFAULT_SERVER_PORT.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            decrypt), System.Globalization.CultureInfo.InvariantCulture);

                        m_printerName = persistSettings.GetSetting(
                            "Remote UI Server",
                            "PrinterName",
                            "",
                            decrypt);

                    }
                    catch
                    {
                        // Any exception is swallowed and turned into false. Fields assigned before
                        // the failing read keep their new values, so a failed load can leave a mix
                        // of old and new settings.
                        return false;
                    }

                    return true;
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting LoadSettings");
            }

        }

            
            // Events

            public delegate void CommSettingsChangedEventHandler(object sender, EventArgs e);
            public event CommSettingsChangedEventHandler CommSettingsChanged;
            
            /// <summary>
            /// Handlers run synchronously on the thread that called save. This call sits outside
            /// SaveSettings' inner catch, so an exception from a handler escapes SaveSettings
            /// instead of turning into false.
            /// </summary>
            protected virtual void OnCommSettingsChanged(EventArgs e)
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Entering OnCommSettingsChanged");

                try
                {
                    if (CommSettingsChanged != null)
                        CommSettingsChanged(this, e);
                }
                finally
                {
                    if (m_logger.IsInfoEnabled)
                        m_logger.Info("Exiting OnCommSettingsChanged");
                }
        }

        protected override bool SaveSettings(IPersistSettings persistSettings)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering SaveSettings");

            try
            {
                using (TimedLock.Lock(SettingsLock))
                {
                    // save the settings
                    try
                    {
                        // The same Encrypt functor is handed to each SaveSetting call, so all
                        // three values go through the same transform that Decrypt undoes on load.
                        SettingsEncryptFunctor encrypt = new SettingsEncryptFunctor(Encrypt);

                        // server & printer set up
                        persistSettings.SaveSetting("Remote UI Server", "Address", m_serverAddress, encrypt);
                        persistSettings.SaveSetting("Remote UI Server", "Port", m_serverPort.ToString(System.Globalization.CultureInfo.InvariantCulture), encrypt);
                        persistSettings.SaveSetting("Remote UI Server", "PrinterName", m_printerName, encrypt);
                    }
                    catch
                    {
                        return false;
                    }
                }

                // This runs only after all three writes succeed, and outside the using block, so
                // the lock is already released when handlers run. If a write fails, the method
                // returns false before this point and the dirty flag stays set, so the next
                // successful save still raises the event.
                FireChangedEvents();

                return true;
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting SaveSettings");
            }

        }

        /// <summary>
        /// This method will fire all setting change events that fire when the settings are
        /// changed.  Events will NOT be fired if the value did not change
        /// </summary>
        private void FireChangedEvents()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering FireChangedEvents");

            try
            {
                //communication settings
                if (m_commSettingsChanged)
                {
                    // The event is raised before the flag is cleared. If a handler throws, the
                    // flag stays true and the event fires again after the next save.
                    OnCommSettingsChanged(EventArgs.Empty);
                    m_commSettingsChanged = false;
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting FireChangedEvents");
            }

        }
        
        public override void LoadDefaults()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering LoadDefaults");

            try
            {
                using (TimedLock.Lock(SettingsLock))
                {
                    // Defaults are set in memory only. The dirty flag is not set, so a later save
                    // writes these values without raising CommSettingsChanged.
                    m_serverAddress = DEFAULT_SERVER_ADDRESS;
                    m_serverPort = DEFAULT_SERVER_PORT;
                    m_printerName = "";

                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting LoadDefaults");
            }
        }
            
        // Properties
        
        public string PrinterName
        {
            get
            {
                using (TimedLock.Lock(SettingsLock))
                {
                    return m_printerName;
                }
            }
            set
            {
                // do
                using (TimedLock.Lock(SettingsLock))
                {
                    // The printer name is updated without touching m_commSettingsChanged, so
                    // saving a new printer name raises no event.
                    if (m_printerName != value)
                    { m_printerName = value; }
                }
            }
        }
        
        public string ServerAddress
        {
            get
            {
                using (TimedLock.Lock(SettingsLock))
                {
                    return m_serverAddress;
                }
            }
            set
            {
                // do
                if (value.Length == 0) value = DEFAULT_SERVER_ADDRESS;

                using (TimedLock.Lock(SettingsLock))
                {
                    if (m_serverAddress != value)
                    {
                        m_serverAddress = value;
                        // This marks the change for FireChangedEvents. Nothing is raised until
                        // SaveSettings succeeds.
                        m_commSettingsChanged = true;
                    }
                }
            }
        }
        
        public int ServerPort
        {
            get
            {
                using (TimedLock.Lock(SettingsLock))
                {
                    return m_serverPort;
                }
            }
            set
            {
                // do
                using (TimedLock.Lock(SettingsLock))
                {
                    // Any int is accepted, with no range check. It is stored and later written as
                    // its invariant string.
                    if (m_serverPort != value)
                    {
                        m_serverPort = value;
                        m_commSettingsChanged = true;
                    }
                }
            }
        }
    }
}
