/*
 * Shows a dialog listing the three roles (Administrator, Dealer and User) and checks the ones
 * currently allowed to access one resource. Administrator always stays checked. The constructor
 * reads the user file location, fills the list in a fixed order, then resolves a user manager from
 * the kernel to load the resource's name and roles. Save and Close only set DialogResult. Nothing
 * here writes roles back; a caller reads AllowedRoles after the dialog returns.
 */
using Castle.MicroKernel;

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using EVTADOR.Windows.Forms;
using EVTADOR.Security;
using EVTADOR.VIRTUi.Security;

namespace EVTADOR.VIRTUi.UI
{
	public class EditPermissionForm : DialogBase, IEditPermissionForm, IDialog
	{		
		/// <summary>
		/// Administrator must stay at index 0; AddRoles adds it first and LoadCurrent addresses the
		/// other roles by offset from this index.
		/// </summary>
		private const int ADMIN_INDEX = 0;
		/// <summary>
		/// The logger is named after the declaring type, found by reflection, so log lines are
		/// grouped under this class.
		/// </summary>
		private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Kept after construction so LoadCurrent can resolve the user manager from it.
		/// </summary>
		private readonly IKernel m_kernel;
		private Button saveButton;
		private Label themedLabel1;
		private Label resourceLabel;
		private CheckedListBox allowedRoles;

		/// <summary>
		/// Passed to GetRolesForResource; the label shows the resource name returned by that call,
		/// not this identifier.
		/// </summary>
		private string m_resourceID;
		/// <summary>
		/// Read once from the security manager and handed to the user manager as the "userFileURL"
		/// argument.
		/// </summary>
		private string m_userFile;
		#region Constructors

		/// <summary>
		/// Roles are added before LoadCurrent because LoadCurrent checks items by index and needs
		/// all three present.
		/// </summary>
		public EditPermissionForm(IKernel kernel, ISecurityManager securityManager, string resourceID)
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering EditPermissionForm");

			try
			{
				// Must run first, because it creates allowedRoles; AddRoles and LoadCurrent would
				// otherwise hit a null list.
				InitializeComponent();

				m_kernel = kernel;
				m_resourceID = resourceID;

				m_userFile = securityManager.UserFileURL;
				AddRoles();
				LoadCurrent();
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting EditPermissionForm");
			}
		}

		#endregion

		protected override void OnCloseButtonClick()
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering OnCloseButtonClick");

