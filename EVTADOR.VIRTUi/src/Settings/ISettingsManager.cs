using System;
using EVTADOR.Settings;
using EVTADOR.VIRTUi;
using EVTADOR.VIRTUi.Net;
using EVTADOR.VIRTUi.Scale;

namespace EVTADOR.VIRTUi.Settings
{

    /// <summary>
    /// Has the same shape as EventHandler; SettingsChanged below is declared with EventHandler, not
    /// with this delegate.
    /// </summary>
    public delegate void SettingsChangedEventHandler(object sender, System.EventArgs e);

    /// <summary>
    /// Defines a setting manager for VIRTUi settings.
    /// </summary>
    public interface ISettingsManager : EVTADOR.Settings.ISettings
    {
        /// <summary>
        /// Occurs when settings change.
        /// </summary>
        event EventHandler SettingsChanged;

        /// <summary>
        /// Gets the communications settings.
        /// </summary>
        /// <value>The communications settings.</value>
        CommunicationsSettings CommunicationsSettings
        {
            // Read-only properties: callers change fields on these returned objects instead of
            // replacing them.
            get;
        }

        /// <summary>
        /// Gets the format settings.
        /// </summary>
        /// <value>The format settings.</value>
        FormatSettings FormatSettings
        {
            get;
        }

        /// <summary>
        /// Gets the user settings.
        /// </summary>
        /// <value>The user settings.</value>
        UserSettings UserSettings
        {
            get;
        }
    }
}
