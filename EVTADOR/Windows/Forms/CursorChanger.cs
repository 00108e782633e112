using System.Windows.Forms;

namespace EVTADOR.Windows.Forms
{
	/// <summary>
	/// Changes the cursor of a form.
	/// </summary>
	public class CursorChanger
	{
		/// <summary>
		/// The form whose cursor is changed.
		/// </summary>
		public Form Form { get; set; }
	}
}
