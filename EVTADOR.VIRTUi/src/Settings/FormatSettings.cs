/*
 * Holds the indicator display format: color, font name, font size and font style. These are
 * persisted under the "Indicator" section of IPersistSettings. Unlike CommunicationsSettings, it
 * locks on the instance itself and raises no change events, so callers see changes only by reading
 * the properties again. The constructor calls Load at once. LoadSettings calls Refresh on the
 * store before reading. LoadDefaults restores the constants in memory only.
 */
using EVTADOR.Settings;
using EVTADOR.Threading;
using System.Reflection;
using System.Globalization;

namespace EVTADOR.VIRTUi.Settings
{
	public class FormatSettings : SettingsBase
	{
		/// <summary>
		/// These constants are both the fallback passed to GetSetting for a missing entry and the
		/// values LoadDefaults assigns.
		/// </summary>
		private const string DISPLAY_COLOR = "Red";
		private const string FONT_NAME = "LCD";
		/// <summary>
		/// With the invariant culture, 36 is written as "36" and parsed back to 36.
		/// </summary>
		private const float FONT_SIZE = 36;
		private const string FONT_STYLE = "Regular";

		private string m_displaycolor;
		private string m_FontName;
		private float m_FontSize;
		private string m_FontStyle;

		private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public FormatSettings(IPersistSettings settings)
		: base(settings)
		{
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering FormatSettings");

            //load the settings
            try
            {
                Load();
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting FormatSettings");
            }

		}

		protected override bool LoadSettings(IPersistSettings persistSettings)
		{

            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering LoadSettings");

            try
            {
                // The lock object is this instance. Any outside code that locks the same
                // FormatSettings object contends with these loads and with every property access.
                using (TimedLock.Lock(this))
                {
                    SettingsDecryptFunctor decrypt = new SettingsDecryptFunctor(Decrypt);
                    // load the settings
                    try
                    {
                        // Refresh is called on the store before any GetSetting, inside the lock
                        // and inside the try. If it throws, LoadSettings returns false and no
                        // field has changed yet.
                        persistSettings.Refresh();

                        //indicator
                        m_displaycolor = persistSettings.GetSetting(
                            "Indicator",
                            "DisplayColor",
                            DISPLAY_COLOR,
                            decrypt);

                        //print format
                        m_FontName = persistSettings.GetSetting(
                            "Indicator",
                            "DisplayFontName",
                            FONT_NAME,
                            decrypt);

                        // float.Parse with the invariant culture treats "." as the decimal point
                        // and "," as a group separator. So "36.5" becomes 36.5, while "36,5"
                        // becomes 365. Text that is not a number throws, and the load returns
                        // false.
                        m_FontSize = float.Parse(persistSettings.GetSetting(
                            "Indicator",
                            "DisplayFontSize",
                            FONT_SIZE.ToString(CultureInfo.InvariantCulture),
                            decrypt), CultureInfo.InvariantCulture);

                        m_FontStyle = persistSettings.GetSetting(
                            "Indicator",
                            "DisplayFontStyle",
                            FONT_STYLE,
                            decrypt);
                    }
                    catch
                    {
                        // Any failure returns false. Fields read before the failing one keep their
                        // new values, while the rest keep their old ones.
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

                        //indicator
                        persistSettings.SaveSetting("Indicator", "DisplayColor", m_displaycolor, encrypt);

                        //print format
                        persistSettings.SaveSetting("Indicator", "DisplayFontName", m_FontName, encrypt);
                        // The size is written with the invariant culture, which matches the
                        // float.Parse in LoadSettings, so a saved value reads back the same on any
                        // machine culture.
                        persistSettings.SaveSetting("Indicator", "DisplayFontSize", m_FontSize.ToString(CultureInfo.InvariantCulture), encrypt);
                        persistSettings.SaveSetting("Indicator", "DisplayFontStyle", m_FontStyle, encrypt);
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
		/// Only the in-memory fields are reset. The store is untouched until SaveSettings runs.
		/// </summary>
		public override void LoadDefaults()
		{
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering LoadDefaults");

            try
            {
                using (TimedLock.Lock(this))
                {
                    m_displaycolor = DISPLAY_COLOR;
                    m_FontName = FONT_NAME;
                    m_FontSize = FONT_SIZE;
                    m_FontStyle = FONT_STYLE;

                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting LoadDefaults");
            }

        }

		//Properties
        public string DisplayColor
        {
            get
            {
                using (TimedLock.Lock(this))
                {
                    // return
                    return m_displaycolor;
                }
            }
            set
            {
                // do
                using (TimedLock.Lock(this))
                {
                    // The string setters assign only on a change, and nothing else depends on that
                    // test, since this class keeps no dirty flag.
                    if (m_displaycolor != value)
                    { m_displaycolor = value; }
                }
            }
        }

		public string FontName
		{
			get
			{
                using (TimedLock.Lock(this))
                {
                    //return
                    return m_FontName;
                }
			}
			set
			{
				// do
                using (TimedLock.Lock(this))
                {
                    if (m_FontName != value)
                    { m_FontName = value; }
                }
			}
		}

		public float FontSize
		{
			get
			{
				// return
                using (TimedLock.Lock(this))
                {
                    return m_FontSize;
                }
			}
			set
			{
				// do
                using (TimedLock.Lock(this))
                {
                    // Any float is stored here, including zero, negative values or NaN. There is
                    // no equality test and no range check.
                    m_FontSize = value;
                }
			}
		}

		public string FontStyle
		{
			get
			{
                using (TimedLock.Lock(this))
                {
                    // return
                    return m_FontStyle;
                }
			}
			set
			{
                using (TimedLock.Lock(this))
                {
                    if (m_FontStyle != value)
                    { m_FontStyle = value; }
                }
			}
		}

	}
}
