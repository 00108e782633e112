using System;
using EVTADOR.VIRTUi.UI;
using EVTADOR.VIRTUi;

namespace EVTADOR.VIRTUi.UI
{
    /// <summary>
    /// Defines the behaviors for an indicator view.
    /// </summary>
    public interface IIndicatorView : EVTADOR.Windows.Forms.MVC.IView
    {
        /// <summary>
        /// Gets the zero button.
        /// </summary>
        /// <value>The zero button.</value>
        FrontPanelButton ZeroButton
        {
            // One button for each FrontPanelKeys flag except None.
            get;
        }

        /// <summary>
        /// Gets the tare button.
        /// </summary>
        /// <value>The tare button.</value>
        FrontPanelButton TareButton
        {
            get;
        }

        /// <summary>
        /// Gets the print button.
        /// </summary>
        /// <value>The print button.</value>
        FrontPanelButton PrintButton
        {
            get;
        }
        
        /// <summary>
        /// Gets the gross net button.
        /// </summary>
        /// <value>The gross net button.</value>
        FrontPanelButton GrossNetButton
        {
            get;
        }

        /// <summary>
        /// Gets the units button.
        /// </summary>
        /// <value>The units button.</value>
        FrontPanelButton UnitsButton
        {
            get;
        }

        /// <summary>
        /// Sets the status message.
        /// </summary>
        /// <param name="message">The message.</param>
        void SetStatusMessage(string message);

        /// <summary>
        /// Gets the status message.
        /// </summary>
        /// <returns></returns>
        string GetStatusMessage();

        /// <summary>
        /// Occurs when the window is closed.
        /// </summary>
        event EventHandler Closed;
    }
}
