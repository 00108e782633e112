using System;
using System.Linq;


namespace EVTADOR.VIRTUi.Scale
{
    /// <summary>
    /// Event arguments for the weight packet received from the qube.
    /// </summary>
    public class WeightPacketReceivedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="packet">The packet to give</param>
        public WeightPacketReceivedEventArgs(string packet)
        {
            // The packet text is kept exactly as received; no parsing or validation happens here.
            Packet = packet;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public WeightPacketReceivedEventArgs() : base()
        { }

        /// <summary>
        /// The received packet
        /// </summary>
        public string Packet { get; set; }
    }
}
