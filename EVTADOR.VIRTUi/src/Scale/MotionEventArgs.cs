/*
 * Carries one read-only boolean as event data. State returns the value given to the constructor,
 * and the field has no other writer.
 */
using System;

namespace EVTADOR.VIRTUi.Scale
{
    public class MotionEventArgs : EventArgs
    {
        #region Instance Fields

        // Fields
        private bool m_state;

        #endregion

        #region Constructors and Destructor

        // Methods
        public MotionEventArgs(bool state)
        {
            m_state = state;
        }

        #endregion

        #region Instance Properties

        public bool State
        {
            get
            {
                return m_state;
            }
        }

        #endregion
    }
}
