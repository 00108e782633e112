
namespace EVTADOR.VIRTUi.Settings
{
    /// <summary>
    /// Defines the behaviors of the VIRTUi application settings.
    /// </summary>
    public interface IApplicationSettings : EVTADOR.Settings.ISettings
    {
        /// <summary>
        /// The 'Allow Minimize' setting.
        /// </summary>
        bool AllowMinimize
        {
            get;
            set;
        }

        /// <summary>
        /// The 'Minimize To Tray' setting.
        /// </summary>
        bool MinimizeToTray
        {
            get;
            set;
        }

        /// <summary>
        /// The startup view setting.
        /// </summary>
        int StartupView
        {
            // Stored as an integer view index, not an enum, so its valid range is not checked
            // here.
            get;
            set;
        }

        /// <summary>
        /// The title weight setting.
        /// </summary>
        bool TitleWeight
        {
            // Whether the current weight is shown in the window title.
            get;
            set;
        }

        /// <summary>
        /// The top-most setting.
        /// </summary>
        bool TopMost
        {
            get;
            set;
        }
    }
}
