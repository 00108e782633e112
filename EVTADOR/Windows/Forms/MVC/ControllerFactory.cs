namespace EVTADOR.Windows.Forms.MVC
{
	/// <summary>
	/// Builds the controller of a view together with its models.
	/// </summary>
	public abstract class ControllerFactory
	{
		protected abstract Controller GetController();

		protected abstract object[] GetModels();

		/// <summary>
		/// Gets a controller and binds it to the models and the view.
		/// </summary>
		public Controller CreateController(ViewWin view)
		{
			Controller controller = GetController();
			controller.Bind(GetModels(), view);
			return controller;
		}
	}
}