			try
			{
				// Cancel is set before the base handler runs, so a caller of ShowDialog sees
				// Cancel when the dialog is dismissed this way.
				DialogResult = DialogResult.Cancel;
				base.OnCloseButtonClick ();
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting OnCloseButtonClick");
			}
		}


		private void AddRoles()
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering AddRoles");

			try
			{
				// The order of these three adds fixes indices 0, 1 and 2, which LoadCurrent and
				// ADMIN_INDEX depend on.
				allowedRoles.Items.Add(VirtuiRoles.Roles.Administrator.ToString()); 
				allowedRoles.Items.Add(VirtuiRoles.Roles.Dealer.ToString()); 
				allowedRoles.Items.Add(VirtuiRoles.Roles.User.ToString()); 
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting AddRoles");
			}
		}

		private void allowedRoles_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering allowedRoles_ItemCheck");

			try
			{
				// Any attempt to uncheck Administrator is turned back to Checked, so that role can
				// never be removed.
				if (e.Index == ADMIN_INDEX)
					e.NewValue = CheckState.Checked;
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting allowedRoles_ItemCheck");
			}
		}

		private void LoadCurrent()
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering LoadCurrent");

			try
			{
				Hashtable parms = new Hashtable();
				parms.Add("userFileURL", m_userFile);
				// The user manager is resolved with the user file location passed as a named
				// constructor argument.
				XMLLogonUserManager xlum = m_kernel.Resolve<XMLLogonUserManager>(parms);
				String resource;
				// The returned roles can arrive in any order, and the out parameter supplies the
				// text for the label.
				String[] roles = xlum.GetRolesForResource(m_resourceID, out resource);
				resourceLabel.Text = resource;
				// Sorting is required because BinarySearch gives correct results only on a sorted
				// array.
				Array.Sort(roles);
				// Setting Administrator here also passes through the ItemCheck handler, which
				// forces it checked regardless of the search result.
				allowedRoles.SetItemChecked(ADMIN_INDEX, Array.BinarySearch(roles, VirtuiRoles.Roles.Administrator.ToString()) >= 0);
				// For example, roles {"User","Administrator"} sort to {"Administrator","User"};
				// the Dealer search is negative, so Dealer is unchecked, while User is found and
				// checked.
				allowedRoles.SetItemChecked(ADMIN_INDEX + 1, Array.BinarySearch(roles, VirtuiRoles.Roles.Dealer.ToString()) >= 0);
				allowedRoles.SetItemChecked(ADMIN_INDEX + 2, Array.BinarySearch(roles, VirtuiRoles.Roles.User.ToString()) >= 0);						
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting LoadCurrent");
			}
		}
		
		private void saveButton_Click(object sender, EventArgs e)
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering saveButton_Click");

			try
			{
				// This only sets the result; a modal form then closes, and the caller decides what
				// to do with AllowedRoles.
				DialogResult = DialogResult.OK;
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting saveButton_Click");
			}
		}

		#region Public Properties

		/// <summary>
		/// Returns the checked role names in list order, or Administrator alone when nothing is
		/// checked, so the result is never empty.
		/// </summary>
		public string[] AllowedRoles
		{
			get
			{
				if (allowedRoles.CheckedItems.Count > 0)
				{
					// The array is sized to the checked count; CheckedIndices ascends, so the
					// names keep list order.
					String[] roles = new String[allowedRoles.CheckedItems.Count];
					int i = 0;
					foreach (int index in allowedRoles.CheckedIndices)
						roles[i++] = allowedRoles.Items[index].ToString();
					return roles;
				}
                else
                {
                    return new string[] { VirtuiRoles.Roles.Administrator.ToString() };
                }
			}
		}
		
		#endregion

		#region Windows Code
		/// <summary>
		/// Stays null here, which is why Dispose checks it before disposing.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// closeButton comes from DialogBase and is the CancelButton, so Escape cancels; saveButton
		/// is the AcceptButton, so Enter runs the save handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.saveButton = new System.Windows.Forms.Button();
			this.themedLabel1 = new System.Windows.Forms.Label();
			this.resourceLabel = new System.Windows.Forms.Label();
			this.allowedRoles = new System.Windows.Forms.CheckedListBox();
			this.SuspendLayout();
			// 
			// closeButton
			// 
			this.closeButton.Anchor = (AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.Location = new System.Drawing.Point(272, 56);
			this.closeButton.Name = "closeButton";
			this.closeButton.TabIndex = 4;
			this.closeButton.Text = "&Cancel";
			// 
			// saveButton
			// 
			this.saveButton.Anchor = (AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.saveButton.Location = new System.Drawing.Point(272, 16);
			this.saveButton.Name = "saveButton";
			this.saveButton.Size = new System.Drawing.Size(88, 32);
			this.saveButton.TabIndex = 3;
			this.saveButton.Text = "&Save";
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// themedLabel1
			// 
			this.themedLabel1.BackColor = System.Drawing.Color.Transparent;
			this.themedLabel1.Location = new System.Drawing.Point(16, 16);
			this.themedLabel1.Name = "themedLabel1";
			this.themedLabel1.Size = new System.Drawing.Size(232, 32);
			this.themedLabel1.TabIndex = 0;
			this.themedLabel1.Text = "Select the roles allowed to access the protected resource.";
			// 
			// resourceLabel
			// 
			this.resourceLabel.BackColor = System.Drawing.Color.Transparent;
			this.resourceLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.resourceLabel.Location = new System.Drawing.Point(16, 64);
			this.resourceLabel.Name = "resourceLabel";
			this.resourceLabel.Size = new System.Drawing.Size(232, 32);
			this.resourceLabel.TabIndex = 1;
			this.resourceLabel.Text = "Resource";
			// 
			// allowedRoles
			// 
			this.allowedRoles.Location = new System.Drawing.Point(40, 104);
			this.allowedRoles.Name = "allowedRoles";
			this.allowedRoles.Size = new System.Drawing.Size(168, 52);
			this.allowedRoles.TabIndex = 2;
			this.allowedRoles.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.allowedRoles_ItemCheck);
			// 
			// EditPermissionForm
			// 
			this.AcceptButton = this.saveButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(370, 176);
			this.Controls.Add(this.allowedRoles);
			this.Controls.Add(this.resourceLabel);
			this.Controls.Add(this.themedLabel1);
			this.Controls.Add(this.saveButton);
			this.Name = "EditPermissionForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Allowed Roles";
			this.Controls.SetChildIndex(this.saveButton, 0);
			this.Controls.SetChildIndex(this.themedLabel1, 0);
			this.Controls.SetChildIndex(this.resourceLabel, 0);
			this.Controls.SetChildIndex(this.allowedRoles, 0);
			this.Controls.SetChildIndex(this.closeButton, 0);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Managed components are released only on an explicit dispose, not during
			// finalization.
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region IDialog Members

		/// <summary>
		/// Explicit IDialog members forward to the Form methods so callers holding only the
		/// interface can drive the dialog.
		/// </summary>
		DialogResult IDialog.ShowDialog(IWin32Window parent)
		{
			// Runs modally and returns the DialogResult set by the save or close handlers.
			return ShowDialog (parent);
		}

		void IDialog.Close()
		{
			Close ();
		}

		void IDialog.Hide()
		{
			Hide ();
		}

		void IDialog.Show()
		{
			Show ();
		}

		/// <summary>
		/// Both the getter and setter map directly onto the Form's Visible property.
		/// </summary>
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
		
		#endregion
	}
}
