using System;
using System.Threading;
using System.Windows.Forms;

namespace EVTADOR.Windows.Forms.CommandManagement
{
	/// <summary>
	/// Holds commands and runs their update handlers while the application is idle.
	/// </summary>
	public class CommandManager
	{
		private readonly Thread m_thread = Thread.CurrentThread;

		public CommandManager()
		{
			Commands = new CommandCollection();
			Application.Idle += OnIdle;
		}

		public CommandCollection Commands { get; private set; }

		private void OnIdle(object sender, EventArgs e)
		{
			// Mono raises Idle for every thread's message loop; update only on the creating one.
			if (Thread.CurrentThread != m_thread)
			{
				return;
			}

			bool bound = false;
			foreach (Command command in Commands)
			{
				bound |= command.CommandInstances.Count > 0;
				command.Update(this);
			}

			// Once every bound item is disposed the manager stops listening.
			if (!bound)
			{
				Application.Idle -= OnIdle;
			}
		}
	}
}
