using System;

namespace EVTADOR.VIRTUi.iQube
{
    /// <summary>
    /// Enum defining the Edp Packet end of line terminators
    /// </summary>
    public enum EndOfLineTerminator
    {
        /// <summary>
        /// The "Carriage Return" and "Line Feed" characters.
        /// </summary>
        [EdpEnum("CR/LF"), EdpEnumDescription("CR/LF")]
        CRLF,
        /// <summary>
        /// The "Carriage Return" character.
        /// </summary>
        [EdpEnum("CR"), EdpEnumDescription("CR")]
        CR
    }
}
