/*
 * Base controller that turns clicks on five front-panel buttons of an indicator view into
 * operations on the indicator's current scale: print, units, tare, gross/net and zero. The MVC
 * base class hands over models and view through the SetTyped overrides, which cache an IIndicator,
 * an ISettingsManager and an IIndicatorView. SetViewEventsReference then wires the button events,
 * so the view reference must be set before it runs. Each click acts only when the matching
 * FrontPanelKeys flag is set in the user settings. Subclasses choose the hover cursor, and a
 * resume from system sleep makes the indicator reset its communications.
 */
using System;

using Microsoft.Win32;

using EVTADOR.VIRTUi.Settings;
using EVTADOR.Threading;
using EVTADOR.Windows.Forms.MVC;

namespace EVTADOR.VIRTUi.UI
{
    public abstract class IndicatorControllerBase : Controller
    {
        #region Private Members
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        private IIndicator m_indicator;
        private IIndicatorView m_iView;
        private ISettingsManager m_settingsManager;
        #endregion

        #region Constructors

        protected IndicatorControllerBase()
        {
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Called on MouseLeave of any of the five buttons; the subclass chooses the cursor shown
        /// once the pointer leaves a button.
        /// </summary>
        protected abstract void SetFrontPanelButtonMouseLeaveCursor();

        protected abstract void SetFrontPanelButtonMouseOverCursor();

        /// <summary>
        /// Each Handle method uses the same gate: the enabled-keys value is a flag set, and the
        /// key's bit must be present. For example, with only TareKey and ZeroKey enabled, a
        /// Gross/Net click logs entry and exit and does nothing else. A null indicator also makes
        /// the call a no-op, but the settings manager is read first and must already be set.
        /// </summary>
        protected void HandleGrossNet()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering HandleGrossNet");

            try
            {
                if ((m_settingsManager.UserSettings.FrontPanelKeysEnabled & FrontPanelKeys.GrossNetKey) == FrontPanelKeys.GrossNetKey && m_indicator != null)
                    m_indicator.CurrentScale.ToggleWeighMode();
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting HandleGrossNet");
            }
        }

        protected void HandlePrint()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering HandlePrint");

            try
            {
                if ((m_settingsManager.UserSettings.FrontPanelKeysEnabled & FrontPanelKeys.PrintKey) == FrontPanelKeys.PrintKey && m_indicator != null)
                    m_indicator.CurrentScale.Print();
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting HandlePrint");
            }
        }

        protected void HandleTare()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering HandleTare");

