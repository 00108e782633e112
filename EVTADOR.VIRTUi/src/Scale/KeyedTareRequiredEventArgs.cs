/*
 * Event data that works in both directions. No constructor sets the fields, so the raiser starts
 * with Cancel and ClearTare false and TareValue 0. Handlers set the three properties, and the
 * raiser reads them back after the handlers return to decide what to send.
 */
using System;

namespace EVTADOR.VIRTUi.Scale
{
    public class KeyedTareRequiredEventArgs : EventArgs
    {
        #region - Private Member Variables -

        private bool m_cancel;
        private bool m_clearTare;
        private decimal m_tareValue;

        #endregion

        #region - Public Properties -

        public bool Cancel
        {
            get
            {
                return m_cancel;
            }
            set
            {
                if (m_cancel != value)
                {
                    m_cancel = value;
                }
            }
        }

        public bool ClearTare
        {
            get
            {
                return m_clearTare;
            }
            set
            {
                if (m_clearTare != value)
                {
                    m_clearTare = value;
                }
            }
        }

        /// <summary>
        /// If no handler assigns this, it stays at decimal zero, and a raiser that sends it
        /// unchanged sends 0.
        /// </summary>
        public decimal TareValue
        {
            get
            {
                return m_tareValue;
            }
            set
            {
                if (m_tareValue != value)
                {
                    m_tareValue = value;
                }
            }
        }
        #endregion
    }
}
