/*
 * Carries a single read-only flag as event data. State returns the value given to the constructor,
 * and nothing can change it later because m_state has no other writer.
 */
using System;

namespace EVTADOR.VIRTUi.Scale
{
    public class CenterOfZeroEventArgs : EventArgs
    {
        #region Instance Fields

        // Fields
        private bool m_state;

        #endregion

        #region Constructors and Destructor

        // Methods
        public CenterOfZeroEventArgs(bool state)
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
