using System;
using System.ComponentModel;
using System.Windows.Forms;
using Castle.Core;
using Castle.MicroKernel;
using Castle.Windsor;
using EVTADOR.VIRTUi.Properties;
using EVTADOR.VIRTUi.Scale;
using EVTADOR.VIRTUi.Settings;
using EVTADOR.Windows.Forms;
using EVTADOR.Windows.Forms.MVC;

using log4net;

namespace EVTADOR.VIRTUi.UI
{
	/// <summary>
	/// Base view for an indicator front panel.
	/// </summary>
	public class IndicatorViewBase : ViewWin, IIndicatorView
	{
		private static readonly ILog m_logger =
			LogManager.GetLogger(
				System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private CursorChanger m_cursorChanger = new CursorChanger();
		protected FrontPanelButton m_grossNet;
		private readonly IIndicator m_indicator;
		private readonly IKernel m_kernel;
		protected FrontPanelButton m_print;
		private readonly ISettingsManager m_settings;
		protected FrontPanelButton m_tare;
		protected FrontPanelButton m_units;
		protected FrontPanelButton m_zero;

		/// <summary>
		/// Initializes a new instance of the <see cref="IndicatorViewBase"/>
		/// class.
		/// </summary>
		public IndicatorViewBase()
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering IndicatorViewBase");

			try
			{
				InitializeComponent();
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting IndicatorViewBase");
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IndicatorViewBase"/>
		/// class.
		/// </summary>
		/// <param name="kernel">A reference to the kernel.</param>
		public IndicatorViewBase(IKernel kernel) : this()
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering IndicatorViewBase");

			try
			{
				m_kernel = kernel;

				// Wire up the event handlers
				m_indicator = m_kernel.Resolve<IIndicator>();

				m_settings = m_kernel.Resolve<ISettingsManager>();
				// Subscribed in the constructor rather than in Initialize, so a settings change
				// can redraw the display before Initialize has run; Dispose removes it.
				m_settings.SettingsChanged +=
					m_settings_SettingsChanged;
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting IndicatorViewBase");
			}
		}

		/// <summary>
		/// Occurs when the window is closed.
		/// </summary>
		event EventHandler IIndicatorView.Closed
		{
			add
			{
				// Forwards the interface event to the form's own Closed event, so subscribers
				// through IIndicatorView are told when the window closes.
				this.Closed += value;
			}

			remove
			{
				this.Closed -= value;
			}
		}

		/// <summary>
		/// Provides a shortcut to the CursorChanger class.
		/// </summary>
		protected CursorChanger CursorChanger
		{
			get
			{
				return m_cursorChanger;
			}
		}

		/// <summary>
		/// Gets a reference to the gross net button.
		/// </summary>
		public FrontPanelButton GrossNetButton
		{
			get
			{
				return m_grossNet;
			}
		}

		/// <summary>
		/// Displays a cell error
		/// </summary>
		/// <remarks>
		/// This method does nothing and should be overridden in a derived
		/// class if a cell error needs to be displayed.
		/// </remarks>
		/// <param name="message">The message to display.</param>
		protected virtual void DisplayCellError(string message)
		{
		}

		/// <summary>
		/// Displays an error notification.
		/// </summary>
		/// <remarks>
		/// This method does nothing and should be overridden in a derived
		/// type if an error notification message is required.
		/// </remarks>
		/// <param name="errorMessage">The message to display.</param>
		protected virtual void DisplayErrorNotification(string errorMessage)
		{
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		protected void Initialize()
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering Initialize");

			try
			{
				// CursorChanger needs the form before any derived initializer uses it.
				m_cursorChanger.Form = this;

				// Position and initialize the front panel controls
				InitializeWeightDisplay();
				// Display and buttons are set up before the events are registered, because
				// registration calls UpdateCurrentScale straight away and an event may arrive as
				// soon as a handler is attached.
				InitializeFrontPanelButtons();

				// Wire up the event handlers
				RegisterIndicatorEvents();
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting Initialize");
			}
		}

		/// <summary>
		/// Initializes the front panel buttons.
		/// </summary>
		protected virtual void InitializeFrontPanelButtons()
		{
		}

		/// <summary>
		/// Initializes the weight display.
		/// </summary>
		protected virtual void InitializeWeightDisplay()
		{
		}

		/// <summary>
		/// Updates the current scale.
		/// </summary>
		protected virtual void UpdateCurrentScale()
		{
		}

		/// <summary>
		/// Asks the user for a keyed tare on the keypad, in the units of the scale that asks.
		/// </summary>
		protected void m_currentScale_KeyedTareRequired(object sender, KeyedTareRequiredEventArgs e)
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering m_currentScale_KeyedTareRequired");
			try
			{
				using (var keypad = new Keypad(((IScaleController)sender).Snapshot.PrintableUnitsString))
				{

					// OK copies the keypad result into the event arguments. Any other dialog
					// result sets Cancel, so the caller can drop the tare request.
					if (keypad.ShowDialog(this) == DialogResult.OK)
					{
						e.Cancel = false;
						e.ClearTare = keypad.ClearTare;
						// Convert.ToDecimal throws FormatException on text that is not a number,
						// and that exception reaches the event raiser.
						e.TareValue = Convert.ToDecimal(keypad.TareValue);
					}
					else
						e.Cancel = true;
				}
				return;
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting m_currentScale_KeyedTareRequired");
			}
		}

