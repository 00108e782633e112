using System.Windows.Forms;

namespace EVTADOR.Windows.Forms.MVC
{
	/// <summary>
	/// A view of the model-view-controller pattern.
	/// </summary>
	public interface IView
	{
		/// <summary>
		/// Binds the view to its controller.
		/// </summary>
		void InitializeView();

		FormWindowState WindowState { get; set; }

		void Show();

		void Close();
	}
}
