/*
 * Defines two serializable exception types for serial communication: one for general errors and
 * one for timeouts. Both derive directly from Exception and not from each other, so a catch for
 * one does not catch the other. Each has the three usual constructors plus a protected
 * serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace EVTADOR.VIRTUi.Serial
{
    /// <summary>
    /// throws when communication eror occurs
    /// </summary>
    [Serializable]
    public class CommunicationsException : Exception, ISerializable
    {
        public CommunicationsException()
            : base()
        {
        }
        public CommunicationsException(String message)
            : base(message)
        {
        }
        public CommunicationsException(String message, Exception e)
            : base(message, e)
        {
        }
        protected CommunicationsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// throws when communication timeout arises
    /// </summary>
    [Serializable]
    public class CommunicationsTimeoutException : Exception, ISerializable
    {
        public CommunicationsTimeoutException()
            : base()
        {
        }
        public CommunicationsTimeoutException(String message)
            : base(message)
        {
        }
        public CommunicationsTimeoutException(String message, Exception e)
            : base(message, e)
        {
        }
        /// <summary>
        /// The runtime calls this protected constructor when it deserializes a [Serializable]
        /// exception, so the message and inner exception survive the round trip.
        /// </summary>
        protected CommunicationsTimeoutException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
