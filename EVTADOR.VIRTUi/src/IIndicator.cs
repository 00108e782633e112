using System;
using System.Linq;
using EVTADOR.VIRTUi.Scale;

namespace EVTADOR.VIRTUi
{
    /// <summary>
    /// Defines the behavior for a VIRTUi Indicator object
    /// </summary>
    public interface IIndicator
    {

        /// <summary>
        /// Event raised when the diagnostic state has changed.
        /// </summary>
        event EventHandler<DiagnosticStateChangedEventArgs> DiagnosticStateChanged;

        /// <summary>
        /// Called to reset the communications object.
        /// </summary>
        void ResetCommunications();

        /// <summary>
        /// Event raised when the enabled scale message is received from iQube.
        /// </summary>
        event EventHandler<EnabledScalesReceivedEventArgs> EnabledScalesReceived;

        /// <summary>
        /// The communications object used by the indicator.
        /// </summary>
        EVTADOR.VIRTUi.Net.IVirtuiServiceCommunications Communications
        {
            // ResetCommunications may replace this object, so a caller holding a reference to the
            // old one would keep that stale instance.
            get;
        }

        /// <summary>
        /// Event raised when the communications object has recovered from a communication error.
        /// </summary>
        event EventHandler CommunicationsErrorRecovered;

        /// <summary>
        /// The serial number of the iQube device.
        /// </summary>
        string IqubeSerialNumber
        {
            get;
        }

        /// <summary>
        /// The version of the iQube firmware.
        /// </summary>
        string IqubeVersion
        {
            get;
        }

        /// <summary>
        /// Starts the indicator.
        /// </summary>
        /// <returns></returns>
        bool Start();

        /// <summary>
        /// Stops the indicator.
        /// </summary>
        void Stop();

        /// <summary>
        /// Collection of scales in the indicator.
        /// </summary>
        IScaleController[] Scales
        {
            // Indexed by the zero based scale number used by CurrentScaleIndex and ScaleNumber.
            get;
        }

        /// <summary>
        /// Event raised upon any communications error.
        /// </summary>
        event EventHandler<CommunicationsErrorEventArgs> CommunicationsError;

        /// <summary>
        /// The scale number zero based index of the current scale.
        /// </summary>
        int CurrentScaleIndex
        {
            // Zero based; changing it is expected to raise CurrentScaleChanged and change what
            // CurrentScale returns.
            get;
            set;
        }

        /// <summary>
        /// The current scale.
        /// </summary>
        IScaleController CurrentScale
        {
            get;
        }

        /// <summary>
        /// Event raised when the current scale has changed.
        /// </summary>
        event EventHandler CurrentScaleChanged;
    }
}
