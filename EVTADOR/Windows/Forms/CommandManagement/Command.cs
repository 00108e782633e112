using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace EVTADOR.Windows.Forms.CommandManagement
{
	/// <summary>
	/// A named action with an execute handler and an optional update handler, bound to any number
	/// of menu items and toolbar buttons.
	/// </summary>
	public class Command
	{
		private readonly EventHandler<CommandExecuteEventArgs> m_execute;
		private readonly EventHandler<CommandUpdateEventArgs> m_update;
		private bool m_enabled = true;

		public Command(string name, EventHandler<CommandExecuteEventArgs> execute, EventHandler<CommandUpdateEventArgs> update)
		{
			Name = name;
			m_execute = execute;
			m_update = update;
			CommandInstances = new CommandInstanceCollection(this);
		}

		public string Name { get; private set; }

		/// <summary>
		/// The items bound to this command.
		/// </summary>
		public CommandInstanceCollection CommandInstances { get; private set; }

		/// <summary>
		/// Enables or disables every bound item.
		/// </summary>
		public bool Enabled
		{
			get { return m_enabled; }
			set
			{
				m_enabled = value;
				foreach (object instance in CommandInstances)
				{
					SetEnabled(instance, value);
				}
			}
		}

		/// <summary>
		/// Runs the update handler, if any, for a command that still has items.
		/// </summary>
		internal void Update(object sender)
		{
			if (m_update != null && CommandInstances.Count > 0)
			{
				m_update(sender, new CommandUpdateEventArgs(this));
			}
		}

		/// <summary>
		/// Hooks the click of an item and gives it the current Enabled state. The item leaves the
		/// list when it or its form is disposed (Mono does not dispose menu items with their form).
		/// </summary>
		internal void Attach(object instance)
		{
			Form form;
			if (instance is ToolStripItem toolStripItem)
			{
				toolStripItem.Click += (sender, e) => Execute(sender);
				while (toolStripItem.OwnerItem != null)
				{
					toolStripItem = toolStripItem.OwnerItem;
				}
				form = toolStripItem.Owner?.FindForm();
			}
			else if (instance is MenuItem menuItem)
			{
				menuItem.Click += (sender, e) => Execute(sender);
				form = menuItem.GetMainMenu()?.GetForm();
			}
			else if (instance is ToolBarButton button)
			{
				// A toolbar reports clicks for all its buttons; the button must already be on it.
				button.Parent.ButtonClick += (sender, e) =>
				{
					if (e.Button == button)
					{
						Execute(button);
					}
				};
				form = button.Parent.FindForm();
			}
			else
			{
				throw new ArgumentException("Unsupported command instance: " + instance, nameof(instance));
			}

			EventHandler remove = (sender, e) => CommandInstances.Remove(instance);
			((Component)instance).Disposed += remove;
			if (form != null)
			{
				form.Disposed += remove;
			}
			SetEnabled(instance, m_enabled);
		}

		private void Execute(object sender)
		{
			m_execute(sender, new CommandExecuteEventArgs());
		}

		private static void SetEnabled(object instance, bool enabled)
		{
			// Set only on change: a change can repaint, and repaints must not keep the idle loop busy.
			if (instance is ToolStripItem toolStripItem)
			{
				if (toolStripItem.Enabled != enabled) toolStripItem.Enabled = enabled;
			}
			else if (instance is MenuItem menuItem)
			{
				if (menuItem.Enabled != enabled) menuItem.Enabled = enabled;
			}
			else if (instance is ToolBarButton button)
			{
				if (button.Enabled != enabled) button.Enabled = enabled;
			}
		}
	}
}
