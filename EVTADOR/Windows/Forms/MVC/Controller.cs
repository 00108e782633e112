namespace EVTADOR.Windows.Forms.MVC
{
	/// <summary>
	/// Connects models and a view. Once both are set the four Set... steps run in their order:
	/// typed model reference, typed view reference, data bindings, view events.
	/// </summary>
	public abstract class Controller
	{
		/// <summary>
		/// The models given by the controller factory.
		/// </summary>
		public object Models { get; private set; }

		/// <summary>
		/// The view this controller drives.
		/// </summary>
		public ViewWin ViewWin { get; private set; }

		internal void Bind(object models, ViewWin view)
		{
			Models = models;
			ViewWin = view;
			SetTypedModelReference();
			SetTypedViewReference();
			SetViewDataBindings();
			SetViewEventsReference();
		}

		protected virtual void SetTypedModelReference()
		{
		}

		protected virtual void SetTypedViewReference()
		{
		}

		protected virtual void SetViewDataBindings()
		{
		}

		protected virtual void SetViewEventsReference()
		{
		}
	}
}