		/// <summary>
		/// Occurs when a communications error occurs.
		/// </summary>
		/// <param name="sender">
		/// Object that sent the event.
		/// </param>
		/// <param name="e">
		/// Information describing the outcome of the processing.
		/// </param>
		private void m_indicator_CommunicationsError(object sender,
			CommunicationsErrorEventArgs e)
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering Indicator_CommunicationsError");

			try
			{
				// The indicator can raise events on a non-UI thread, so controls are touched only
				// on the thread that owns the form; otherwise the handler re-posts itself through
				// Invoke with the same sender and arguments.
				if (!InvokeRequired)
					SetStatusMessage(
						Resources.UnableToCommunicateWithTheVirtuiService);
				else
				{
					EventHandler<CommunicationsErrorEventArgs> d =
						new
							EventHandler<CommunicationsErrorEventArgs>(
							m_indicator_CommunicationsError);

					base.Invoke(d, new object[]{sender, e});
				}
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting Indicator_CommunicationsError");
			}
		}

		/// <summary>
		/// Indicator communications error recovered.
		/// </summary>
		/// <param name="sender">Object that sent the event.</param>
		/// <param name="e">Information describing the outcome of the
		/// processing.</param>
		private void m_indicator_CommunicationsErrorRecovered(object sender,
			EventArgs e)
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering m_indicator_CommunicationsErrorRecovered");

