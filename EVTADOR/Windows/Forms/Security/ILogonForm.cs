using System.Windows.Forms;

namespace EVTADOR.Windows.Forms.Security
{
	/// <summary>
	/// A modal form that asks for a user name and a password.
	/// </summary>
	public interface ILogonForm
	{
		/// <summary>
		/// Shows the form; OK means the user entered credentials to check.
		/// </summary>
		DialogResult ShowDialog(IWin32Window owner);

		/// <summary>
		/// The user name entered.
		/// </summary>
		string UserName { get; }

		/// <summary>
		/// The password entered.
		/// </summary>
		string Password { get; }
	}
}
