using System;
using System.Linq;
using System.Text;
using EVTADOR.VIRTUi.Scale;

namespace EVTADOR.VIRTUi.Net
{
    /// <summary>
    /// Defines the behaviors of the VirtuiService communications section.
    /// </summary>
    public interface IVirtuiServiceCommunications
    {
        /// <summary>
        /// Event raised when the diagnostic state of the device has changed.
        /// </summary>
        event EventHandler<DiagnosticStateChangedEventArgs> DiagnosticStateChanged;

        /// <summary>
        /// Event raised when the enabled scales message has been received.
        /// </summary>
        event EventHandler<EnabledScalesReceivedEventArgs> EnabledScalesReceived;

        /// <summary>
        /// Event raised when the communications has been requested started.
        /// </summary>
        event EventHandler CommunicationsStartedViaRequest;

        /// <summary>
        /// The event raised when the communications has been requested stopped.
        /// </summary>
        event EventHandler CommunicationsStoppedViaRequest;

        /// <summary>
        /// Event raised when the communications system has recovered from an error.
        /// </summary>
        event EventHandler CommunicationsErrorRecovered;

        /// <summary>
        /// Closes the communications object and associated files and streams.
        /// </summary>
        void Close();

        /// <summary>
        /// Event raised when an error occurs in communication.
        /// </summary>
        event EventHandler<CommunicationsErrorEventArgs> CommunicationsError;

        /// <summary>
        /// Connects this instance.
        /// </summary>
        /// <returns><c>true</c> if the communications has started successfully.</returns>
        bool Connect();

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Event raised when the version number message has been received
        /// </summary>
        event EventHandler<MessageReceivedEventArgs> VersionNumberMessageReceived;

        /// <summary>
        /// Event raised when the serial number message has been received.
        /// </summary>
        event EventHandler<MessageReceivedEventArgs> SerialNumberMessageReceived;

        /// <summary>
        /// Sends the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        void Send(byte[] message);

        /// <summary>
        /// Sends the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="encoding">The encoding.</param>
        void Send(string message, Encoding encoding);

        /// <summary>
        /// Sends the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        void Send(string message);

        /// <summary>
        /// Event raised when an update packet has been received from iQube.
        /// </summary>
        event EventHandler<UpdatePacketReceivedEventArgs> UpdatePacketReceived;

        /// <summary>
        /// Event raised when a weight packet has been received from iQube.
        /// </summary>
        event EventHandler<WeightPacketReceivedEventArgs> WeightPacketReceived;
    }
}
