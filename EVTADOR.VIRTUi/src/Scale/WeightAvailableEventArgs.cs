using System;

namespace EVTADOR.VIRTUi.Scale
{
    /// <summary>
    /// Wraps a WeightSnapshot
    /// </summary>
    public class WeightAvailableEventArgs : System.EventArgs
    {
         /// <summary>
         /// The snapshot is held by reference, so changes made to it after the event is raised show
         /// through this property.
         /// </summary>
         private WeightSnapshot m_snapshot;

        
        /// <summary>
         /// Constructor
        /// </summary>
        /// <param name="snapshot">The weight snapshot</param>
        public WeightAvailableEventArgs(WeightSnapshot snapshot)
        {
             // A null snapshot is accepted and passed on to handlers unchanged.
             m_snapshot = snapshot;
        }

        /// <summary>
        /// The weight snapshot object.
        /// </summary>
        public WeightSnapshot Snapshot
        {
            get { return m_snapshot; }
        }
    }
}
