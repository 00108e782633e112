using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace EVTADOR.Security
{
	/// <summary>
	/// Reads and changes an XML user file:
	/// &lt;users&gt; with &lt;user name="" password="" roles="A,B"/&gt; and
	/// &lt;resource id="" name="" roles="A,B"/&gt; elements. The password is the upper-case hex
	/// SHA-256 of its UTF-16LE text. Every change is written to the file at once.
	/// </summary>
	public class XMLLogonUserManager
	{
		private readonly string m_userFileURL;
		private readonly bool m_cacheDocument;
		private XmlDocument m_document;

		/// <summary>
		/// Rereads the file on every call.
		/// </summary>
		public XMLLogonUserManager(string userFileURL)
			: this(userFileURL, false)
		{
		}

		/// <summary>
		/// With <paramref name="cacheDocument"/> reads use the file as last read or written here;
		/// a change always starts from the file as it is now.
		/// </summary>
		public XMLLogonUserManager(string userFileURL, bool cacheDocument)
		{
			m_userFileURL = userFileURL;
			m_cacheDocument = cacheDocument;
		}

		public string[] GetResourceIDList()
		{
			List<string> ids = new List<string>();
			foreach (XmlElement resource in GetDocument(false).DocumentElement.SelectNodes("resource"))
				ids.Add(resource.GetAttribute("id"));
			return ids.ToArray();
		}

		/// <summary>
		/// The roles allowed to use a resource (empty for an unknown one) and its name.
		/// </summary>
		public string[] GetRolesForResource(string resourceID, out string resourceName)
		{
			XmlElement resource = FindElement(GetDocument(false), "resource", "id", resourceID);
			resourceName = resource == null ? null : resource.GetAttribute("name");
			return SplitRoles(resource);
		}

		public void UpdateRolesForResource(string resourceID, string[] roles)
		{
			XmlDocument document = GetDocument(true);
			XmlElement resource = FindElement(document, "resource", "id", resourceID);
			if (resource == null)
				throw new ArgumentException("Unknown resource " + resourceID, "resourceID");

			resource.SetAttribute("roles", string.Join(",", roles));
			Save(document);
		}

		public string[] GetUserList()
		{
			List<string> names = new List<string>();
			foreach (XmlElement user in GetDocument(false).DocumentElement.SelectNodes("user"))
				names.Add(user.GetAttribute("name"));
			return names.ToArray();
		}

		public string[] GetRolesForUser(string userName)
		{
			return SplitRoles(GetUser(GetDocument(false), userName));
		}

		public void AddUser(string userName, string password, string[] roles)
		{
			XmlDocument document = GetDocument(true);
			if (FindUser(document, userName) != null)
				throw new ArgumentException("User " + userName + " already exists", "userName");

			XmlElement user = document.CreateElement("user");
			user.SetAttribute("name", userName);
			user.SetAttribute("password", HashPassword(password));
			user.SetAttribute("roles", string.Join(",", roles));
			document.DocumentElement.AppendChild(user);
			Save(document);
		}

		public void ChangePassword(string userName, string password)
		{
			XmlDocument document = GetDocument(true);
			GetUser(document, userName).SetAttribute("password", HashPassword(password));
			Save(document);
		}

		public void ChangeRoles(string userName, string[] roles)
		{
			XmlDocument document = GetDocument(true);
			GetUser(document, userName).SetAttribute("roles", string.Join(",", roles));
			Save(document);
		}

		public void RemoveUser(string userName)
		{
			XmlDocument document = GetDocument(true);
			XmlElement user = GetUser(document, userName);
			user.ParentNode.RemoveChild(user);
			Save(document);
		}

		internal static XmlDocument LoadDocument(string userFileURL)
		{
			XmlDocument document = new XmlDocument();
			document.Load(GetLocalPath(userFileURL));
			return document;
		}

		internal static XmlElement FindUser(XmlDocument document, string userName)
		{
			return FindElement(document, "user", "name", userName);
		}

		internal static string HashPassword(string password)
		{
			using (SHA256 sha = SHA256.Create())
			{
				return BitConverter.ToString(sha.ComputeHash(Encoding.Unicode.GetBytes(password))).Replace("-", "");
			}
		}

		internal static string[] SplitRoles(XmlElement element)
		{
			if (element == null)
				return new string[0];

			return element.GetAttribute("roles").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		}

		private static XmlElement FindElement(XmlDocument document, string name, string attribute, string value)
		{
			foreach (XmlElement element in document.DocumentElement.SelectNodes(name))
			{
				if (element.GetAttribute(attribute) == value)
					return element;
			}
			return null;
		}

		/// <summary>
		/// A file URL (file:///...) gives its local path; anything else is taken as a file name.
		/// </summary>
		private static string GetLocalPath(string userFileURL)
		{
			Uri uri;
			return Uri.TryCreate(userFileURL, UriKind.Absolute, out uri) && uri.IsFile ? uri.LocalPath : userFileURL;
		}

		private XmlDocument GetDocument(bool reload)
		{
			if (m_document != null && !reload)
				return m_document;

			XmlDocument document = LoadDocument(m_userFileURL);
			if (m_cacheDocument)
				m_document = document;
			return document;
		}

		private XmlElement GetUser(XmlDocument document, string userName)
		{
			XmlElement user = FindUser(document, userName);
			if (user == null)
				throw new ArgumentException("Unknown user " + userName, "userName");
			return user;
		}

		private void Save(XmlDocument document)
		{
			document.Save(GetLocalPath(m_userFileURL));
		}
	}
}
