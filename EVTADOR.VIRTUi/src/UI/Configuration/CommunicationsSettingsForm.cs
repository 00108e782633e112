/*
 * Presents a dialog for editing the server address, the server port and the ticket printer,
 * reading them from an injected settings manager and writing them back to it. On load, the form
 * adds one category node with two item nodes to the base form's navigation and shows the first
 * item. It then fills the text boxes from the stored communications settings and fills the combo
 * box from the installed printers. The port box accepts only digits and backspace as they are
 * typed, and it shows an error mark while its text is not a whole number from 1 to 65535.
 * ValidateSettings runs that same port check, and SaveSettings copies the fields back and persists
 * them. Each method logs its entry and its exit at info level, with the exit written in a finally
 * block so it still appears when the body throws.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using log4net;
using EVTADOR.VIRTUi.Settings;
using EVTADOR.VIRTUi.Properties;
using System.Drawing.Printing;

namespace EVTADOR.VIRTUi.UI.Configuration
{
	public class CommunicationsSettingsForm : EVTADOR.Windows.Forms.ConfigurationFormBase, EVTADOR.VIRTUi.UI.IDialog
	{
		#region Private Members

		/// <summary>
		/// GetCurrentMethod().DeclaringType resolves to this class, so log lines are keyed to it.
		/// </summary>
		private static readonly ILog m_logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Set once in the constructor; LoadData reads CommunicationsSettings, and Save writes it
		/// and persists through the manager.
		/// </summary>
		private readonly ISettingsManager m_settingsManager;

		/// <summary>
		/// Owns the error provider, which is created with this container and disposed with it in
		/// Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private EVTADOR.Windows.Forms.CaptionedPanel serverSettingsPanel;
		private EVTADOR.Windows.Forms.ThemedLabel themedLabel2;
		private EVTADOR.Windows.Forms.ThemedLabel themedLabel3;
		private System.Windows.Forms.TextBox serverAddress;
		private System.Windows.Forms.TextBox serverPort;
		private EVTADOR.Windows.Forms.CaptionedPanel windowsPanel;
		private EVTADOR.Windows.Forms.ThemedLabel themedLabel5;
		private System.Windows.Forms.ComboBox windowsTicketPrinter;

		#endregion

		#region Construction/Destruction

		/// <summary>
		/// The argument is not checked for null; a null manager only fails later, when Load runs
		/// LoadData.
		/// </summary>
		public CommunicationsSettingsForm(ISettingsManager settingsManager)
		{
			if (m_logger.IsInfoEnabled)
			{
				m_logger.Info("Entering CommunicationsSettingsForm");
			}
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();

				// add me to the formposmanager
				EVTADOR.Windows.Forms.FormPosManager.GetInstance().RegisterForm(this);

				m_settingsManager = settingsManager;
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
				{
					m_logger.Info("Exiting CommunicationsSettingsForm");
				}
			}
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Saves the data entered on the form.
		/// </summary>
		protected override void SaveSettings()
		{
			if (m_logger.IsInfoEnabled)
			{
				m_logger.Info("Entering SaveSettings");
			}
			try
			{
				Save();
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
				{
					m_logger.Info("Exiting SaveSettings");
				}
			}
		}

		/// <summary>
		/// Indicates whether the settings are valid or not.
		/// </summary>
		/// <returns>true if the settings are valid, false otherwise</returns>
		protected override bool ValidateSettings()
		{
			if (m_logger.IsInfoEnabled)
			{
				m_logger.Info("Entering ValidateSettings");
			}
			try
			{
				// Only the port is checked, so an empty address or an unselected printer still
				// passes.
				return IsServerPortValid();
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
				{
					m_logger.Info("Exiting ValidateSettings");
				}
			}
		}
		#endregion

		#region Event Handlers

		private void CommSettingsForm_Load(object sender, System.EventArgs e)
		{
			if (m_logger.IsInfoEnabled)
			{
				m_logger.Info("Entering CommSettingsForm_Load");
			}
			try
			{
				TreeNode commsNode = AddCategoryNode(Resources.Communications);
				AddConfigurationItemNode(commsNode, Resources.ServerSettings, serverSettingsPanel);
				// This label is a literal, while the category and the other item take their labels
				// from resources.
				AddConfigurationItemNode(commsNode, "Windows Printers", windowsPanel);
				ShowFirstConfigurationItem();

				// Runs after the navigation is built, so the fields are filled before the user can
				// edit them.
				LoadData();
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
				{
					m_logger.Info("Exiting CommSettingsForm_Load");
				}
			}
		}

		#endregion

		#region Utility Methods

		/// <summary>
		/// Determines whether the server port is valid or not.
		/// </summary>
		/// <returns>true if the server port is valid, false otherwise</returns>
		private bool IsServerPortValid()
		{
			if (m_logger.IsInfoEnabled)
			{
				m_logger.Info("Entering IsServerPortValid");
			}
			try
			{
				bool isValid = false;

				// Empty text fails without parsing. "65536" parses but fails the range, "080"
				// passes as 80, and a value beyond Int32 range makes TryParse return false.
				if (serverPort.Text.Length > 0)
				{
					int port;
					isValid = Int32.TryParse(serverPort.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out port)
						&& (port >= 1 && port <= 65535);
				}

				return isValid;
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
				{
					m_logger.Info("Exiting IsServerPortValid");
				}
			}
		}

		/// <summary>
		/// Loads the data into the form.
		/// </summary>
		private void LoadData()
		{
			if (m_logger.IsInfoEnabled)
			{
				m_logger.Info("Entering LoadData");
			}
			try
			{
				serverAddress.Text = m_settingsManager.CommunicationsSettings.ServerAddress;
				// Assigning Text raises TextChanged, so a stored port outside 1 to 65535 is
				// flagged as soon as the form loads.
				serverPort.Text = m_settingsManager.CommunicationsSettings.ServerPort.ToString(CultureInfo.InstalledUICulture);

				
				// Suspends repainting while items are added; the finally block makes sure painting
				// resumes even if enumerating the printers throws.
				windowsTicketPrinter.BeginUpdate();

				try
				{
					// Clearing first keeps a repeated load from listing every printer twice.
					windowsTicketPrinter.Items.Clear();

					foreach (string name in PrinterSettings.InstalledPrinters)
					{
						windowsTicketPrinter.Items.Add(name);
					}
				}
				finally
				{
					windowsTicketPrinter.EndUpdate();
				}

				// FindStringExact returns -1 when the stored printer is no longer installed, and
				// setting SelectedIndex to -1 leaves the list with no selection. The search starts
				// before the first item: Mono's search from item 0 never ends on a one-item list.
				windowsTicketPrinter.SelectedIndex = windowsTicketPrinter.FindStringExact(m_settingsManager.CommunicationsSettings.PrinterName);	
								
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
				{
					m_logger.Info("Exiting LoadData");
				}
			}
		}

		/// <summary>
		/// Saves the data on the form.
		/// </summary>
		private void Save()
		{
			if (m_logger.IsInfoEnabled)
			{
				m_logger.Info("Entering Save");
			}
			try
			{
				m_settingsManager.CommunicationsSettings.ServerAddress = serverAddress.Text;
				// Int32.Parse throws on empty text or on a value beyond Int32 range, and nothing
				// here rechecks 1 to 65535; if it throws, ServerAddress has already been changed
				// in memory but is not persisted.
				m_settingsManager.CommunicationsSettings.ServerPort = Int32.Parse(serverPort.Text, CultureInfo.InstalledUICulture);
				// With DropDownList style, Text is the selected item, or empty when nothing is
				// selected, so a printer that is no longer installed is saved as an empty name.
				m_settingsManager.CommunicationsSettings.PrinterName = windowsTicketPrinter.Text;

				m_settingsManager.Save();	
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
				{
					m_logger.Info("Exiting Save");
				}
			}
		}

		#endregion

		#region Private Methods

		private void serverPort_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (m_logger.IsInfoEnabled)
			{
				m_logger.Info("Entering serverPort_KeyPress");
			}
			try
			{
				// 8 is the code for the backspace key.
				if (e.KeyChar == 8)
				{
					e.Handled = false;
					return;
				}

				// Only allow numeric input
				if ((e.KeyChar >= '0') && (e.KeyChar <= '9'))
				{
					e.Handled = false;
					return;
				}
				// Every other character, including letters, signs and spaces, is swallowed and
				// never reaches the box.
				e.Handled = true;
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
				{
					m_logger.Info("Exiting serverPort_KeyPress");
				}
			}
		}

		private void serverPort_TextChanged(object sender, System.EventArgs e)
		{
			if (m_logger.IsInfoEnabled)
			{
				m_logger.Info("Entering serverPort_TextChanged");
			}
			try
			{
				// Passing an empty string to SetError removes the mark, so the indicator follows
				// each edit in both directions.
				if (!IsServerPortValid())
				{
					errorProvider.SetError(serverPort, Resources.PleaseEnterAValueBetween1And65535);
				}
				else
				{
					errorProvider.SetError(serverPort, "");
				}

			}
			finally
			{
				if (m_logger.IsInfoEnabled)
				{
					m_logger.Info("Exiting serverPort_TextChanged");
				}
			}
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.serverSettingsPanel = new EVTADOR.Windows.Forms.CaptionedPanel();
			this.serverPort = new System.Windows.Forms.TextBox();
			this.serverAddress = new System.Windows.Forms.TextBox();
			this.themedLabel3 = new EVTADOR.Windows.Forms.ThemedLabel();
			this.themedLabel2 = new EVTADOR.Windows.Forms.ThemedLabel();
			this.windowsPanel = new EVTADOR.Windows.Forms.CaptionedPanel();
			this.themedLabel5 = new EVTADOR.Windows.Forms.ThemedLabel();
			this.windowsTicketPrinter = new System.Windows.Forms.ComboBox();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.serverSettingsPanel.SuspendLayout();
			this.windowsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// serverSettingsPanel
			// 
			this.serverSettingsPanel.CaptionFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.serverSettingsPanel.CaptionForeColor = System.Drawing.Color.White;
			this.serverSettingsPanel.CaptionText = "Caption";
			this.serverSettingsPanel.Controls.Add(this.serverPort);
			this.serverSettingsPanel.Controls.Add(this.serverAddress);
			this.serverSettingsPanel.Controls.Add(this.themedLabel3);
			this.serverSettingsPanel.Controls.Add(this.themedLabel2);
			this.serverSettingsPanel.Direction = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.serverSettingsPanel.EnableGradient = true;
			this.serverSettingsPanel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.serverSettingsPanel.LeftColor = System.Drawing.SystemColors.Window;
			this.serverSettingsPanel.Location = new System.Drawing.Point(650, 119);
			this.serverSettingsPanel.Name = "serverSettingsPanel";
			this.serverSettingsPanel.Padding = new System.Windows.Forms.Padding(1);
			this.serverSettingsPanel.RightColor = System.Drawing.SystemColors.Control;
			this.serverSettingsPanel.Size = new System.Drawing.Size(376, 288);
			this.serverSettingsPanel.TabIndex = 6;
			// 
			// serverPort
			// 
			this.serverPort.Location = new System.Drawing.Point(16, 128);
			this.serverPort.Name = "serverPort";
			this.serverPort.Size = new System.Drawing.Size(160, 21);
			this.serverPort.TabIndex = 6;
			this.serverPort.TextChanged += new System.EventHandler(this.serverPort_TextChanged);
			this.serverPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.serverPort_KeyPress);
			// 
			// serverAddress
			// 
			this.serverAddress.Location = new System.Drawing.Point(16, 64);
			this.serverAddress.Name = "serverAddress";
			this.serverAddress.Size = new System.Drawing.Size(336, 21);
			this.serverAddress.TabIndex = 5;
			// 
			// themedLabel3
			// 
			this.themedLabel3.BackColor = System.Drawing.Color.Transparent;
			this.themedLabel3.Location = new System.Drawing.Point(16, 112);
			this.themedLabel3.Name = "themedLabel3";
			this.themedLabel3.Size = new System.Drawing.Size(160, 16);
			this.themedLabel3.TabIndex = 4;
			this.themedLabel3.Text = "Port";
			// 
			// themedLabel2
			// 
			this.themedLabel2.BackColor = System.Drawing.Color.Transparent;
			this.themedLabel2.Location = new System.Drawing.Point(16, 48);
			this.themedLabel2.Name = "themedLabel2";
			this.themedLabel2.Size = new System.Drawing.Size(296, 16);
			this.themedLabel2.TabIndex = 3;
			this.themedLabel2.Text = "VIRTUi2 Server Name or IP Address";
			// 
			// windowsPanel
			// 
			this.windowsPanel.CaptionFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.windowsPanel.CaptionForeColor = System.Drawing.Color.White;
			this.windowsPanel.CaptionText = "Caption";
			this.windowsPanel.Controls.Add(this.themedLabel5);
			this.windowsPanel.Controls.Add(this.windowsTicketPrinter);
			this.windowsPanel.Direction = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.windowsPanel.EnableGradient = true;
			this.windowsPanel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.windowsPanel.LeftColor = System.Drawing.SystemColors.Window;
			this.windowsPanel.Location = new System.Drawing.Point(84, 389);
			this.windowsPanel.Name = "windowsPanel";
			this.windowsPanel.Padding = new System.Windows.Forms.Padding(1);
			this.windowsPanel.RightColor = System.Drawing.SystemColors.Control;
			this.windowsPanel.Size = new System.Drawing.Size(256, 155);
			this.windowsPanel.TabIndex = 10;
			// 
			// themedLabel5
			// 
			this.themedLabel5.BackColor = System.Drawing.Color.Transparent;
			this.themedLabel5.Location = new System.Drawing.Point(26, 63);
			this.themedLabel5.Name = "themedLabel5";
			this.themedLabel5.Size = new System.Drawing.Size(198, 16);
			this.themedLabel5.TabIndex = 15;
			this.themedLabel5.Text = "Windows Printer";
			// 
			// windowsTicketPrinter
			// 
			this.windowsTicketPrinter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.windowsTicketPrinter.ItemHeight = 13;
			this.windowsTicketPrinter.Location = new System.Drawing.Point(26, 82);
			this.windowsTicketPrinter.Name = "windowsTicketPrinter";
			this.windowsTicketPrinter.Size = new System.Drawing.Size(198, 21);
			this.windowsTicketPrinter.TabIndex = 16;
			// 
			// CommunicationsSettingsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(577, 362);
			this.Controls.Add(this.windowsPanel);
			this.Controls.Add(this.serverSettingsPanel);
			this.Name = "CommunicationsSettingsForm";
			this.Text = "Communications Settings";
			this.Load += new System.EventHandler(this.CommSettingsForm_Load);
			this.Controls.SetChildIndex(this.serverSettingsPanel, 0);
			this.Controls.SetChildIndex(this.defaultPanel, 0);
			this.Controls.SetChildIndex(this.windowsPanel, 0);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.serverSettingsPanel.ResumeLayout(false);
			this.serverSettingsPanel.PerformLayout();
			this.windowsPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The container is disposed only on an explicit dispose, not on the finalizer path.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region IDialog

		/// <summary>
		/// Explicit IDialog members forward to the Form members, so code that holds only the
		/// interface can show, hide and close this dialog.
		/// </summary>
		System.Windows.Forms.DialogResult EVTADOR.VIRTUi.UI.IDialog.ShowDialog(System.Windows.Forms.IWin32Window parent)
		{	
			return base.ShowDialog(parent);	
		}
		void EVTADOR.VIRTUi.UI.IDialog.Close()
		{
			base.Close();
		}

		void EVTADOR.VIRTUi.UI.IDialog.Hide()
		{
			base.Hide();
		}

		void EVTADOR.VIRTUi.UI.IDialog.Show()
		{
			base.Show();
		}

		Boolean EVTADOR.VIRTUi.UI.IDialog.Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}
			
		#endregion
	}
}
