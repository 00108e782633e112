using System.Collections.ObjectModel;

namespace EVTADOR.Windows.Forms.CommandManagement
{
	/// <summary>
	/// The user interface items (ToolStripItem, MenuItem, ToolBarButton) bound to one command.
	/// An added item runs the command when clicked and follows its Enabled state; a disposed item
	/// leaves the list.
	/// </summary>
	public class CommandInstanceCollection : Collection<object>
	{
		private readonly Command m_command;

		internal CommandInstanceCollection(Command command)
		{
			m_command = command;
		}

		/// <summary>
		/// Adds several items.
		/// </summary>
		public void Add(object[] instances)
		{
			foreach (object instance in instances)
			{
				Add(instance);
			}
		}

		protected override void InsertItem(int index, object item)
		{
			m_command.Attach(item);
			base.InsertItem(index, item);
		}
	}
}
