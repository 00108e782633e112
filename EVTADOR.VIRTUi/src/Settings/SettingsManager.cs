/*
 * Groups the three settings objects (communications, format and user) behind one SettingsBase and
 * exposes them as read-only properties. All three share the IPersistSettings store passed to the
 * constructor, and each loads itself when it is constructed. Loading, saving and restoring
 * defaults on the manager forward to the three children. A save raises SettingsChanged only when
 * every child reports success.
 */
using System;

//Runtime
using System.Reflection;

using EVTADOR.Settings;
using EVTADOR.VIRTUi.iQube;

namespace EVTADOR.VIRTUi.Settings
{
    public class SettingsManager : SettingsBase, ISettingsManager
    {

        private CommunicationsSettings m_commSettings;

        private FormatSettings m_formatSettings;
        private UserSettings m_userSettings;


        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        public SettingsManager(IPersistSettings persistSettings)
            : base(persistSettings)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering SettingsManager");

            try
            {
                // Each child constructor calls its own Load, so all three are populated from the
                // store before the constructor returns. An exception from a child constructor
                // propagates to the caller.
                m_commSettings = new CommunicationsSettings(persistSettings);
                m_formatSettings = new FormatSettings(persistSettings);
                m_userSettings = new UserSettings(persistSettings);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting SettingsManager");
            }

        }

        protected override bool LoadSettings(
            IPersistSettings persistSettings)
        {

            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering LoadSettings");

            try
            {
                // load our settings
                try
                {
                    // The load order here (user, communications, format) differs from the order
                    // used at construction. Only an exception escaping a child's Load makes this
                    // return false; nothing else from these calls is checked.
                    m_userSettings.Load();
                    m_commSettings.Load();
                    m_formatSettings.Load();
                }
                catch
                {
                    return false;
                }

                return true;
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting LoadSettings");
            }

        }

        // Events
        public event EventHandler SettingsChanged;

        /// <summary>
        /// Handlers run synchronously inside SaveSettings' try block, so an exception from a
        /// handler makes SaveSettings return false even though the data was already written.
        /// </summary>
        protected void OnSettingsChanged(EventArgs e)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering OnSettingsChanged");

            try
            {
                if (SettingsChanged != null)
                    SettingsChanged(this, e);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting OnSettingsChanged");
            }

        }

        protected override bool SaveSettings(IPersistSettings persistSettings)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering SaveSettings");

            try
            {
                // save our settings
                try
                {

                    bool saved = m_userSettings.Save();
                    saved &= m_formatSettings.Save();
                    saved &= m_commSettings.Save();

                    // The event fires only if every child save succeeded; each child is still
                    // saved when one before it fails.
                    if (!saved)
                        return false;
                    OnSettingsChanged(EventArgs.Empty);
                }
                catch
                {
                    // Catches exceptions from any child Save or from a SettingsChanged handler. In
                    // the handler case the children's values are already persisted, yet the result
                    // is still false.
                    return false;
                }

                return true;
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting SaveSettings");
            }

        }

        /// <summary>
        /// EndOfLineTerminator.CRLF maps to "\r\n". Every other value, including one not defined in
        /// the enum, falls through to a lone "\r".
        /// </summary>
        public static string GetTerminatorString(EndOfLineTerminator terminator)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering GetTerminatorString");

            try
            {
                if (terminator == EndOfLineTerminator.CRLF)
                    return "\r\n";

                return "\r";
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting GetTerminatorString");
            }

        }

   

        /// <summary>
        /// Defaults are restored in the order communications, format, user. There is no catch here,
        /// so an exception from any child stops the sequence and propagates. No SettingsChanged
        /// event is raised.
        /// </summary>
        public override void LoadDefaults()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering LoadDefaults");

            try
            {
                // load from settings
                m_commSettings.LoadDefaults();
                m_formatSettings.LoadDefaults();
                m_userSettings.LoadDefaults();

            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting LoadDefaults");
            }

        }
        /// <summary>
        /// The child fields are assigned only in the constructor, so these properties return the
        /// same instances for the manager's whole lifetime. Callers may keep the references.
        /// </summary>
        public CommunicationsSettings CommunicationsSettings
        {
            get { return m_commSettings; }
        }

        public FormatSettings FormatSettings
        {
            get { return m_formatSettings; }
        }

        public UserSettings UserSettings
        {
            get { return m_userSettings; }
        }
    }
}
