namespace EVTADOR.Settings
{
	/// <summary>
	/// Turns a setting value into the text that is stored.
	/// </summary>
	public delegate string SettingsEncryptFunctor(string value);

	/// <summary>
	/// Turns stored text back into the setting value.
	/// </summary>
	public delegate string SettingsDecryptFunctor(string value);
}
