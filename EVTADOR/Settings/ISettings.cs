namespace EVTADOR.Settings
{
	/// <summary>
	/// A group of settings that can be loaded, saved and reset to defaults.
	/// </summary>
	public interface ISettings
	{
		/// <summary>
		/// Reads the settings from storage; false when a stored value could not be read.
		/// </summary>
		bool Load();

		/// <summary>
		/// Writes the settings to storage; false when a value could not be written.
		/// </summary>
		bool Save();

		/// <summary>
		/// Sets every setting to its default value (in memory only).
		/// </summary>
		void LoadDefaults();
	}
}
