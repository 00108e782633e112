using log4net;
using log4net.Config;
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace EVTADOR.VIRTUi.Net
{
    /// <summary>
    /// Base level class that provides trapping for <see cref="CustomTcpClient"/>.
    /// </summary>
    public abstract class Connection : IDisposable
    {
        #region Constants

        /// <summary>
        /// Time (in ms) until the closed the connection will timeout.
        /// </summary>
        private const int MAX_IDLE_TIME = 180000;

        /// <summary>
        /// Default value of allocated memory for the buffer in which data
        /// coming from the Internet calling host is stored.
        /// </summary>
        private const int READ_BUFFER_SIZE = 1024;
        #endregion

        #region Private Fields
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Written from socket callback, timer and caller threads and read by ConnectionAlive
        /// without a lock, so volatile makes each read see the latest write.
        /// </summary>
        private volatile bool m_alive;
        private CustomTcpClient m_client;
        private bool m_disposed;
        /// <summary>
        /// Stays null when the connection is built with a max idle time of -1; every use checks for
        /// null.
        /// </summary>
        private Timer m_idleTimer;
        #endregion

        #region Public Attributes
        /// <summary>
        /// 180000 ms, i.e. 3 minutes without incoming data before the idle timer closes the link.
        /// </summary>
        private int m_maxIdleTime = MAX_IDLE_TIME;
        /// <summary>
        /// One buffer serves every receive. Only one receive is pending at a time, because the next
        /// is posted only after the previous data is copied out and handled.
        /// </summary>
        private byte[] m_readBuffer = new byte[READ_BUFFER_SIZE];
        #endregion

        #region Events

        /// <summary>
        /// Event definition of the applications trapping event handles of idleness timeout.
        /// </summary>
        public event IdleTimeoutEventHandler IdleTimeout;
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Connection"/> class.
        /// </summary>
        /// <param name="client">The client.</param>
        protected Connection(CustomTcpClient client)
                : this(client, MAX_IDLE_TIME)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Connection"/> class.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="maxIdleTime">The max idle time.</param>
        protected Connection(CustomTcpClient client, int maxIdleTime)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering Connection");
            try
            {
                m_client = client;

                // -1 turns the idle timeout off and no timer is created. Other values go to
                // System.Threading.Timer, which rejects anything below -1 and fires at once for 0.
                if (maxIdleTime != -1)
                {
                    m_maxIdleTime = maxIdleTime;
                    // The period equals the due time, so the timer fires every m_maxIdleTime ms
                    // unless incoming data pushes it back. The countdown starts here, before any
                    // data arrives.
                    m_idleTimer = new Timer(IdleTimerCB, null, m_maxIdleTime, m_maxIdleTime);
                }

                // Set before the first receive is posted, so a receive that fails right away can
                // clear it without being overwritten afterwards.
                m_alive = true;

                // Posted from the base constructor, so ReadCallback and the derived HandleIncoming
                // can run before the derived constructor body has finished.
                m_client.Socket.BeginReceive(m_readBuffer, 0, READ_BUFFER_SIZE, SocketFlags.None, new AsyncCallback(ReadCallback), null);
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Connection");
            }
        }

        #endregion

        #region Properties
        public bool ConnectionAlive
        {
            get { return m_alive; }
        }

        public IPEndPoint RemoteEndPoint
        {
            get
            {
                // Takes the same m_client lock that every socket access in this class uses.
                using (EVTADOR.Threading.TimedLock.Lock(m_client))
                {
                    return (IPEndPoint)m_client.Socket.RemoteEndPoint;
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Releases resources used by the connection.
        /// </summary>
        public void Close()
        {
            // Only this method closes the socket; Dispose only stops the idle timer.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering Close");
            try
            {
                using (EVTADOR.Threading.TimedLock.Lock(m_client))
                {
                    m_client.Close();
                }
                m_alive = false;
            }
            catch
            {
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Close");
            }
        }

        /// <summary>
        /// Releases resources used by the connection.
        /// </summary>
        public void Dispose()
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering Dispose");
            try
            {
                Dispose(true);
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Dispose");
            }
        }

        /// <summary>
        /// Sends a packet of data back to the client.
        /// </summary>
        /// <param name="data">Data to send.</param>
        public virtual void Send(byte[] data)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering Send");
            try
            {
                // While the connection is not alive, the data is dropped without notice.
                if (ConnectionAlive)
                {
                    try
                    {
                        using (EVTADOR.Threading.TimedLock.Lock(m_client))
                        {
                            // BeginSend returns before the data is on the wire. Only a
                            // SocketException thrown here marks the link dead. Other exceptions,
                            // for example from a null array, reach the caller.
                            m_client.Socket.BeginSend(data, 0, data.Length, SocketFlags.None, new AsyncCallback(SendCallback), null);
                        }
                        m_alive = true;
                    }
                    catch (SocketException ex)
                    {
                        m_logger.Error(ex);
                        m_alive = false;
                    }
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Send");
            }
        }

        /// <summary>
        /// Sends a packet of data back to the client.
        /// </summary>
        /// <param name="data">Data to send.</param>
        public void Send(string data)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering Send");
            try
            {
                // On .NET Framework, Encoding.Default is the machine's ANSI code page, so the
                // bytes sent depend on the local system settings.
                Send(data, Encoding.Default);
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Send");
            }
        }

        public virtual void Send(string data, Encoding encoding)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering Send");
            try
            {
                Send(encoding.GetBytes(data));
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Send");
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Releases the unmanaged resources used by the connection and optionally releases the
        /// managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing.
            if (m_disposed) return;

            if (disposing)
            {
                if (m_idleTimer != null)
                    m_idleTimer.Dispose();
                // Only an explicit Dispose suppresses the finalizer. The finalizer path leaves the
                // timer alone, because it may already have been finalized.
                GC.SuppressFinalize(this);
            }

            m_disposed = true;
        }

        /// <summary>
        /// Called when a wait timeout has occurred. Raises the <see cref="IdleTimeout"/> event.
        /// </summary>
        /// <param name="e">An event arguments.</param>
        protected virtual void OnIdleTimeout(EventArgs e)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering OnIdleTimeout");

            try
            {
                // Runs on a thread-pool timer thread, so handlers that touch Windows Forms
                // controls must marshal to the UI thread.
                if (IdleTimeout != null)
                    IdleTimeout(this, e);
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting OnIdleTimeout");
            }
        }

        /// <summary>
        /// Gets a new array of 1 to 1024 bytes on an I/O thread. TCP keeps no message boundaries,
        /// so one message may arrive split over several calls, or several messages in one.
        /// Exceptions are logged, and receiving continues.
        /// </summary>
        protected abstract void HandleIncoming(byte[] incomingBuffer);
        #endregion

        #region Destructors

        /// <summary>
        /// Destructor.
        /// </summary>
        ~Connection()
        {
            Dispose(false);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Central timer object for the read callback of the timeout
        /// trapping system in which the amount of time waited before the TCP/IP connection
        /// is automatically closed because the client has not returned any new data.
        /// </summary>
        /// <param name="state">An object containing information to be used.</param>
        private void IdleTimerCB(object state)
        {
            // The timer is not stopped here. Until Dispose, this runs again every m_maxIdleTime
            // ms, so handlers can see IdleTimeout more than once.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering IdleTimerCB");
            try
            {
                using (EVTADOR.Threading.TimedLock.Lock(m_client))
                {
                    m_client.Close();
                }
                OnIdleTimeout(EventArgs.Empty);
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting IdleTimerCB");
            }
        }

        /// <summary>
        /// Central callback for handling incoming Internet requests to the calling client
        /// and the events bound to it.
        /// </summary>
        /// <param name="ar">An System.Collections.IAsyncResult that represents the status of an asynchronous operation.</param>
        private void ReadCallback(IAsyncResult ar)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering ReadCallback");
            try
            {
                int nBytesReceived;
                using (EVTADOR.Threading.TimedLock.Lock(m_client))
                {
                    nBytesReceived = m_client.Socket.EndReceive(ar);
                }

                // Zero bytes means the peer closed its side. No further receive is posted, and the
                // link is closed and marked dead.
                if (nBytesReceived > 0)
                {
                    if (m_idleTimer != null)
                    {
                        // Only incoming data restarts the idle countdown; sends do not.
                        m_idleTimer.Change(m_maxIdleTime, m_maxIdleTime);
                    }
                    // The copy is needed because m_readBuffer is refilled by the next receive.
                    var ReadData = new byte[nBytesReceived];
                    Array.Copy(m_readBuffer, ReadData, nBytesReceived);

                    try
                    {
                        try
                        {
                            HandleIncoming(ReadData);
                        }
                        catch (Exception ex)
                        {
                            m_logger.Error("Protocol Exception", ex);
                        }
                    }
                    finally
                    {
                        // The next receive is posted only after HandleIncoming returns. Handling
                        // therefore stays in order, and a slow handler delays further reads.
                        using (EVTADOR.Threading.TimedLock.Lock(m_client))
                        {
                            m_client.Socket.BeginReceive(m_readBuffer, 0, READ_BUFFER_SIZE, SocketFlags.None, new AsyncCallback(ReadCallback), null);
                        }
                    }

                }
                else
                    Close();
            }
            catch (Exception)
            {
                // Any failure to end or re-post a receive marks the connection dead, without
                // logging.
                m_alive = false;
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting ReadCallback");
            }
        }

        /// <summary>
        /// Ends a pending asynchronous send and closes the client if it fails to send the requested data.
        /// </summary>
        /// <param name="ar">An System.Collections.IAsyncResult that represents the status of an asynchronous operation.</param>
        private void SendCallback(IAsyncResult ar)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering SendCallback");
            try
            {
                using (EVTADOR.Threading.TimedLock.Lock(m_client))
                {
                    // Each BeginSend must be completed by exactly one EndSend.
                    m_client.Socket.EndSend(ar);
                }
            }
            catch (Exception)
            {
                // The peer reset the link, or the socket was closed, before the send ended.
                Close();
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting SendCallback");
            }
        }
        #endregion

    }
}
