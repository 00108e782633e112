using System;
using System.IO;
using System.Xml;

namespace EVTADOR.Settings
{
	/// <summary>
	/// Keeps settings in an application configuration file. Section "appSettings" is the file's
	/// &lt;appSettings&gt; element (read by System.Configuration); every other section is a
	/// &lt;section name=""&gt; under one &lt;settings&gt; element declared with IgnoreSectionHandler.
	/// A saved value is written to the file at once.
	/// </summary>
	public class XmlPersistSettings : IPersistSettings
	{
		private const string APP_SETTINGS = "appSettings";
		private const string SETTINGS_ELEMENT = "settings";
		private const string SECTION_HANDLER = "System.Configuration.IgnoreSectionHandler, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";

		private readonly string m_fileName;
		private readonly object m_lock = new object();
		private XmlDocument m_document;

		/// <summary>
		/// Uses the program's own configuration file.
		/// </summary>
		public XmlPersistSettings()
			: this(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)
		{
		}

		/// <summary>
		/// Uses the given configuration file; it is created by the first save if it does not exist.
		/// </summary>
		public XmlPersistSettings(string fileName)
		{
			m_fileName = fileName;
			Refresh();
		}

		public void Refresh()
		{
			XmlDocument document = new XmlDocument();
			if (File.Exists(m_fileName))
				document.Load(m_fileName);
			else
				document.AppendChild(document.CreateElement("configuration"));

			lock (m_lock)
			{
				m_document = document;
			}
		}

		public string GetSetting(string section, string key, string defaultValue)
		{
			return GetSetting(section, key, defaultValue, null);
		}

		public string GetSetting(string section, string key, string defaultValue, SettingsDecryptFunctor decrypt)
		{
			lock (m_lock)
			{
				XmlElement item = FindItem(section, key, false);
				if (item == null)
					return defaultValue;

				string value = item.GetAttribute("value");
				return decrypt == null ? value : decrypt(value);
			}
		}

		public void SaveSetting(string section, string key, string value)
		{
			SaveSetting(section, key, value, null);
		}

		public void SaveSetting(string section, string key, string value, SettingsEncryptFunctor encrypt)
		{
			lock (m_lock)
			{
				FindItem(section, key, true).SetAttribute("value", encrypt == null ? value : encrypt(value));
				m_document.Save(m_fileName);
			}
		}

		/// <summary>
		/// The &lt;add key=""&gt; element of a setting; with <paramref name="create"/> it is made
		/// (with its section) when missing, otherwise null is returned.
		/// </summary>
		private XmlElement FindItem(string section, string key, bool create)
		{
			XmlElement root = m_document.DocumentElement;
			XmlElement parent;
			if (section == APP_SETTINGS)
			{
				parent = GetChild(root, APP_SETTINGS, null, null, create);
			}
			else
			{
				XmlElement settings = GetChild(root, SETTINGS_ELEMENT, null, null, false);
				if (settings == null && create)
				{
					settings = GetChild(root, SETTINGS_ELEMENT, null, null, true);

					// System.Configuration rejects an undeclared element, so the new one is declared.
					XmlElement sections = GetChild(root, "configSections", null, null, false);
					if (sections == null)
						sections = (XmlElement)root.PrependChild(m_document.CreateElement("configSections"));
					GetChild(sections, "section", "name", SETTINGS_ELEMENT, true).SetAttribute("type", SECTION_HANDLER);
				}
				parent = GetChild(settings, "section", "name", section, create);
			}
			return GetChild(parent, "add", "key", key, create);
		}

		private XmlElement GetChild(XmlElement parent, string name, string attribute, string value, bool create)
		{
			if (parent == null)
				return null;

			foreach (XmlNode node in parent.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if (element != null && element.Name == name && (attribute == null || element.GetAttribute(attribute) == value))
					return element;
			}

			if (!create)
				return null;

			XmlElement child = m_document.CreateElement(name);
			if (attribute != null)
				child.SetAttribute(attribute, value);
			return (XmlElement)parent.AppendChild(child);
		}
	}
}
