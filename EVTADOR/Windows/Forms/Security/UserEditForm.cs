/*
 * Add or change dialog used by GenericXMLUserManagerForm. The constructor fills a checked list
 * with every available role, ticking those the user already has, and lays the fields out from a
 * running top offset. OK does not close the form by itself: it runs Accept, which writes a red
 * error and keeps the dialog open until the input passes, and only then sets DialogResult. The
 * caller then reads UserName, Password and SelectedRoles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EVTADOR.Windows.Forms.Security
{
	/// <summary>
	/// Edits one user for <see cref="GenericXMLUserManagerForm"/>: name (new users only), password
	/// with confirmation, and roles. A changed user may leave the password empty to keep it.
	/// </summary>
	internal class UserEditForm : DialogBase
	{
		private readonly TextBox m_userName = new TextBox();
		private readonly TextBox m_password = new TextBox();
		private readonly TextBox m_confirmPassword = new TextBox();
		private readonly CheckedListBox m_roles = new CheckedListBox();
		private readonly Label m_error = new Label();
		private readonly bool m_isNew;

		/// <summary>
		/// A null user name makes a new user.
		/// </summary>
		public UserEditForm(string[] roles, string userName, string[] userRoles)
		{
			m_isNew = userName == null;
			m_userName.Name = "userName";
			m_userName.Text = userName ?? "";
			m_userName.ReadOnly = !m_isNew;
			m_password.Name = "password";
			m_confirmPassword.Name = "confirmPassword";
			m_password.UseSystemPasswordChar = true;
			m_confirmPassword.UseSystemPasswordChar = true;
			m_roles.Name = "roles";
			m_roles.CheckOnClick = true;
			foreach (string role in roles)
			{
				// userRoles must not be null here. A role the user has that is not in roles gets
				// no entry, so it is missing from SelectedRoles.
				m_roles.Items.Add(role, Array.IndexOf(userRoles, role) >= 0);
			}

			int top = 12;
			foreach (Control field in new Control[] { m_userName, m_password, m_confirmPassword })
			{
				Label label = new Label();
				label.Bounds = new Rectangle(16, top, 200, 16);
				label.Text = field == m_userName ? "User name" : field == m_password ? (m_isNew ? "Password" : "New password (empty keeps it)") : "Confirm password";
				field.Bounds = new Rectangle(16, top + 18, 200, 21);
				Controls.Add(label);
				Controls.Add(field);
				// Each field takes 48 pixels. After the three fields, top is 12 + 3 * 48 = 156,
				// which places the roles label, and the client height becomes 156 + 112 = 268.
				top += 48;
			}

			Label rolesLabel = new Label();
			rolesLabel.Bounds = new Rectangle(16, top, 200, 16);
			rolesLabel.Text = "Roles";
			m_roles.Bounds = new Rectangle(16, top + 18, 200, 64);
			m_error.Name = "error";
			m_error.ForeColor = Color.Red;
			m_error.Bounds = new Rectangle(16, top + 88, 312, 16);

			Button okButton = new Button();
			okButton.Name = "okButton";
			okButton.Text = "OK";
			okButton.Bounds = new Rectangle(240, 30, 88, 32);
			okButton.Click += (sender, e) => Accept();
			closeButton.Text = "Cancel";
			closeButton.DialogResult = DialogResult.Cancel;
			closeButton.Location = new Point(240, 70);

			Controls.AddRange(new Control[] { rolesLabel, m_roles, m_error, okButton });
			AcceptButton = okButton;
			CancelButton = closeButton;
			ClientSize = new Size(344, top + 112);
			Text = m_isNew ? "Add User" : "Change User";
		}

		public string UserName
		{
			// Trimmed, so a name of only spaces counts as empty and Accept refuses it.
			get { return m_userName.Text.Trim(); }
		}

		/// <summary>
		/// The new password; empty keeps the old one of a changed user.
		/// </summary>
		public string Password
		{
			get { return m_password.Text; }
		}

		public string[] SelectedRoles
		{
			get
			{
				List<string> roles = new List<string>();
				foreach (object role in m_roles.CheckedItems)
				{
					roles.Add(role.ToString());
				}
				return roles.ToArray();
			}
		}

		private void Accept()
		{
			// Checks run in this order and only the first failure is shown. A changed user who
			// leaves both password boxes empty passes, since the two empty texts match.
			if (UserName.Length == 0)
			{
				m_error.Text = "Enter a user name.";
			}
			else if (m_isNew && Password.Length == 0)
			{
				m_error.Text = "Enter a password.";
			}
			else if (Password != m_confirmPassword.Text)
			{
				m_error.Text = "The passwords do not match.";
			}
			else
			{
				// Setting DialogResult on the modal form closes it, and ShowDialog returns OK.
				DialogResult = DialogResult.OK;
			}
		}
	}
}
