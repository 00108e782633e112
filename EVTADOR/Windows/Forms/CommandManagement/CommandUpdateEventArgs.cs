using System;

namespace EVTADOR.Windows.Forms.CommandManagement
{
	/// <summary>
	/// Passed to a command's update handler while the application is idle.
	/// </summary>
	public class CommandUpdateEventArgs : EventArgs
	{
		public CommandUpdateEventArgs(Command command)
		{
			Command = command;
		}

		/// <summary>
		/// The command to update, e.g. its Enabled state.
		/// </summary>
		public Command Command { get; private set; }
	}
}
