/*
 * Configuration dialog with two pages: a display font and color shown live on a sample label, and
 * five checkboxes that enable front-panel keys. On Load it adds both panels under category nodes,
 * shows the first, and LoadData copies FormatSettings and UserSettings from the settings manager
 * into the controls. The SaveSettings override calls Save, which copies the controls back and asks
 * the manager to save. The Sample label holds the font values: the font dialog updates it and Save
 * reads from it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using log4net;
using Infragistics.Win;
using EVTADOR.Windows.Forms;
using EVTADOR.VIRTUi.Properties;
using EVTADOR.VIRTUi.Settings;
namespace EVTADOR.VIRTUi.UI.Configuration
{
	public class DisplaySettingsForm : ConfigurationFormBase, IDialog
	{
		private static readonly ILog m_logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Shared settings source; it is read in LoadData and written in Save, both of which run
		/// after construction.
		/// </summary>
		private readonly ISettingsManager m_settingsManager;
		private EVTADOR.Windows.Forms.CaptionedPanel displayFormattingPanel;
		private ComboBox FontColor;
		private Label Sample;
		private Label themedLabel6;
		private Button fontButton;
		private TextBox FontEdit;
		private Label label9;
		private EVTADOR.Windows.Forms.CaptionedPanel frontPanelKeysPanel;
		private CheckBox printKeyEnable;
		private CheckBox unitsKeyEnable;
		private CheckBox tareKeyEnable;
		private CheckBox grossNetKeyEnable;
		private CheckBox zeroKeyEnable;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DisplaySettingsForm(ISettingsManager settingsManager)
		{
			if (m_logger.IsInfoEnabled) m_logger.Info("Entering DisplaySettingsForm");
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();

				FormPosManager.GetInstance().RegisterForm(this);

				// Assigned after InitializeComponent; nothing reads it until the Load event runs
				// LoadData.
				m_settingsManager = settingsManager;
			}
			finally
			{
				if (m_logger.IsInfoEnabled) m_logger.Info("Exiting DisplaySettingsForm");
			}
		}

		protected override void SaveSettings()
		{
			if (m_logger.IsInfoEnabled) m_logger.Info("Entering SaveSettings");
			try
			{
				Save();
			}
			finally
			{
				if (m_logger.IsInfoEnabled) m_logger.Info("Exiting SaveSettings");
			}
		}

		/// <summary>
		/// No cross-field checks exist for these pages, so every combination of font, color and
		/// keys is accepted.
		/// </summary>
		protected override bool ValidateSettings()
		{
			if (m_logger.IsInfoEnabled) m_logger.Info("Entering ValidateSettings");
			try
			{
				return true;
			}
			finally
			{
				if (m_logger.IsInfoEnabled) m_logger.Info("Exiting ValidateSettings");
			}
		}


		private void fontButton_Click(object sender, EventArgs e)
		{
			if (m_logger.IsInfoEnabled) m_logger.Info("Entering fontButton_Click");
			try
			{
				using (FontDialog dlg = new FontDialog())
				{
					// The dialog starts from a copy of the sample's current name, size and style,
					// so Cancel leaves Sample untouched.
					dlg.Font = new System.Drawing.Font(Sample.Font.Name, Sample.Font.Size, Sample.Font.Style);
					if (dlg.ShowDialog() == DialogResult.OK)
					{
						Sample.Font = dlg.Font;
						// FontEdit only shows a summary, e.g. Arial at 12pt Bold gives "Arial, 12,
						// Bold"; Save reads Sample.Font, not this text, so typing in the box
						// changes nothing that is saved.
						FontEdit.Text = Sample.Font.Name + string.Format(CultureInfo.CurrentCulture, ", {0:f0}, {1}",
							Sample.Font.Size, Sample.Font.Style.ToString());
					}
				}
			}
			finally
			{
				if (m_logger.IsInfoEnabled) m_logger.Info("Exiting fontButton_Click");
			}
		}

		private void FontColor_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_logger.IsInfoEnabled) m_logger.Info("Entering FontColor_SelectedIndexChanged");
			try
			{
				// Items hold KnownColor names added by LoadData, so Color.FromName resolves them;
				// this also runs when LoadData sets SelectedIndex, which is how the stored color
				// reaches the sample.
				Sample.ForeColor = Color.FromName((string)FontColor.Items[FontColor.SelectedIndex]);
			}
			finally
			{
				if (m_logger.IsInfoEnabled) m_logger.Info("Exiting FontColor_SelectedIndexChanged");
			}
		}


		private void LoadData()
		{
			if (m_logger.IsInfoEnabled) m_logger.Info("Entering LoadData");
			try
			{
				// Walks KnownColor in enum order up to YellowGreen and keeps only non-system
				// colors, so the list holds named colors in that order.
				for (KnownColor i = 0; i <= KnownColor.YellowGreen; i++)
				{
					Color col = Color.FromKnownColor(i);
					if (!col.IsSystemColor)
						FontColor.Items.Add(col.Name);
				}
				// FindString picks the first item that starts with the stored text, ignoring case;
				// e.g. "Blue" selects Blue because it precedes BlueViolet in the list.
				FontColor.SelectedIndex = FontColor.FindString(m_settingsManager.FormatSettings.DisplayColor);

				// Enum.Parse accepts the comma-separated form that FontStyle.ToString produces in
				// Save, e.g. "Bold, Italic" becomes both flags; unrecognised text throws.
				FontStyle fs = (FontStyle)Enum.Parse(typeof(FontStyle), m_settingsManager.FormatSettings.FontStyle);
				Sample.Font = new Font(m_settingsManager.FormatSettings.FontName, m_settingsManager.FormatSettings.FontSize, fs);
				FontEdit.Text = m_settingsManager.FormatSettings.FontName + string.Format(
					CultureInfo.CurrentCulture,
					", {0:f0}, {1}",
					m_settingsManager.FormatSettings.FontSize,
					m_settingsManager.FormatSettings.FontStyle);

				// Each box is checked only when its own flag bit is set in FrontPanelKeysEnabled;
				// other bits have no effect on these boxes.
				zeroKeyEnable.Checked = (m_settingsManager.UserSettings.FrontPanelKeysEnabled & FrontPanelKeys.ZeroKey) == FrontPanelKeys.ZeroKey;
				grossNetKeyEnable.Checked = (m_settingsManager.UserSettings.FrontPanelKeysEnabled & FrontPanelKeys.GrossNetKey) == FrontPanelKeys.GrossNetKey;
				tareKeyEnable.Checked = (m_settingsManager.UserSettings.FrontPanelKeysEnabled & FrontPanelKeys.TareKey) == FrontPanelKeys.TareKey;
				unitsKeyEnable.Checked = (m_settingsManager.UserSettings.FrontPanelKeysEnabled & FrontPanelKeys.UnitsKey) == FrontPanelKeys.UnitsKey;
				printKeyEnable.Checked = (m_settingsManager.UserSettings.FrontPanelKeysEnabled & FrontPanelKeys.PrintKey) == FrontPanelKeys.PrintKey;
			}
			finally
			{
				if (m_logger.IsInfoEnabled) m_logger.Info("Exiting LoadData");
			}
		}

		private void Save()
		{
			if (m_logger.IsInfoEnabled) m_logger.Info("Entering Save");
			try
			{
				// The list is drop-down only and its index is set from the stored color in
				// LoadData, so the value written back is one of the listed names.
				m_settingsManager.FormatSettings.DisplayColor = (string)FontColor.Items[FontColor.SelectedIndex];
				m_settingsManager.FormatSettings.FontName = Sample.Font.Name;
				m_settingsManager.FormatSettings.FontSize = Sample.Font.Size;
				m_settingsManager.FormatSettings.FontStyle = Sample.Font.Style.ToString();

				// Starts from None and ORs in one flag per checked box, so an unchecked box clears
				// its bit and any bits without a checkbox are dropped.
				FrontPanelKeys keys = FrontPanelKeys.None;
				if (zeroKeyEnable.Checked) keys |= FrontPanelKeys.ZeroKey;
				if (grossNetKeyEnable.Checked) keys |= FrontPanelKeys.GrossNetKey;
				if (tareKeyEnable.Checked) keys |= FrontPanelKeys.TareKey;
				if (unitsKeyEnable.Checked) keys |= FrontPanelKeys.UnitsKey;
				if (printKeyEnable.Checked) keys |= FrontPanelKeys.PrintKey;

				m_settingsManager.UserSettings.FrontPanelKeysEnabled = keys;
				// FormatSettings and UserSettings are both changed in memory first; this single
				// call then asks the manager to save them.
				m_settingsManager.Save();
			}
			finally
			{
				if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Save");
			}
		}

		private void DisplaySettingsForm_Load(object sender, EventArgs e)
		{
			if (m_logger.IsInfoEnabled) m_logger.Info("Entering DisplaySettingsForm_Load");
			try
			{
				// Each node ties a panel to a category entry; LoadData runs after
				// ShowFirstConfigurationItem and fills controls on both panels whether shown or
				// not.
				TreeNode node = AddCategoryNode(Resources.Formatting);
				AddConfigurationItemNode(node, Resources.Display, displayFormattingPanel);

				node = AddCategoryNode(Resources.OtherSettings);
				AddConfigurationItemNode(node, Resources.FrontPanelKeys, frontPanelKeysPanel);

				ShowFirstConfigurationItem();

				LoadData();
			}
			finally
			{
				if (m_logger.IsInfoEnabled) m_logger.Info("Exiting DisplaySettingsForm_Load");
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.displayFormattingPanel = new EVTADOR.Windows.Forms.CaptionedPanel();
			this.FontColor = new System.Windows.Forms.ComboBox();
			this.Sample = new System.Windows.Forms.Label();
			this.themedLabel6 = new System.Windows.Forms.Label();
			this.fontButton = new System.Windows.Forms.Button();
			this.FontEdit = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.frontPanelKeysPanel = new EVTADOR.Windows.Forms.CaptionedPanel();
			this.printKeyEnable = new System.Windows.Forms.CheckBox();
			this.unitsKeyEnable = new System.Windows.Forms.CheckBox();
			this.tareKeyEnable = new System.Windows.Forms.CheckBox();
			this.grossNetKeyEnable = new System.Windows.Forms.CheckBox();
			this.zeroKeyEnable = new System.Windows.Forms.CheckBox();
			this.displayFormattingPanel.SuspendLayout();
			this.frontPanelKeysPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// displayFormattingPanel
			// 
			this.displayFormattingPanel.CaptionFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.displayFormattingPanel.CaptionForeColor = System.Drawing.Color.White;
			this.displayFormattingPanel.CaptionText = "Caption";
			this.displayFormattingPanel.Controls.Add(this.FontColor);
			this.displayFormattingPanel.Controls.Add(this.Sample);
			this.displayFormattingPanel.Controls.Add(this.themedLabel6);
			this.displayFormattingPanel.Controls.Add(this.fontButton);
			this.displayFormattingPanel.Controls.Add(this.FontEdit);
			this.displayFormattingPanel.Controls.Add(this.label9);
			this.displayFormattingPanel.Direction = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.displayFormattingPanel.EnableGradient = true;
			this.displayFormattingPanel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.displayFormattingPanel.LeftColor = System.Drawing.SystemColors.Window;
			this.displayFormattingPanel.Location = new System.Drawing.Point(600, 32);
			this.displayFormattingPanel.Name = "displayFormattingPanel";
			this.displayFormattingPanel.Padding = new System.Windows.Forms.Padding(1);
			this.displayFormattingPanel.RightColor = System.Drawing.SystemColors.Control;
			this.displayFormattingPanel.Size = new System.Drawing.Size(328, 232);
			this.displayFormattingPanel.TabIndex = 6;
			// 
			// FontColor
			// 
			this.FontColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.FontColor.Location = new System.Drawing.Point(16, 56);
			this.FontColor.Name = "FontColor";
			this.FontColor.Size = new System.Drawing.Size(128, 21);
			this.FontColor.TabIndex = 9;
			this.FontColor.SelectedIndexChanged += new System.EventHandler(this.FontColor_SelectedIndexChanged);
			// 
			// Sample
			// 
			this.Sample.BackColor = System.Drawing.Color.Black;
			this.Sample.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Sample.Font = new System.Drawing.Font("Microsoft Sans Serif", 45F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Sample.ForeColor = System.Drawing.Color.MediumTurquoise;
			this.Sample.Location = new System.Drawing.Point(16, 136);
			this.Sample.Name = "Sample";
			this.Sample.Size = new System.Drawing.Size(296, 78);
			this.Sample.TabIndex = 13;
			this.Sample.Text = "123.45";
			this.Sample.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// themedLabel6
			// 
			this.themedLabel6.BackColor = System.Drawing.Color.Transparent;
			this.themedLabel6.Location = new System.Drawing.Point(16, 40);
			this.themedLabel6.Name = "themedLabel6";
			this.themedLabel6.Size = new System.Drawing.Size(128, 16);
			this.themedLabel6.TabIndex = 8;
			this.themedLabel6.Text = "Font Color";
			// 
			// fontButton
			// 
			this.fontButton.Location = new System.Drawing.Point(288, 104);
			this.fontButton.Name = "fontButton";
			this.fontButton.Size = new System.Drawing.Size(24, 20);
			this.fontButton.TabIndex = 12;
			this.fontButton.Text = "...";
			this.fontButton.Click += new System.EventHandler(this.fontButton_Click);
			// 
			// FontEdit
			// 
			this.FontEdit.Location = new System.Drawing.Point(16, 104);
			this.FontEdit.Name = "FontEdit";
			this.FontEdit.Size = new System.Drawing.Size(264, 21);
			this.FontEdit.TabIndex = 11;
			// 
			// label9
			// 
			this.label9.BackColor = System.Drawing.Color.Transparent;
			this.label9.Location = new System.Drawing.Point(16, 88);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(256, 16);
			this.label9.TabIndex = 10;
			this.label9.Text = "Display Font";
			// 
			// frontPanelKeysPanel
			// 
			this.frontPanelKeysPanel.CaptionFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.frontPanelKeysPanel.CaptionForeColor = System.Drawing.Color.White;
			this.frontPanelKeysPanel.CaptionText = "Caption";
			this.frontPanelKeysPanel.Controls.Add(this.printKeyEnable);
			this.frontPanelKeysPanel.Controls.Add(this.unitsKeyEnable);
			this.frontPanelKeysPanel.Controls.Add(this.tareKeyEnable);
			this.frontPanelKeysPanel.Controls.Add(this.grossNetKeyEnable);
			this.frontPanelKeysPanel.Controls.Add(this.zeroKeyEnable);
			this.frontPanelKeysPanel.Direction = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.frontPanelKeysPanel.EnableGradient = true;
			this.frontPanelKeysPanel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.frontPanelKeysPanel.LeftColor = System.Drawing.SystemColors.Window;
			this.frontPanelKeysPanel.Location = new System.Drawing.Point(360, 400);
			this.frontPanelKeysPanel.Name = "frontPanelKeysPanel";
			this.frontPanelKeysPanel.Padding = new System.Windows.Forms.Padding(1);
			this.frontPanelKeysPanel.RightColor = System.Drawing.SystemColors.Control;
			this.frontPanelKeysPanel.Size = new System.Drawing.Size(336, 240);
			this.frontPanelKeysPanel.TabIndex = 7;
			// 
			// printKeyEnable
			// 
			this.printKeyEnable.BackColor = System.Drawing.Color.Transparent;
			this.printKeyEnable.Location = new System.Drawing.Point(16, 176);
			this.printKeyEnable.Name = "printKeyEnable";
			this.printKeyEnable.Size = new System.Drawing.Size(192, 16);
			this.printKeyEnable.TabIndex = 9;
			this.printKeyEnable.Text = "Enable Print Key";
			this.printKeyEnable.UseVisualStyleBackColor = false;
			// 
			// unitsKeyEnable
			// 
			this.unitsKeyEnable.BackColor = System.Drawing.Color.Transparent;
			this.unitsKeyEnable.Location = new System.Drawing.Point(16, 144);
			this.unitsKeyEnable.Name = "unitsKeyEnable";
			this.unitsKeyEnable.Size = new System.Drawing.Size(192, 16);
			this.unitsKeyEnable.TabIndex = 8;
			this.unitsKeyEnable.Text = "Enable Units Key";
			this.unitsKeyEnable.UseVisualStyleBackColor = false;
			// 
			// tareKeyEnable
			// 
			this.tareKeyEnable.BackColor = System.Drawing.Color.Transparent;
			this.tareKeyEnable.Location = new System.Drawing.Point(16, 112);
			this.tareKeyEnable.Name = "tareKeyEnable";
			this.tareKeyEnable.Size = new System.Drawing.Size(192, 16);
			this.tareKeyEnable.TabIndex = 7;
			this.tareKeyEnable.Text = "Enable Tare Key";
			this.tareKeyEnable.UseVisualStyleBackColor = false;
			// 
			// grossNetKeyEnable
			// 
			this.grossNetKeyEnable.BackColor = System.Drawing.Color.Transparent;
			this.grossNetKeyEnable.Location = new System.Drawing.Point(16, 80);
			this.grossNetKeyEnable.Name = "grossNetKeyEnable";
			this.grossNetKeyEnable.Size = new System.Drawing.Size(192, 16);
			this.grossNetKeyEnable.TabIndex = 6;
			this.grossNetKeyEnable.Text = "Enable Gross/Net Key";
			this.grossNetKeyEnable.UseVisualStyleBackColor = false;
			// 
			// zeroKeyEnable
			// 
			this.zeroKeyEnable.BackColor = System.Drawing.Color.Transparent;
			this.zeroKeyEnable.Location = new System.Drawing.Point(16, 48);
			this.zeroKeyEnable.Name = "zeroKeyEnable";
			this.zeroKeyEnable.Size = new System.Drawing.Size(192, 16);
			this.zeroKeyEnable.TabIndex = 5;
			this.zeroKeyEnable.Text = "Enable Zero Key";
			this.zeroKeyEnable.UseVisualStyleBackColor = false;
			// 
			// DisplaySettingsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(576, 363);
			this.Controls.Add(this.frontPanelKeysPanel);
			this.Controls.Add(this.displayFormattingPanel);
			this.Name = "DisplaySettingsForm";
			this.Text = "Display Configuration";
			this.Load += new System.EventHandler(this.DisplaySettingsForm_Load);
			this.Controls.SetChildIndex(this.displayFormattingPanel, 0);
			this.Controls.SetChildIndex(this.frontPanelKeysPanel, 0);
			this.Controls.SetChildIndex(this.defaultPanel, 0);
			this.displayFormattingPanel.ResumeLayout(false);
			this.displayFormattingPanel.PerformLayout();
			this.frontPanelKeysPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region IDialog.ShowDialog
		DialogResult IDialog.ShowDialog(IWin32Window parent)
		{
			// The IDialog members forward straight to the Form base, so callers holding only
			// IDialog get the normal modal and modeless behavior.
			return base.ShowDialog(parent);
		}
		#endregion

		#region IDialog.Close
		void IDialog.Close()
		{
			base.Close();
		}
		#endregion

		#region IDialog.Hide
		void IDialog.Hide()
		{
			base.Hide();
		}
		#endregion

		#region IDialog.Show
		void IDialog.Show()
		{
			base.Show();
		}
		#endregion

		#region IDialog.Visible
		bool IDialog.Visible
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


		/// <summary>
		/// Disposes the designer container only when disposing is true, then always calls the base
		/// Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);

		}
	}
}
