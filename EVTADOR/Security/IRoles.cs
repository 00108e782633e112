namespace EVTADOR.Security
{
	/// <summary>
	/// The set of role names an application knows, offered when users are given roles.
	/// </summary>
	public interface IRoles
	{
		/// <summary>
		/// The role names.
		/// </summary>
		string[] GetRoles();
	}
}
