using System.Windows.Forms;

namespace EVTADOR.Windows.Forms.MVC
{
	/// <summary>
	/// A form that is a view: InitializeView binds it to a controller from its controller factory.
	/// </summary>
	public class ViewWin : Form, IView
	{
		private Controller m_controller;

		/// <summary>
		/// Gives the factory that builds this view's controller; derived views override it.
		/// </summary>
		protected virtual ControllerFactory GetControllerFactory()
		{
			return null;
		}

		/// <summary>
		/// Creates the controller, bound to this view and the factory's models.
		/// </summary>
		public void InitializeView()
		{
			m_controller = GetControllerFactory().CreateController(this);
		}

		/// <summary>
		/// The view as a form, e.g. as the owner of message boxes.
		/// </summary>
		public Form ViewForm
		{
			get { return this; }
		}
	}
}
