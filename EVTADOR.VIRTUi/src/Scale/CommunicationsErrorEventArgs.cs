/*
 * Wraps an error message as event data. The constructor stores the string exactly as passed, null
 * included, and Message reads it back with no way to replace it.
 */
using System;
using EVTADOR.VIRTUi.Scale;

namespace EVTADOR.VIRTUi.Scale
{
    public class CommunicationsErrorEventArgs : EventArgs
    {
        #region Instance Fields

        // Fields
        private string m_message;

        #endregion

        #region Constructors and Destructor

        // Methods
        public CommunicationsErrorEventArgs(string message)
        {
            m_message = message;
        }

        #endregion

        #region Instance Properties

        public string Message
        {
            get
            {
                return m_message;
            }
        }

        #endregion
    }
}
