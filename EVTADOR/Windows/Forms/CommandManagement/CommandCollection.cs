using System.Collections.ObjectModel;

namespace EVTADOR.Windows.Forms.CommandManagement
{
	/// <summary>
	/// The commands of a command manager, indexed by name.
	/// </summary>
	public class CommandCollection : KeyedCollection<string, Command>
	{
		protected override string GetKeyForItem(Command item)
		{
			return item.Name;
		}
	}
}
