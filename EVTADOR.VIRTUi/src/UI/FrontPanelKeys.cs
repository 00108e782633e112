using System;

namespace EVTADOR.VIRTUi.UI
{
    /// <summary>
    /// Enum for the Front Panel Buttons.
    /// </summary>
    [Flags]
    public enum FrontPanelKeys
    {
        /// <summary>
        /// No button.
        /// </summary>
        None = 0,
        /// <summary>
        /// Zero button.
        /// </summary>
        ZeroKey = 1,
        /// <summary>
        /// GrossNet button.
        /// </summary>
        GrossNetKey = 2,
        /// <summary>
        /// Tare button
        /// </summary>
        TareKey = 4,
        /// <summary>
        /// Units button.
        /// </summary>
        UnitsKey = 8,
        /// <summary>
        /// Print button.
        /// </summary>
        PrintKey = 16
    }
}
