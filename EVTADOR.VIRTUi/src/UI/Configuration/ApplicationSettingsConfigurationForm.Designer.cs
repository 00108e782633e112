namespace EVTADOR.VIRTUi.UI.Configuration
{
    partial class ApplicationSettingsConfigurationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationSettingsConfigurationForm));
            this.saveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.topMostCheck = new System.Windows.Forms.CheckBox();
            this.titleWeightCheck = new System.Windows.Forms.CheckBox();
            this.allowMinimizeCheck = new System.Windows.Forms.CheckBox();
            this.themedLabel1 = new System.Windows.Forms.Label();
            this.restoreDefaultsButton = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.startSmallView = new System.Windows.Forms.CheckBox();
            this.minimizeToTrayCheck = new System.Windows.Forms.CheckBox();
            this.startMinimizedCheck = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // saveButton
            // 
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.saveButton.Location = new System.Drawing.Point(240, 247);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(72, 24);
            this.saveButton.TabIndex = 8;
            this.saveButton.Text = "&Save";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(320, 247);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(72, 24);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // topMostCheck
            // 
            this.topMostCheck.Location = new System.Drawing.Point(64, 16);
            this.topMostCheck.Name = "topMostCheck";
            this.topMostCheck.Size = new System.Drawing.Size(256, 17);
            this.topMostCheck.TabIndex = 0;
            this.topMostCheck.Text = "Keep Main Window On Top";
            // 
            // titleWeightCheck
            // 
            this.titleWeightCheck.Location = new System.Drawing.Point(64, 48);
            this.titleWeightCheck.Name = "titleWeightCheck";
            this.titleWeightCheck.Size = new System.Drawing.Size(256, 17);
            this.titleWeightCheck.TabIndex = 1;
            this.titleWeightCheck.Text = "Show Weight in the Caption";
            // 
            // allowMinimizeCheck
            // 
            this.allowMinimizeCheck.Location = new System.Drawing.Point(64, 80);
            this.allowMinimizeCheck.Name = "allowMinimizeCheck";
            this.allowMinimizeCheck.Size = new System.Drawing.Size(256, 17);
            this.allowMinimizeCheck.TabIndex = 2;
            this.allowMinimizeCheck.Text = "Allow Minimize";
            this.allowMinimizeCheck.CheckedChanged += new System.EventHandler(this.allowMinimizeCheck_CheckedChanged);
            // 
            // themedLabel1
            // 
            this.themedLabel1.ForeColor = System.Drawing.Color.Brown;
            this.themedLabel1.Location = new System.Drawing.Point(64, 152);
            this.themedLabel1.Name = "themedLabel1";
            this.themedLabel1.Size = new System.Drawing.Size(328, 32);
            this.themedLabel1.TabIndex = 5;
            this.themedLabel1.Text = "Please Note: Changing the above parameters from defaults can make this application" +
                " not legal for trade.";
            // 
            // restoreDefaultsButton
            // 
            this.restoreDefaultsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.restoreDefaultsButton.Location = new System.Drawing.Point(8, 247);
            this.restoreDefaultsButton.Name = "restoreDefaultsButton";
            this.restoreDefaultsButton.Size = new System.Drawing.Size(120, 24);
            this.restoreDefaultsButton.TabIndex = 7;
            this.restoreDefaultsButton.Text = "&Restore Defaults";
            this.restoreDefaultsButton.Click += new System.EventHandler(this.restoreDefaultsButton_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(16, 16);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(40, 40);
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            // 
            // startSmallView
            // 
            this.startSmallView.Location = new System.Drawing.Point(64, 192);
            this.startSmallView.Name = "startSmallView";
            this.startSmallView.Size = new System.Drawing.Size(256, 17);
            this.startSmallView.TabIndex = 6;
            this.startSmallView.Text = "Start VIRTUi2 in Small View";
            // 
            // minimizeToTrayCheck
            // 
            this.minimizeToTrayCheck.Location = new System.Drawing.Point(88, 128);
            this.minimizeToTrayCheck.Name = "minimizeToTrayCheck";
            this.minimizeToTrayCheck.Size = new System.Drawing.Size(256, 17);
            this.minimizeToTrayCheck.TabIndex = 4;
            this.minimizeToTrayCheck.Text = "Minimize to Notification Area";
            this.minimizeToTrayCheck.CheckedChanged += new System.EventHandler(this.minimizeToTrayCheck_CheckedChanged);
            // 
            // startMinimizedCheck
            // 
            this.startMinimizedCheck.Location = new System.Drawing.Point(88, 104);
            this.startMinimizedCheck.Name = "startMinimizedCheck";
            this.startMinimizedCheck.Size = new System.Drawing.Size(256, 17);
            this.startMinimizedCheck.TabIndex = 3;
            this.startMinimizedCheck.Text = "Start the Application Minimized";
            this.startMinimizedCheck.CheckedChanged += new System.EventHandler(this.startMinimizedCheck_CheckedChanged);
            // 
            // ApplicationSettingsConfigurationForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(402, 279);
            this.Controls.Add(this.startMinimizedCheck);
            this.Controls.Add(this.minimizeToTrayCheck);
            this.Controls.Add(this.startSmallView);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.restoreDefaultsButton);
            this.Controls.Add(this.themedLabel1);
            this.Controls.Add(this.allowMinimizeCheck);
            this.Controls.Add(this.titleWeightCheck);
            this.Controls.Add(this.topMostCheck);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.cancelButton);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApplicationSettingsConfigurationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Application Settings Configuration";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region - Form Controls -
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label themedLabel1;
        private System.Windows.Forms.Button restoreDefaultsButton;
        private System.Windows.Forms.CheckBox topMostCheck;
        private System.Windows.Forms.CheckBox titleWeightCheck;
        private System.Windows.Forms.CheckBox allowMinimizeCheck;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.CheckBox startSmallView;
        private System.Windows.Forms.CheckBox minimizeToTrayCheck;
        private System.Windows.Forms.CheckBox startMinimizedCheck;
        #endregion - Form Controls -

        #region - Disposal -
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion - Disposal -


        #region IDialog Explicit Interface Implementation
        System.Windows.Forms.DialogResult IDialog.ShowDialog( System.Windows.Forms.IWin32Window parent )
        {
            return ShowDialog( parent );
        }
        void IDialog.Close()
        {
            Close();
        }
        void IDialog.Hide()
        {
            Hide();
        }
        void IDialog.Show()
        {
            Show();
        }
        bool IDialog.Visible
        {
            get
            {
                return Visible;
            }
            set
            {
                Visible = value;
            }
        }
        #endregion // IDialog Explicit Interface Implementation

    }
}
