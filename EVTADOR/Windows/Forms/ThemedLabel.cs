using System.Windows.Forms;

namespace EVTADOR.Windows.Forms
{
	/// <summary>
	/// A label for themed panels; it draws like a plain label.
	/// </summary>
	public class ThemedLabel : Label
	{
	}
}
