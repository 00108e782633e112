/*
 * Edits an IApplicationSettings object through a fixed dialog. The constructor copies the stored
 * values into the check boxes through LoadData. The CheckedChanged handlers keep the two minimize
 * options from being enabled at once and tie both to Allow Minimize. Save writes the boxes back
 * through SaveData, persists them with Save, asks for a restart and closes with OK. Restore
 * Defaults reloads the settings object's defaults into the boxes without closing the dialog.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EVTADOR.VIRTUi.Properties;


namespace EVTADOR.VIRTUi.UI.Configuration
{
	/// <summary>
	/// Summary description for ApplicationSettingsConfigurationForm.
	/// </summary>
	public partial class ApplicationSettingsConfigurationForm : Form, IDialog
	{
		#region - Form Fields -

		/// <summary>
		/// One logger for the class, named after its declaring type, shared by all instances.
		/// </summary>
		private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		
		#endregion - Form Fields -

		#region - Form Members -

		/// <summary>
		/// Read by LoadData and written by SaveData and restoreDefaultsButton_Click; the caller's
		/// object is edited in place.
		/// </summary>
		readonly Settings.IApplicationSettings m_settings;
		#endregion - Form Members -

		#region - Constructor, Destructor, Dispose -

		public ApplicationSettingsConfigurationForm(Settings.IApplicationSettings settings)
		{
			if (m_logger.IsInfoEnabled) { m_logger.Info("Entering ApplicationSettingsConfigurationForm"); }

			try
			{

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			EVTADOR.Windows.Forms.FormPosManager.GetInstance().RegisterForm(this);

			// Assigned before LoadData, which reads every value from it.
			m_settings = settings;
			LoadData();
			}
			finally
			{
				if (m_logger.IsInfoEnabled) { m_logger.Info("Exiting ApplicationSettingsConfigurationForm"); }
			}
		}

		#endregion - Constructor, Destructor, Dispose -

		#region - Form Event Handlers -

		#region - control handlers -

		private void allowMinimizeCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_logger.IsInfoEnabled) { m_logger.Info("Entering allowMinimizeCheck_CheckedChanged"); }

			try
			{
			// Both sub-options follow the master box; this can re-enable a box that the
			// mutual-exclusion handlers below had disabled.
			minimizeToTrayCheck.Enabled = startMinimizedCheck.Enabled = allowMinimizeCheck.Checked;

			}
			finally
			{
				if (m_logger.IsInfoEnabled) { m_logger.Info("Exiting allowMinimizeCheck_CheckedChanged"); }
			}
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			if (m_logger.IsInfoEnabled) { m_logger.Info("Entering cancelButton_Click"); }

			try
			{
			// Setting DialogResult on a modal form closes it; nothing is written to the settings
			// here.
			DialogResult = DialogResult.Cancel;
			}
			finally
			{
				if (m_logger.IsInfoEnabled) { m_logger.Info("Exiting cancelButton_Click"); }
			}
		}

		/// <summary>
		/// Setting Checked fires a CheckedChanged handler only when the value actually changes, so
		/// the Enabled states are fixed explicitly below rather than left to the handlers.
		/// </summary>
		private void LoadData()
		{
			if (m_logger.IsInfoEnabled) { m_logger.Info("Entering LoadData"); }

			try
			{
			topMostCheck.Checked = m_settings.TopMost;
			titleWeightCheck.Checked = m_settings.TitleWeight;
			allowMinimizeCheck.Checked = m_settings.AllowMinimize;
			minimizeToTrayCheck.Checked = m_settings.MinimizeToTray;

			// These run after minimizeToTrayCheck.Checked is set, so they override what its
			// CheckedChanged handler just set, and keep start-minimized off while tray is checked.
			startMinimizedCheck.Enabled = allowMinimizeCheck.Checked && !minimizeToTrayCheck.Checked;
			minimizeToTrayCheck.Enabled = allowMinimizeCheck.Checked;

			// Decodes the single StartupView value into the two independent boxes; any
			// unrecognized value is shown as the plain default view.
			switch (m_settings.StartupView)
			{
				case Settings.ApplicationSettings.START_DEFAULTVIEW:
					startSmallView.Checked = false;
					// If this changes the box, startMinimizedCheck_CheckedChanged re-enables the
					// tray box from allowMinimizeCheck.
					startMinimizedCheck.Checked = false;
					break;
				case Settings.ApplicationSettings.START_SMALLVIEW:
					startSmallView.Checked = true;
					startMinimizedCheck.Checked = false;
					break;
				case Settings.ApplicationSettings.START_DEFAULTVIEW_MINIMIZED:
					startSmallView.Checked = false;
					// Checking start-minimized fires its handler, which disables the tray box, so
					// the two options are never both enabled.
					startMinimizedCheck.Checked = true;
					break;
				case Settings.ApplicationSettings.START_SMALLVIEW_MINIMIZED:
					startSmallView.Checked = true;
					startMinimizedCheck.Checked = true;
					break;
				default:
					startSmallView.Checked = false;
					startMinimizedCheck.Checked = false;
					break;
			}
			}
			finally
			{
				if (m_logger.IsInfoEnabled) { m_logger.Info("Exiting LoadData"); }
			}
		}

		private void minimizeToTrayCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_logger.IsInfoEnabled) { m_logger.Info("Entering minimizeToTrayCheck_CheckedChanged"); }

			try
			{
			// Tray and start-minimized exclude each other; unchecking tray re-enables
			// start-minimized only if minimizing is allowed.
			if (minimizeToTrayCheck.Checked)
				startMinimizedCheck.Enabled = false;
			else
				startMinimizedCheck.Enabled = allowMinimizeCheck.Checked;

			}
			finally
			{
				if (m_logger.IsInfoEnabled) { m_logger.Info("Exiting minimizeToTrayCheck_CheckedChanged"); }
			}
		}

        private void restoreDefaultsButton_Click(object sender, System.EventArgs e)
		{
			if (m_logger.IsInfoEnabled) { m_logger.Info("Entering restoreDefaultsButton_Click"); }

			try
			{
			// Resets the values on the settings object itself, then redisplays them; nothing is
			// saved until Save is pressed.
			m_settings.LoadDefaults();
			LoadData();
			}
			finally
			{
				if (m_logger.IsInfoEnabled) { m_logger.Info("Exiting restoreDefaultsButton_Click"); }
			}
		}

		private void saveButton_Click(object sender, System.EventArgs e)
		{
			if (m_logger.IsInfoEnabled) { m_logger.Info("Entering saveButton_Click"); }

			try
			{
			if ( ValidateData() )
			{
				SaveData();
				// Shown before DialogResult is set so the message appears while the dialog is
				// still open.
				MessageBox.Show( this, Resources.PleaseRestartTheApplicationToApplyYourChanges, Resources.RestartRequired, MessageBoxButtons.OK, MessageBoxIcon.Information );
				DialogResult = DialogResult.OK;
			}
			}
			finally
			{
				if (m_logger.IsInfoEnabled) { m_logger.Info("Exiting saveButton_Click"); }
			}
		}

		private void SaveData()
		{
			if (m_logger.IsInfoEnabled) { m_logger.Info("Entering SaveData"); }

			try
			{
			m_settings.TopMost = topMostCheck.Checked;
			m_settings.TitleWeight = titleWeightCheck.Checked;
			m_settings.AllowMinimize = allowMinimizeCheck.Checked;
			m_settings.MinimizeToTray = minimizeToTrayCheck.Checked;

			// Start-minimized counts only while Allow Minimize is checked, even if its box is
			// checked but disabled. Example: small view on, start minimized on, Allow Minimize off
			// gives START_SMALLVIEW from the first branch.
			if ( startSmallView.Checked && !(startMinimizedCheck.Checked && allowMinimizeCheck.Checked) )
				m_settings.StartupView = Settings.ApplicationSettings.START_SMALLVIEW;
			else if ( (!startSmallView.Checked) && startMinimizedCheck.Checked && allowMinimizeCheck.Checked )
				m_settings.StartupView = Settings.ApplicationSettings.START_DEFAULTVIEW_MINIMIZED;
			else if ( startSmallView.Checked && startMinimizedCheck.Checked && allowMinimizeCheck.Checked )
				m_settings.StartupView = Settings.ApplicationSettings.START_SMALLVIEW_MINIMIZED;
			else
				m_settings.StartupView = Settings.ApplicationSettings.START_DEFAULTVIEW;

			// Persists all five values at once, after every property has been assigned.
			m_settings.Save();

			}
			finally
			{
				if (m_logger.IsInfoEnabled) { m_logger.Info("Exiting SaveData"); }
			}
		}

		private void startMinimizedCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_logger.IsInfoEnabled) { m_logger.Info("Entering startMinimizedCheck_CheckedChanged"); }

			try
			{
			// Mirror of minimizeToTrayCheck_CheckedChanged, keeping the two options mutually
			// exclusive.
			if (startMinimizedCheck.Checked)
				minimizeToTrayCheck.Enabled = false;
			else
				minimizeToTrayCheck.Enabled = allowMinimizeCheck.Checked;

			}
			finally
			{
				if (m_logger.IsInfoEnabled) { m_logger.Info("Exiting startMinimizedCheck_CheckedChanged"); }
			}
		}

		#endregion - control handlers -

		#endregion - Form Event Handlers -

		#region - Form Private Methods -

		private bool ValidateData()
		{
			if (m_logger.IsInfoEnabled) { m_logger.Info("Entering ValidateData"); }

			try
			{
			// Returns true for every input, so saveButton_Click always proceeds to SaveData.
			return true;
			}
			finally
			{
				if (m_logger.IsInfoEnabled) { m_logger.Info("Exiting ValidateData"); }
			}
		}

		#endregion - Form Private Methods -

	}
}
