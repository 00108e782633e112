/*
 * Holds five window-behaviour preferences in fields, reads them from and writes them to the
 * "appSettings" section of an IPersistSettings store, and exposes them as plain read/write
 * properties. LoadSettings, SaveSettings and LoadDefaults override base members and all handle the
 * same five keys. Values are stored as invariant-culture strings, so what SaveSettings writes is
 * what LoadSettings parses back.
 */
using System.Globalization;
using System.Reflection;
using log4net;
using EVTADOR.Settings;

namespace EVTADOR.VIRTUi.Settings
{
	public class ApplicationSettings : SettingsBase, IApplicationSettings
	{
		private static readonly ILog m_logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		// constants
		#region START_DEFAULTVIEW_MINIMIZED
		public const int START_DEFAULTVIEW_MINIMIZED = 2;
		#endregion

		#region START_DEFAULTVIEW
		/// <summary>
		/// The four START_ constants are the values StartupView is meant to hold; neither the
		/// StartupView setter nor LoadSettings checks the stored int against them.
		/// </summary>
		public const int START_DEFAULTVIEW = 0;
		#endregion

		#region START_SMALLVIEW_MINIMIZED
		public const int START_SMALLVIEW_MINIMIZED = 3;
		#endregion

		#region START_SMALLVIEW
		public const int START_SMALLVIEW = 1;
		#endregion

		// fields
		private bool m_allowMinimize;
		private bool m_minimizeToTray;
		private int m_startupView;
		private bool m_titleWeight;
		private bool m_topMost;


		// constructors
		#region ApplicationSettings
		public ApplicationSettings(IPersistSettings settings) : base(settings)
		{
			if (m_logger.IsInfoEnabled) m_logger.Info("Entering ApplicationSettings");
			try
			{
				// Load is called from the constructor, so any work it does runs before a caller
				// can read a property.
				Load();
			}
			finally
			{
				if (m_logger.IsInfoEnabled) m_logger.Info("Exiting ApplicationSettings");
			}
		}
		#endregion


		// public methods
		#region LoadSettings
		protected override bool LoadSettings(IPersistSettings persistSettings)
		{
			if (m_logger.IsInfoEnabled) m_logger.Info("Entering LoadSettings");
			try
			{
				// Each GetSetting call passes a fallback string equal to the LoadDefaults value,
				// so a missing key gives the same result as a reset. bool.Parse accepts
				// "True"/"False" in any case; other text throws and the catch returns false, with
				// fields assigned before the failing key keeping their new values and later ones
				// their old values.
				m_topMost = bool.Parse(persistSettings.GetSetting("appSettings", "TopMost", bool.TrueString));
				m_titleWeight = bool.Parse(persistSettings.GetSetting("appSettings", "TitleWeight", bool.TrueString));
				// The stored key is "MinimizeBox" although it feeds AllowMinimize; renaming the
				// key would leave existing stored values unread.
				m_allowMinimize = bool.Parse(persistSettings.GetSetting("appSettings", "MinimizeBox", bool.FalseString));
				// Parsed with InvariantCulture to match how SaveSettings formats it, e.g. stored
				// "1" gives 1 (START_SMALLVIEW); text that is not an int also ends in the catch.
				m_startupView = int.Parse(persistSettings.GetSetting("appSettings", "StartupView", START_DEFAULTVIEW.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
				m_minimizeToTray = bool.Parse(persistSettings.GetSetting("appSettings", "MinimizeToTray", bool.FalseString));
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				if (m_logger.IsInfoEnabled) m_logger.Info("Exiting LoadSettings");
			}
		}
		#endregion

		#region SaveSettings
		protected override bool SaveSettings(IPersistSettings persistSettings)
		{
			if (m_logger.IsInfoEnabled) m_logger.Info("Entering SaveSettings");
			try
			{
				// bool.ToString yields "True" or "False", which bool.Parse in LoadSettings reads
				// back. If any SaveSetting call throws, keys written before it stay written and
				// the method returns false.
				persistSettings.SaveSetting("appSettings", "TopMost", m_topMost.ToString(CultureInfo.InvariantCulture));
				persistSettings.SaveSetting("appSettings", "TitleWeight", m_titleWeight.ToString(CultureInfo.InvariantCulture));
				persistSettings.SaveSetting("appSettings", "MinimizeBox", m_allowMinimize.ToString(CultureInfo.InvariantCulture));
				persistSettings.SaveSetting("appSettings", "StartupView", m_startupView.ToString(CultureInfo.InvariantCulture));
				persistSettings.SaveSetting("appSettings", "MinimizeToTray", m_minimizeToTray.ToString(CultureInfo.InvariantCulture));
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				if (m_logger.IsInfoEnabled) m_logger.Info("Exiting SaveSettings");
			}
		}
		#endregion

		#region LoadDefaults
		public override void LoadDefaults()
		{
			if (m_logger.IsInfoEnabled) m_logger.Info("Entering LoadDefaults");
			try
			{
				// These values must stay equal to the fallback strings in LoadSettings, or a
				// missing key and a reset would give different results.
				m_topMost = true;
				m_titleWeight = true;
				m_allowMinimize = false;
				m_startupView = START_DEFAULTVIEW;
				m_minimizeToTray = false;
			}
			finally
			{
				if (m_logger.IsInfoEnabled) m_logger.Info("Exiting LoadDefaults");
			}
		}
		#endregion


		// public properties
		#region AllowMinimize
		public bool AllowMinimize
		{
			get
			{
				return m_allowMinimize;
			}
			set
			{
				m_allowMinimize = value;
			}
		}
		#endregion

		#region MinimizeToTray
		public bool MinimizeToTray
		{
			get
			{
				return m_minimizeToTray;
			}
			set
			{
				m_minimizeToTray = value;
			}
		}
		#endregion

		#region StartupView
		public int StartupView
		{
			get
			{
				return m_startupView;
			}
			set
			{
				m_startupView = value;
			}
		}
		#endregion

		#region TitleWeight
		public bool TitleWeight
		{
			get
			{
				return m_titleWeight;
			}
			set
			{
				m_titleWeight = value;
			}
		}
		#endregion

		#region TopMost
		public bool TopMost
		{
			get
			{
				return m_topMost;
			}
			set
			{
				m_topMost = value;
			}
		}
		#endregion
	}
}
