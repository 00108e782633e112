using System;
using System.Xml;

namespace EVTADOR.Security
{
	/// <summary>
	/// Checks a user name and password against an XML user file (see <see cref="XMLLogonUserManager"/>).
	/// </summary>
	public class XMLLogon
	{
		/// <summary>
		/// True when the file holds <paramref name="userName"/> with that password; <paramref name="roles"/>
		/// then holds the user's roles, otherwise it is empty.
		/// </summary>
		public bool Logon(string userFileURL, string userName, string password, out string[] roles)
		{
			roles = new string[0];
			XmlElement user = XMLLogonUserManager.FindUser(XMLLogonUserManager.LoadDocument(userFileURL), userName);
			if (user == null || !string.Equals(user.GetAttribute("password"), XMLLogonUserManager.HashPassword(password), StringComparison.OrdinalIgnoreCase))
				return false;

			roles = XMLLogonUserManager.SplitRoles(user);
			return true;
		}
	}
}
