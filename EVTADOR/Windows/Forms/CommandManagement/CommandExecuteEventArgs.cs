using System;

namespace EVTADOR.Windows.Forms.CommandManagement
{
	/// <summary>
	/// Passed to a command's execute handler when one of its instances is clicked.
	/// </summary>
	public class CommandExecuteEventArgs : EventArgs
	{
	}
}
