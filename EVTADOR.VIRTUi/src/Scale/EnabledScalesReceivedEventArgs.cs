/*
 * Passes a string array as event data. The constructor keeps the caller's array reference rather
 * than a copy, so later changes to that array show through EnabledScales, and null passes through
 * unchanged.
 */
using System;
using EVTADOR.VIRTUi.Scale;

namespace EVTADOR.VIRTUi.Scale
{
    public class EnabledScalesReceivedEventArgs : EventArgs
    {
        #region Instance Fields

        // Fields
        private string[] m_list;

        #endregion

        #region Constructors and Destructor

        // Methods
        public EnabledScalesReceivedEventArgs(string[] list)
        {
            m_list = list;
        }

        #endregion

        #region Instance Properties

        public string[] EnabledScales
        {
            get
            {
                return m_list;
            }
        }

        #endregion
    }
}
