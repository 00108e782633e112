using System;
using System.Linq;

namespace EVTADOR.VIRTUi.Scale
{
    /// <summary>
    /// Event arguments for the weight received from the qube.
    /// </summary>
    public class WeightReceivedEventArgs : System.EventArgs
    {
        /// <summary>
        /// The weight is a float, unlike the decimal weights computed by WeightSnapshot.
        /// </summary>
        private float m_receivedWeight;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ReceivedWeight">The received weight</param>
        public WeightReceivedEventArgs(float ReceivedWeight)
        {
            // Stored without validation; negative and non-finite values pass through unchanged.
            m_receivedWeight = ReceivedWeight;
        }

        /// <summary>
        /// The received weight
        /// </summary>
        public float ReceivedWeight
        {
            get { return m_receivedWeight; }
        }
    }
}
