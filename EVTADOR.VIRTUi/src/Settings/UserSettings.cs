/*
 * Holds calibration reminder settings (next due date, notification flag, auto-adjust flag, days to
 * adjust, due message) and the set of enabled front-panel keys. These are persisted under the
 * "User" section of IPersistSettings. Values are stored as strings and parsed back with bool, int,
 * DateTime and Enum parsing. The constructor calls Load at once. AdjustDueDate moves the next
 * calibration date to DaysToAdjust business days after now, skipping Saturdays and Sundays.
 * Properties lock the instance itself, and no change events are raised.
 */
using System;
using System.Globalization;

using EVTADOR.Settings;
using EVTADOR.Threading;
using log4net;
using System.Threading;
using System.Reflection;

namespace EVTADOR.VIRTUi.Settings
{
    using UI = VIRTUi.UI;

    public class UserSettings : SettingsBase
    {
        private const bool AUTO_ADJUST_DUE_DATE = false;
        /// <summary>
        /// The &lt;DATE&gt; token is stored and returned verbatim. Nothing in this class
        /// substitutes a date into it.
        /// </summary>
        private const string CALIBRATION_DUE_MESSAGE
            = "This scale has a calibration due on <DATE>. Please contact your scale distributor.";
        /// <summary>
        /// This is the number of business days, not calendar days, that AdjustDueDate adds.
        /// Starting from a weekday, 120 business days is 24 weeks, which is 168 calendar days.
        /// </summary>
        private const int DAYS_TO_ADJUST = 120;
        private const bool DISPLAY_CALIBRATION_NOTIFICATION = true;
        /// <summary>
        /// The combined flags are saved with ToString and read back with Enum.Parse, which accepts
        /// both a comma-separated name list and a numeric string. The saved form therefore parses
        /// back to the same value.
        /// </summary>
        private const UI.FrontPanelKeys FRONT_PANEL_BUTTONS_ENABLED
            = UI.FrontPanelKeys.ZeroKey
            | UI.FrontPanelKeys.GrossNetKey
            | UI.FrontPanelKeys.TareKey
            | UI.FrontPanelKeys.UnitsKey
            | UI.FrontPanelKeys.PrintKey;

        // User Settings
        private bool m_autoAdjustDueDate;
        private string m_calibrationDueMessage;
        private int m_daysToAdjust;
        private bool m_displayCalibrationNotification;
        /// <summary>
        /// When the store has no NextCalDate entry, this becomes DateTime.MinValue, the same value
        /// LoadDefaults assigns.
        /// </summary>
        private DateTime m_nextCalibration;

        // Admin Settings
        private UI.FrontPanelKeys m_frontPanelButtonsEnabled;

        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        public UserSettings(IPersistSettings settings)
            : base(settings)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering UserSettings");

            try
            {
                Load();
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting UserSettings");
            }

        }

        protected override bool LoadSettings(IPersistSettings persistSettings)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering LoadSettings");

            //using local
            SettingsDecryptFunctor decrypt;