            try
            {
                if ((m_settingsManager.UserSettings.FrontPanelKeysEnabled & FrontPanelKeys.TareKey) == FrontPanelKeys.TareKey && m_indicator != null)
                {
                    // Tare is the one handler that catches failures: the full exception text goes
                    // to Trace and its message is shown in a box owned by the view form. Errors
                    // from the other operations propagate to the button's Click event.
                    try
                    {
                        m_indicator.CurrentScale.TareScale();
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.ToString());
                        System.Windows.Forms.MessageBox.Show(ViewWin.ViewForm, ex.Message);
                    }
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting HandleTare");
            }
        }

        protected void HandleUnits()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering HandleUnits");

            try
            {
                if ((m_settingsManager.UserSettings.FrontPanelKeysEnabled & FrontPanelKeys.UnitsKey) == FrontPanelKeys.UnitsKey && m_indicator != null)
                    m_indicator.CurrentScale.ToggleUnits();
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting HandleUnits");
            }
        }

        protected void HandleZero()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering HandleZero");

            try
            {
                if ((m_settingsManager.UserSettings.FrontPanelKeysEnabled & FrontPanelKeys.ZeroKey) == FrontPanelKeys.ZeroKey && m_indicator != null)
                    m_indicator.CurrentScale.ZeroScale();
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting HandleZero");
            }
        }

        protected override void SetTypedModelReference()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering SetTypedModelReference");

            try
            {
                // Models must be an object array holding the IIndicator at index 0 and the
                // ISettingsManager at index 1, e.g. new object[] { indicator, settings }; any
                // other shape or order fails with a cast exception.
                m_indicator = (IIndicator)((object[])Models)[0];
                m_settingsManager = (ISettingsManager)((object[])Models)[1];
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting SetTypedModelReference");
            }
        }

        protected override void SetTypedViewReference()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering SetTypedViewReference");

            try
            {
                // ViewWin must implement IIndicatorView or the cast throws; all the event wiring
                // below goes through this reference.
                m_iView = (IIndicatorView)ViewWin;
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting SetTypedViewReference");
            }
        }

        /// <summary>
        /// No data bindings are made; the view is driven only through the button events and the
        /// power-mode subscription.
        /// </summary>
        protected override void SetViewDataBindings()
        {			
        }

        protected override void SetViewEventsReference()
        {
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering SetViewEventsReference");

            try
            {
                // Every button gets the same three hooks: Click runs its gated handler, while
                // MouseOver and MouseLeave call the subclass cursor methods.
                m_iView.PrintButton.Click += delegate(object sender, EventArgs e) { HandlePrint (); };
                m_iView.PrintButton.MouseOver += delegate(object sender, EventArgs e) { SetFrontPanelButtonMouseOverCursor(); };
                m_iView.PrintButton.MouseLeave += delegate(object sender, EventArgs e) { SetFrontPanelButtonMouseLeaveCursor(); };

                m_iView.UnitsButton.Click += delegate(object sender, EventArgs e) { HandleUnits (); };
                m_iView.UnitsButton.MouseOver += delegate(object sender, EventArgs e) { SetFrontPanelButtonMouseOverCursor(); };
                m_iView.UnitsButton.MouseLeave += delegate(object sender, EventArgs e) { SetFrontPanelButtonMouseLeaveCursor(); };


                m_iView.TareButton.Click += delegate(object sender, EventArgs e) { HandleTare (); };
                m_iView.TareButton.MouseOver += delegate(object sender, EventArgs e) { SetFrontPanelButtonMouseOverCursor(); };
                m_iView.TareButton.MouseLeave += delegate(object sender, EventArgs e) { SetFrontPanelButtonMouseLeaveCursor(); };

                m_iView.GrossNetButton.Click += delegate(object sender, EventArgs e) { HandleGrossNet (); };
                m_iView.GrossNetButton.MouseOver += delegate(object sender, EventArgs e) { SetFrontPanelButtonMouseOverCursor(); };
                m_iView.GrossNetButton.MouseLeave += delegate(object sender, EventArgs e) { SetFrontPanelButtonMouseLeaveCursor(); };

                m_iView.ZeroButton.Click += delegate(object sender, EventArgs e) { HandleZero (); };
                m_iView.ZeroButton.MouseOver += delegate(object sender, EventArgs e) { SetFrontPanelButtonMouseOverCursor(); };
                m_iView.ZeroButton.MouseLeave += delegate(object sender, EventArgs e) { SetFrontPanelButtonMouseLeaveCursor(); };

				// SystemEvents is static, so this subscription holds a reference to the controller
				// until it is removed, which happens when the view is disposed.
				SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
				ViewWin.Disposed += delegate(object sender, EventArgs e) { SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged; };
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting SetViewEventsReference");
            }
        }

		void SystemEvents_PowerModeChanged (object sender, PowerModeChangedEventArgs e)
		{
			if (m_logger.IsInfoEnabled)
				m_logger.Info ("Entering SystemEvents_PowerModeChanged");

			try
			{
				// Only Resume goes on to the reset. StatusChange, Suspend and any other mode
				// return at once, and the finally block still logs the exit.
				switch (e.Mode)
				{
					case PowerModes.Resume:
						break;
				    case PowerModes.StatusChange:
				        return;
				    case PowerModes.Suspend:
				        return;
				    default:
				        return;
				}

                //Wait 2 seconds for any auto logon or something
				WaitDelay.WaitViaDoEvents (2000);
				// m_indicator is used here without a null check, so the models must be set before
				// a resume event can arrive.
				m_indicator.ResetCommunications ();
			}
			finally
			{
				if (m_logger.IsInfoEnabled)
					m_logger.Info ("Exiting SystemEvents_PowerModeChanged");
			}
		}
		#endregion

		#region Public Properties

        /// <summary>
        /// Exposes the cached indicator to subclasses; it is null until SetTypedModelReference has
        /// run.
        /// </summary>
        protected IIndicator Indicator
        {
            get { return m_indicator; }
        }

        /// <summary>
        /// Read access to the settings manager taken from Models index 1; it is null until the
        /// models are set.
        /// </summary>
        public ISettingsManager SettingsManager
        {
            get { return m_settingsManager; }
        }
        #endregion
    }
}
