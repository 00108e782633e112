/*
 * Keeps one IIndicatorView on screen as the application context and decides whether its closing
 * ends the application. Swapping views through CurrentView closes the old view with exit
 * suppressed, while closing the current view any other way calls Application.Exit.
 */
#region Using

using System;
using System.Reflection;
using log4net;
using EVTADOR.VIRTUi.UI;
using System.Windows.Forms;

#endregion

namespace EVTADOR.VIRTUi
{
    public class MainViewManager : ApplicationContext
    {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IIndicatorView m_currentView;
        /// <summary>
        /// True except while the setter closes the outgoing view; checked by the Closed handler.
        /// </summary>
        private bool m_exitAppOnClose;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewManager"/> class.
        /// </summary>
        /// <param name="initialView">The initial view.</param>
        public MainViewManager(IIndicatorView initialView)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering MainViewManager");
            }

            try
            {
                // Set before the first view is assigned, so that closing the initial view exits
                // the application.
                m_exitAppOnClose = true;
                CurrentView = initialView;
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting MainViewManager");
                }
            }
        }

        #region Event Handlers

        /// <summary>
        /// Exits only when the close did not come from a view swap.
        /// </summary>
        private void m_currentView_Closed(object sender, EventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering m_currentView_Closed");
            }

            try
            {
                if (m_exitAppOnClose)
                {
                    Application.Exit();
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting m_currentView_Closed");
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the current view.
        /// </summary>
        /// <value>The current view.</value>
        public IIndicatorView CurrentView
        {
            get { return m_currentView; }
            // The flag is cleared around Close so that, if Close raises Closed, the handler does
            // not exit; the handler is then detached from the old view. The new value must not be
            // null, since its Closed event is subscribed and Show is called on it.
            set
            {
                if (m_currentView != null)
                {
                    m_exitAppOnClose = false;

                    m_currentView.Close();
                    m_currentView.Closed -= m_currentView_Closed;

                    m_exitAppOnClose = true;
                }

                m_currentView = value;

                m_currentView.Closed += m_currentView_Closed;

                m_currentView.Show();
            }
        }
    }
}