			try
			{
				// Recovery puts the status line back to the Ready text in place of the
				// communications error message.
				if (!InvokeRequired)
					SetStatusMessage(Resources.Ready);
				else
					Invoke(
						new EventHandler(
						m_indicator_CommunicationsErrorRecovered),
						new object[]{sender, e});
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting m_indicator_CommunicationsErrorRecovered");
			}
		}

		/// <summary>
		/// Occurs when the current scale has changed.
		/// </summary>
		/// <param name="sender">
		/// Object that sent the event.
		/// </param>
		/// <param name="e">
		/// Information describing the outcome of the processing.
		/// </param>
		private void m_indicator_CurrentScaleChanged(object sender, EventArgs e)
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering m_indicator_CurrentScaleChanged");

			try
			{
				// Unlike the other handlers this one does not marshal to the UI thread, so
				// UpdateCurrentScale runs on whatever thread raised the event and an override must
				// handle that itself.
				UpdateCurrentScale();
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting m_indicator_CurrentScaleChanged");
			}
		}

		/// <summary>
		/// Handles the SettingsChanged event of the m_settings control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the
		/// event data.</param>
		private void m_settings_SettingsChanged(object sender,
		                                        EventArgs e)
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering m_settings_SettingsChanged");

			try
			{
				// A settings change redraws only the weight display; the front-panel buttons are
				// rebuilt only when the enabled scales arrive.
				if (!InvokeRequired)
					InitializeWeightDisplay();
				else
				{
					EventHandler d =
						new
							EventHandler(
							m_settings_SettingsChanged);

					base.Invoke(d, new object[] { sender, e });
				}
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting m_settings_SettingsChanged");
			}
		}

		/// <summary>
		/// Wires up the event handlers for the indicator object.
		/// </summary>
		private void RegisterIndicatorEvents()
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering RegisterIndicatorEvents");

			try
			{
				// The indicator is null when the form was built with the parameterless
				// constructor, so no handlers are attached and the current scale is never pushed.
				if (m_indicator != null)
				{
					m_indicator.CommunicationsError +=
						m_indicator_CommunicationsError;
					m_indicator.CurrentScaleChanged +=
						m_indicator_CurrentScaleChanged;
					m_indicator.CommunicationsErrorRecovered +=
						m_indicator_CommunicationsErrorRecovered;
					m_indicator.EnabledScalesReceived +=
						m_indicator_EnabledScalesReceived;
					m_indicator.DiagnosticStateChanged +=
						m_indicator_DiagnosticStateChanged;

					// The current scale is pulled once here, right after subscribing, so the view
					// does not wait for the first CurrentScaleChanged event to show it.
					UpdateCurrentScale();
				}
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting RegisterIndicatorEvents");
			}
		}

		/// <summary>
		/// Occurs when the diagnostic state of the indicator has changed.
		/// </summary>
		/// <param name="sender">Object that sent the event.</param>
		/// <param name="e">Information describing the outcome of the
		/// processing.</param>
		private void m_indicator_DiagnosticStateChanged(object sender,
			DiagnosticStateChangedEventArgs e)
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering m_indicator_DiagnosticStateChanged");

			try
			{
				if (!InvokeRequired)
				{
					// Any state other than a single space counts as an active diagnostic; the
					// comparison ignores case. A single space means the previous state has
					// cleared, so the status line reports PreviousDiagnosticState instead.
					if (String.Compare(e.NewDiagnosticState, " ", true) != 0)
					{
						DisplayErrorNotification(
							e.NewDiagnosticStateReadable);
						SetStatusMessage(string.Format("A diagnostic event ({0}) has occured.", e.NewDiagnosticState));
					}
					else
						SetStatusMessage(string.Format("A diagnostic event ({0}) has cleared.", e.PreviousDiagnosticState));
				}
				else
				{
					EventHandler<DiagnosticStateChangedEventArgs> d =
						m_indicator_DiagnosticStateChanged;

					// BeginInvoke queues the call and returns at once, unlike the other handlers,
					// which block the raising thread in Invoke until the UI thread has run them.
					BeginInvoke(d,
					            new object[] {sender, e});
				}
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting m_indicator_DiagnosticStateChanged");
			}
		}

		/// <summary>
		/// Occurs when the enabled scales have been resolved from the
		/// IScaleService.
		/// </summary>
		/// <param name="sender">
		/// Object that sent the event.
		/// </param>
		/// <param name="e">
		/// Information describing the outcome of the processing.
		/// </param>
		private void m_indicator_EnabledScalesReceived(object sender,
			EnabledScalesReceivedEventArgs e)
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering m_indicator_EnabledScalesReceived");

			try
			{
				if (!InvokeRequired)
				{
					// Layout is suspended while the display and buttons are rebuilt so the form is
					// laid out once, not per control. ResumeLayout and Refresh sit in finally so
					// layout is restored even if a derived initializer throws.
					SuspendLayout();

					try
					{
						InitializeWeightDisplay();
						InitializeFrontPanelButtons();
					}
					finally
					{
						ResumeLayout();

						Refresh();
					}

				}
				else
				{
					EventHandler<EnabledScalesReceivedEventArgs> d =
						new EventHandler<EnabledScalesReceivedEventArgs>(
						m_indicator_EnabledScalesReceived);

					base.Invoke(d, new object[] { sender, e });
				}
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting m_indicator_EnabledScalesReceived");
			}

		}

		/// <summary>
		/// Removes the event handlers to the indicator object.
		/// </summary>
		private void UnregisterIndicatorEvents()
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering UnregisterIndicatorEvents");

			try
			{
				// Must remove exactly the handlers added in RegisterIndicatorEvents; a handler
				// left attached keeps this form reachable from the indicator and can fire on a
				// disposed form.
				if (m_indicator != null)
				{
					m_indicator.CommunicationsError -=
						m_indicator_CommunicationsError;
					m_indicator.CurrentScaleChanged -=
						m_indicator_CurrentScaleChanged;
					m_indicator.CommunicationsErrorRecovered -=
						m_indicator_CommunicationsErrorRecovered;
					m_indicator.EnabledScalesReceived -=
						m_indicator_EnabledScalesReceived;
					m_indicator.DiagnosticStateChanged -=
						m_indicator_DiagnosticStateChanged;
				}
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting UnregisterIndicatorEvents");
			}
		}

		/// <summary>
		/// Gets the status message.
		/// </summary>
		public virtual string GetStatusMessage()
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info("Entering GetStatusMessage");

			try
			{
				// The base view has no status line, so it always reports an empty message; derived
				// views override this together with SetStatusMessage.
				return "";
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info("Exiting GetStatusMessage");
			}
		}

		/// <summary>
		/// Sets the status message.
		/// </summary>
		/// <param name="message">The message.</param>
		public virtual void SetStatusMessage(string message)
		{
		}

		/// <summary>
		/// Gets a reference to the indicator proxy
		/// </summary>
		protected IIndicator Indicator
		{
			get
			{
				return m_indicator;
			}
		}

		/// <summary>
		/// Gets a reference to the print button.
		/// </summary>
		public FrontPanelButton PrintButton
		{
			get
			{
				return m_print;
			}
		}

		/// <summary>
		/// Gets a reference to the settings
		/// </summary>
		protected ISettingsManager Settings
		{
			get
			{
				return m_settings;
			}
		}

		/// <summary>
		/// Gets a reference to the tare button.
		/// </summary>
		public FrontPanelButton TareButton
		{
			get
			{
				return m_tare;
			}
		}

		/// <summary>
		/// Gets a reference to the units button.
		/// </summary>
		public FrontPanelButton UnitsButton
		{
			get
			{
				return m_units;
			}
		}

		/// <summary>
		/// Gets a reference to the zero button.
		/// </summary>
		public FrontPanelButton ZeroButton
		{
			get
			{
				return m_zero;
			}
		}

		/// <summary>
		/// Sets the base size and font that derived views inherit; the components container is
		/// never assigned here, so it stays null unless a derived designer fills it.
		/// </summary>
		private void InitializeComponent()
		{
			#region InitializeComponent

			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(216, 134);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F,
			                                    System.Drawing.FontStyle.Regular,
			                                    System.Drawing.GraphicsUnit.Point,
			                                    ((System.Byte) (0)));
			this.Name = "IndicatorViewBase";

			#endregion
		}

		#region Dispose

		/// <summary>
		/// Releases the unmanaged resources used by the <see
		/// cref="T:System.Windows.Forms.ScrollableControl"></see> and
		/// optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">
		/// true to release both managed and unmanaged resources; false to
		/// release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			// Indicator and settings handlers are detached before the buttons are disposed, so an
			// event arriving during teardown does not rebuild controls that are being released.
			if (disposing)
			{
				// Remove the event handlers that are wired up to the indicator
				UnregisterIndicatorEvents();

				// Remove the event handler from the settings
				if (m_settings != null)
				{
					m_settings.SettingsChanged -=
						m_settings_SettingsChanged;
				}

				// Release any remaining resources
				if (m_zero != null)
				{
					m_zero.Dispose();
				}

				if (m_units != null)
				{
					m_units.Dispose();
				}

				if (m_tare != null)
				{
					m_tare.Dispose();
				}

				if (m_grossNet != null)
				{
					m_grossNet.Dispose();
				}

				if (m_print != null)
				{
					m_print.Dispose();
				}

				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
		#endregion

		private System.ComponentModel.IContainer components;
	}
}
