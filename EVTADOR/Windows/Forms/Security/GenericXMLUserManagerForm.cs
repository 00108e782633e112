/*
 * A user administration window over one XML user file. Its own XMLLogonUserManager, built from the
 * given path, does all reads and writes. Every add, change or remove is followed by LoadUsers,
 * which rebuilds the list from the manager, so the list shows the file after the edit. The roles
 * offered in the edit dialog come from the IRoles passed in, and the role-permissions button only
 * raises an event for the owner to handle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EVTADOR.Security;

namespace EVTADOR.Windows.Forms.Security
{
	/// <summary>
	/// Lists the users of an XML user file and adds, changes (password, roles) and removes them;
	/// the "Role Permissions" button raises <see cref="SetRolePermissions"/>.
	/// </summary>
	public class GenericXMLUserManagerForm : Form
	{
		private readonly XMLLogonUserManager m_manager;
		private readonly IRoles m_roles;
		private readonly ListView m_users = new ListView();
		private readonly Button m_changeButton;
		private readonly Button m_removeButton;

		public GenericXMLUserManagerForm(string userFileURL, IRoles roles)
		{
			m_manager = new XMLLogonUserManager(userFileURL);
			m_roles = roles;
			// Sized before the anchored controls are added, so that they keep their places.
			ClientSize = new Size(476, 280);

			m_users.Name = "users";
			m_users.Bounds = new Rectangle(12, 12, 320, 256);
			m_users.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			m_users.View = View.Details;
			m_users.FullRowSelect = true;
			m_users.MultiSelect = false;
			// HideSelection false keeps the chosen row marked while a dialog or message box has
			// focus.
			m_users.HideSelection = false;
			m_users.Columns.Add("User", 120);
			m_users.Columns.Add("Roles", 180);
			m_users.SelectedIndexChanged += (sender, e) => UpdateButtons();
			m_users.DoubleClick += (sender, e) => ChangeUser();
			Controls.Add(m_users);

			AddButton("addButton", "&Add...", 0, AddUser);
			m_changeButton = AddButton("changeButton", "&Change...", 1, ChangeUser);
			m_removeButton = AddButton("removeButton", "&Remove", 2, RemoveUser);
			// With no subscriber the null-conditional call does nothing.
			AddButton("rolePermissionsButton", "Role &Permissions", 3, () => SetRolePermissions?.Invoke(this, EventArgs.Empty));
			// Row 4 stays empty, so Close sits apart at y = 12 + 5 * 40 = 212.
			Button closeButton = AddButton("closeButton", "Close", 5, Close);
			CancelButton = closeButton;

			Font = new Font("Tahoma", 8.25F);
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "User Manager";
			LoadUsers();
		}

		/// <summary>
		/// Raised by the "Role Permissions" button.
		/// </summary>
		public event EventHandler SetRolePermissions;

		private Button AddButton(string name, string text, int row, Action click)
		{
			Button button = new Button();
			button.Name = name;
			button.Text = text;
			// Rows are 40 pixels apart; for example, row 2 gives y = 92.
			button.Bounds = new Rectangle(344, 12 + row * 40, 120, 30);
			button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			button.Click += (sender, e) => click();
			Controls.Add(button);
			return button;
		}

		private string SelectedUser
		{
			// Null when nothing is selected; MultiSelect is off, so at most one row can be.
			get { return m_users.SelectedItems.Count > 0 ? m_users.SelectedItems[0].Text : null; }
		}

		private void LoadUsers()
		{
			m_users.BeginUpdate();
			m_users.Items.Clear();
			foreach (string name in m_manager.GetUserList())
			{
				// Each row holds the name and the user's roles joined by commas, e.g. Dealer,User.
				m_users.Items.Add(new ListViewItem(new string[] { name, string.Join(",", m_manager.GetRolesForUser(name)) }));
			}
			m_users.EndUpdate();
			// Runs after every rebuild, because clearing the items drops the selection; Change and
			// Remove are disabled again until a row is picked.
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			m_changeButton.Enabled = SelectedUser != null;
			m_removeButton.Enabled = SelectedUser != null;
		}

		private void AddUser()
		{
			using (UserEditForm form = new UserEditForm(m_roles.GetRoles(), null, new string[0]))
			{
				if (form.ShowDialog(this) == DialogResult.OK)
				{
					try
					{
						// A refused user, e.g. a name already present, shows the exception
						// message; the list is reloaded either way.
						m_manager.AddUser(form.UserName, form.Password, form.SelectedRoles);
					}
					catch (ArgumentException ex)
					{
						MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					LoadUsers();
				}
			}
		}

		private void ChangeUser()
		{
			string name = SelectedUser;
			if (name == null)
			{
				return;
			}

			using (UserEditForm form = new UserEditForm(m_roles.GetRoles(), name, m_manager.GetRolesForUser(name)))
			{
				if (form.ShowDialog(this) == DialogResult.OK)
				{
					// An empty password keeps the old one. Roles are always written back, even
					// when unchanged.
					if (form.Password.Length > 0)
					{
						m_manager.ChangePassword(name, form.Password);
					}
					m_manager.ChangeRoles(name, form.SelectedRoles);
					LoadUsers();
				}
			}
		}

		private void RemoveUser()
		{
			string name = SelectedUser;
			// Removes only after the user answers Yes.
			if (name != null && MessageBox.Show(this, "Remove the user " + name + "?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				m_manager.RemoveUser(name);
				LoadUsers();
			}
		}
	}
}
