using System.Net.Sockets;
using log4net;
using System.Reflection;

namespace EVTADOR.VIRTUi.Net
{
    /// <summary>
    /// Custom version of <see cref="System.Net.Sockets.TcpClient"/>.<br/>
    /// 
    /// Because .NET has decided that the <see cref="System.Net.Sockets.TcpClient"/> class is
    /// the one that should have the public-access <see cref="System.Net.Sockets.TcpClient.Active"/> and
    /// <see cref="System.Net.Sockets.TcpClient.Client"/> properties, I need a custom
    /// class by which to access the methods and events that are normally hidden in the
    /// intrastructure of <see cref="System.Net.Sockets.TcpClient"/>.
    /// </summary>
    public class CustomTcpClient : TcpClient
    {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Properties
        /// <summary>
        /// Gets a value indicating whether a connection has been made.
        /// </summary>
        /// <returns>
        /// true if the <see cref="System.Net.Sockets.TcpClient"/> is connected to a remote host; otherwise, false.
        /// </returns>
        public new bool Active
        {
            // Hides the protected base property to expose it publicly, read-only.
            get { return base.Active; }
        }

        /// <summary>
        /// Gets the underlying System.Net.Sockets.Socket.
        /// </summary>
        /// <returns>
        /// The underlying System.Net.Sockets.Socket.
        /// </returns>
        public Socket Socket
        {
            // Returns the same object as base.Client; Connection reaches the socket only through
            // this property.
            get { return base.Client; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomTcpClient"/> class.
        /// </summary>
        /// <param name="socket">A socket to be used.</param>
        public CustomTcpClient(Socket socket)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering CustomTcpClient");
            try
            {
                // The socket arrives already connected. TcpClient sets Active itself only when it
                // makes the connection, so it is set by hand here. The socket the base constructor
                // made is closed first.
                Client.Close();
                Client = socket;
                base.Active = true;
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting CustomTcpClient");
            }
        }
        #endregion
    }
}
