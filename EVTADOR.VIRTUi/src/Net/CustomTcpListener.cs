using log4net;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace EVTADOR.VIRTUi.Net
{
    /// <summary>
    /// Custom version of <see cref="System.Net.Sockets.TcpListener"/> for listening
    /// for TCP connections on a defined port.
    /// </summary>
    public class CustomTcpListener : TcpListener
    {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomTcpListener"/> class.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="port">The port.</param>
        public CustomTcpListener(IPAddress address, int port)
            : base(address, port)
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Accepts an incomming connection request.
        /// </summary>
        /// <returns>A TcpClient used to send and receive data.</returns>
        public CustomTcpClient AcceptCustomTcpClient()
        {
            // Start must have been called first; otherwise AcceptSocket throws
            // InvalidOperationException.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering AcceptCustomTcpClient");
            try
            {
                // Blocks the calling thread until a peer connects, then wraps the accepted socket.
                return new CustomTcpClient(AcceptSocket());
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting AcceptCustomTcpClient");
            }
        }
        #endregion
    }
}
