namespace EVTADOR.Settings
{
	/// <summary>
	/// A store of text settings, each named by a section and a key.
	/// </summary>
	public interface IPersistSettings
	{
		/// <summary>
		/// The stored value, or <paramref name="defaultValue"/> when there is none.
		/// </summary>
		string GetSetting(string section, string key, string defaultValue);

		/// <summary>
		/// The stored value passed through <paramref name="decrypt"/>, or <paramref name="defaultValue"/>
		/// (as it is) when there is none.
		/// </summary>
		string GetSetting(string section, string key, string defaultValue, SettingsDecryptFunctor decrypt);

		/// <summary>
		/// Stores the value at once.
		/// </summary>
		void SaveSetting(string section, string key, string value);

		/// <summary>
		/// Stores the value passed through <paramref name="encrypt"/> at once.
		/// </summary>
		void SaveSetting(string section, string key, string value, SettingsEncryptFunctor encrypt);

		/// <summary>
		/// Rereads the store.
		/// </summary>
		void Refresh();
	}
}