            try
            {
                using (TimedLock.Lock(this))
                {
                    // Reads happen in a fixed order. NextCalDate goes through
                    // DateTime.ToString/Parse with the invariant culture, so MinValue travels as
                    // "01/01/0001 00:00:00". The DateTimeKind is not kept.
                    decrypt = new SettingsDecryptFunctor(Decrypt);
                    // load the settings
                    try
                    {
                        //user
                        m_nextCalibration = DateTime.Parse(persistSettings.GetSetting(
                            "User",
                            "NextCalDate",
                            DateTime.MinValue.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            decrypt), System.Globalization.CultureInfo.InvariantCulture);
                        // bool.Parse ignores case and surrounding white space, and the default is
                        // written as "True". Anything else, such as "yes" or "1", throws and makes
                        // the load return false.
                        m_displayCalibrationNotification = bool.Parse(persistSettings.GetSetting(
                            "User",
                            "DisplayCalibrationNotification",
                            DISPLAY_CALIBRATION_NOTIFICATION.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            decrypt));
                        m_autoAdjustDueDate = bool.Parse(persistSettings.GetSetting(
                            "User",
                            "AutoAdjustDueDate",
                            AUTO_ADJUST_DUE_DATE.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            decrypt));
                        // This value is written with the invariant culture but parsed without a
                        // culture argument, so it is parsed with the current culture.
                        m_daysToAdjust = int.Parse(persistSettings.GetSetting(
                            "User",
                            "DaysToAdjust",
                            DAYS_TO_ADJUST.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            decrypt));
                        // Enum.Parse here is case-sensitive. An unknown name throws
                        // ArgumentException, which makes the load return false, and
                        // CalibrationDueMessage then keeps its previous value.
                        m_frontPanelButtonsEnabled = (UI.FrontPanelKeys)Enum.Parse(typeof(UI.FrontPanelKeys),
                            persistSettings.GetSetting(
                            "User",
                            "FrontPanelKeys",
                            FRONT_PANEL_BUTTONS_ENABLED.ToString(),
                            decrypt));
                        m_calibrationDueMessage = persistSettings.GetSetting(
                            "User",
                            "CalibrationDueMessage",
                            CALIBRATION_DUE_MESSAGE,
                            decrypt);
                    }
                    catch
                    {
                        // Any exception returns false. Fields assigned before the failing one keep
                        // their new values, so a failed load can mix old and new settings.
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

        protected override bool SaveSettings(IPersistSettings persistSettings)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering SaveSettings");

            try
            {
                using (TimedLock.Lock(this))
                {
                    // save the settings
                    try
                    {
                        SettingsEncryptFunctor encrypt = new SettingsEncryptFunctor(Encrypt);

                        //user
                        persistSettings.SaveSetting("User", "NextCalDate", m_nextCalibration.ToString(System.Globalization.CultureInfo.InvariantCulture), encrypt);
                        persistSettings.SaveSetting("User", "DisplayCalibrationNotification", m_displayCalibrationNotification.ToString(System.Globalization.CultureInfo.InvariantCulture), encrypt);
                        persistSettings.SaveSetting("User", "AutoAdjustDueDate", m_autoAdjustDueDate.ToString(System.Globalization.CultureInfo.InvariantCulture), encrypt);
                        persistSettings.SaveSetting("User", "DaysToAdjust", m_daysToAdjust.ToString(System.Globalization.CultureInfo.InvariantCulture), encrypt);
                        persistSettings.SaveSetting("User", "FrontPanelKeys", m_frontPanelButtonsEnabled.ToString(), encrypt);
                        persistSettings.SaveSetting("User", "CalibrationDueMessage", m_calibrationDueMessage, encrypt);
                    }
                    catch
                    {
                        return false;
                    }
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
        /// Steps one day at a time and counts a day only when it is not Sunday, and not Saturday
        /// when saturdayIsHoliday is true. The time of day is kept. Because the loop runs only
        /// while days &gt; 0, zero or a negative count returns startDate unchanged. Example: from
        /// Friday with days 1, Saturday and Sunday are skipped and Monday is returned.
        /// </summary>
        private DateTime BusinessDateAdd(DateTime startDate, int days, bool saturdayIsHoliday)
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering BusinessDateAdd");

            try
            {
                while (days > 0)
                {
                    startDate = startDate.AddDays(Math.Sign(days));
                    if ((startDate.DayOfWeek != System.DayOfWeek.Sunday)
                        && !(startDate.DayOfWeek == System.DayOfWeek.Saturday
                        && saturdayIsHoliday))
                        days -= Math.Sign(days);
                }

                return startDate;
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting BusinessDateAdd");
            }

        }

        /// <summary>
        /// Only NextCalibrationDate changes, in memory. The AutoAdjustDueDate flag is not consulted
        /// here, and the new date reaches the store only when SaveSettings runs.
        /// </summary>
        public void AdjustDueDate()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering AdjustDueDate");

            //using local
            DateTime dueDate;
            try
            {
                // DateTime.Now is local time and includes the current time of day, which carries
                // into the due date. Saturdays are always treated as holidays here.
                dueDate = BusinessDateAdd(DateTime.Now, m_daysToAdjust, true);
                NextCalibrationDate = dueDate;
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting AdjustDueDate");
            }

        }

        /// <summary>
        /// All fields return to the constants, with the next calibration date set to MinValue. The
        /// store is not touched.
        /// </summary>
        public override void LoadDefaults()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering LoadDefaults");

            try
            {
                using (TimedLock.Lock(this))
                {
                    m_nextCalibration = DateTime.MinValue;
                    m_displayCalibrationNotification = DISPLAY_CALIBRATION_NOTIFICATION;
                    m_autoAdjustDueDate = AUTO_ADJUST_DUE_DATE;
                    m_daysToAdjust = DAYS_TO_ADJUST;
                    m_frontPanelButtonsEnabled = FRONT_PANEL_BUTTONS_ENABLED;
                    m_calibrationDueMessage = CALIBRATION_DUE_MESSAGE;

                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting LoadDefaults");
            }

        }

        // Properties
        public bool AutoAdjustDueDate
        {
            get
            {
                using (TimedLock.Lock(this))
                {
                    return m_autoAdjustDueDate;
                }
            }
            set
            {
                // do
                using (TimedLock.Lock(this))
                {
                    if (m_autoAdjustDueDate != value)
                    { m_autoAdjustDueDate = value; }
                }
            }
        }

        public string CalibrationDueMessage
        {
            get
            {
                using (TimedLock.Lock(this))
                {
                    // return
                    return m_calibrationDueMessage;
                }
            }
            set
            {
                // do
                using (TimedLock.Lock(this))
                {
                    if (m_calibrationDueMessage != value)
                    { m_calibrationDueMessage = value; }
                }
            }
        }

        public int DaysToAdjust
        {
            get
            {
                using (TimedLock.Lock(this))
                {
                    // return
                    return m_daysToAdjust;
                }
            }
            set
            {
                // do
                using (TimedLock.Lock(this))
                {
                    if (m_daysToAdjust != value)
                    { m_daysToAdjust = value; }
                }
            }
        }

        public bool DisplayCalibrationNotification
        {
            get
            {
                using (TimedLock.Lock(this))
                {
                    // return
                    return m_displayCalibrationNotification;
                }
            }
            set
            {
                // do
                using (TimedLock.Lock(this))
                {
                    if (m_displayCalibrationNotification != value)
                    { m_displayCalibrationNotification = value; }
                }
            }
        }

        public UI.FrontPanelKeys FrontPanelKeysEnabled
        {
            get
            {
                using (TimedLock.Lock(this))
                {
                    // return
                    return m_frontPanelButtonsEnabled;
                }
            }
            set
            {
                using (TimedLock.Lock(this))
                {
                    // Any combination is assigned, including values made of bits that are not
                    // defined in the enum. Unlike the other setters, it has no equality test.
                    m_frontPanelButtonsEnabled = value;
                }
            }
        }

        public DateTime NextCalibrationDate
        {
            get
            {
                using (TimedLock.Lock(this))
                {
                    // return
                    return m_nextCalibration;
                }
            }
            set
            {
                // do
                using (TimedLock.Lock(this))
                {
                    // DateTime equality compares ticks only, so a value that differs only in Kind
                    // counts as unchanged and is not assigned.
                    if (m_nextCalibration != value)
                    { m_nextCalibration = value; }
                }
            }
        }

    }
}
