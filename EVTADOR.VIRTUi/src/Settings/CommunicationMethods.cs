using System;

namespace EVTADOR.VIRTUi.Settings
{
    /// <summary>
    /// Enum for the type of communications connection.
    /// </summary>
    public enum CommunicationMethods
    {
        /// <summary>
        /// Direct serial connection.
        /// </summary>
        RS232,
        /// <summary>
        /// TCP/IP socket connection.
        /// </summary>
        TCPIP
    }
}
