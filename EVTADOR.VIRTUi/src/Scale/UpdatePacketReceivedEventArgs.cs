using System;
using System.Linq;

namespace EVTADOR.VIRTUi.Scale
{
    /// <summary>
    /// Event arguments for the update packet received from the qube.
    /// </summary>
    public class UpdatePacketReceivedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Fields are assigned once in the constructor; only the tare function has a setter, so the
        /// other values stay as the packet reported them.
        /// </summary>
        private string m_capacity;
        private string m_clcLabel;
        private string m_scaleName;
        private int m_scaleNumber;
        private string m_secCLabel;
        private TareFunctions m_tareFunction;

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="scaleNumber">The scale number (Zero based)</param>
        /// <param name="capacity">The capacity of the scale</param>
        /// <param name="clcLabel">The CLC Label Id of the scale</param>
        /// <param name="secCLabel">The SecC Label Id of the scale</param>
        /// <param name="scaleName">The name of the scale</param>
        /// <param name="tareFunction">The tare field of the scale</param>
        public UpdatePacketReceivedEventArgs(int scaleNumber, string capacity,
            string clcLabel, string secCLabel, string scaleName,
            TareFunctions tareFunction)
        {
            // Scale number is stored as given with no range check; callers treat it as a zero
            // based position.
            m_scaleNumber = scaleNumber;
            m_capacity = capacity;
            m_clcLabel = clcLabel;
            m_secCLabel = secCLabel;
            m_scaleName = scaleName;
            m_tareFunction = tareFunction;
        }
        #endregion

        #region Properties 
        /// <summary>
        /// The capacity of the scale
        /// </summary>
        public string Capacity
        {
            get { return m_capacity; }
        }

        /// <summary>
        /// The CLC Label Id of the scale
        /// </summary>
        public string CLCLabel
        {
            get { return m_clcLabel; }
        }

        /// <summary>
        /// The name of the scale
        /// </summary>
        public string Name
        {
            get { return m_scaleName; }
        }

        /// <summary>
        /// The scale's position (zero based)
        /// </summary>
        public int ScaleNumber
        {
            get { return m_scaleNumber; }
        }

        /// <summary>
        /// The SecC Label Id of the scale
        /// </summary>
        public string SecCLabel
        {
            get { return m_secCLabel; }
        }

        /// <summary>
        /// The TareFunction of the scale
        /// </summary>
        public TareFunctions TareFunction
        {
            get { return m_tareFunction; }
            // The setter lets a handler override the reported tare function after the event is
            // raised, and later handlers see the changed value.
            set
            {
                // Assigning the same value returns early and has no other effect.
                if (m_tareFunction == value) return;

                m_tareFunction = value;
            }
        }

        #endregion
    }
}
