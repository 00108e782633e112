namespace EVTADOR.Settings
{
	/// <summary>
	/// Base of a settings group kept in an <see cref="IPersistSettings"/> store. The constructor does
	/// not load; subclasses call Load themselves.
	/// </summary>
	public abstract class SettingsBase : ISettings
	{
		private readonly IPersistSettings m_persistSettings;

		protected SettingsBase(IPersistSettings persistSettings)
		{
			m_persistSettings = persistSettings;
		}

		public bool Load()
		{
			return LoadSettings(m_persistSettings);
		}

		public bool Save()
		{
			return SaveSettings(m_persistSettings);
		}

		public abstract void LoadDefaults();

		protected abstract bool LoadSettings(IPersistSettings persistSettings);

		protected abstract bool SaveSettings(IPersistSettings persistSettings);

		/// <summary>
		/// Returns the value as it is; override to store it encrypted.
		/// </summary>
		protected virtual string Encrypt(string value)
		{
			return value;
		}

		/// <summary>
		/// Returns the value as it is; override to read encrypted values.
		/// </summary>
		protected virtual string Decrypt(string value)
		{
			return value;
		}
	}
}
