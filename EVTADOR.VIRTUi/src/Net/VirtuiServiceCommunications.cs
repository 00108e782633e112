/*
 * Keeps a TCP connection to the VIRTUi server and turns the incoming byte stream into typed
 * events. Received bytes are copied out of a reused read buffer, stripped of line feeds and
 * appended to a receive buffer. That buffer is cut at carriage returns into packets, which go on a
 * queue shared with a MessageConsumer. The consumer runs on its own background thread and raises
 * the events this class re-raises. A periodic timer reports an error whenever data stops arriving,
 * and the next data raises a recovery event. Connect must be called after construction to start
 * the socket, thread and timer. Close stops all three, and a settings change closes and
 * reconnects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EVTADOR.VIRTUi.Scale;
using System.Net.Sockets;
using System.Threading;
using System.Net;
using EVTADOR.Threading;
using EVTADOR.VIRTUi.Serial;
using EVTADOR.VIRTUi.Settings;
using Castle.Core;
using Castle.MicroKernel;
using log4net;
using System.Reflection;

namespace EVTADOR.VIRTUi.Net
{
    /// <summary>
    /// Castle's Transient lifestyle makes the container build a new instance on each resolve, so
    /// each one owns its own socket, thread and timer.
    /// </summary>
    [Transient]
    public class VirtuiServiceCommunications : IDisposable, IVirtuiServiceCommunications
    {
        /// <summary>
        /// Raised synchronously on whichever thread detects the problem: the timer thread for
        /// silence, or the settings handler when reconnecting fails.
        /// </summary>
        public event EventHandler<CommunicationsErrorEventArgs> CommunicationsError;
        /// <summary>
        /// Raised through EventsHelper.FireAsync, unlike the other events, which invoke their
        /// handlers directly.
        /// </summary>
        public event EventHandler CommunicationsErrorRecovered;
        public event EventHandler CommunicationsStartedViaRequest;
        public event EventHandler CommunicationsStoppedViaRequest;
        public event EventHandler<DiagnosticStateChangedEventArgs> DiagnosticStateChanged;
        public event EventHandler<EnabledScalesReceivedEventArgs> EnabledScalesReceived;
        public event EventHandler<MessageReceivedEventArgs> SerialNumberMessageReceived;
        public event EventHandler<UpdatePacketReceivedEventArgs> UpdatePacketReceived;
        public event EventHandler<MessageReceivedEventArgs> VersionNumberMessageReceived;
        public event EventHandler<WeightPacketReceivedEventArgs> WeightPacketReceived;

        #region Private Fields
        /// <summary>
        /// One logger per class, named after the declaring type, shared by all instances.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Milliseconds of silence allowed before the timer reports a failure; it is also the
        /// timer's repeat period.
        /// </summary>
        private const int MAX_NOCOMM_TIME = 500;

        /// <summary>
        /// Size of each asynchronous receive; one read can return less than a whole message or
        /// several messages.
        /// </summary>
        private const int READ_BUFFER_SIZE = 1024;

        private Socket m_clientSocket;
        private MessageConsumer m_consumer;
        private bool m_disposed = false;
        /// <summary>
        /// Guards m_inCommunicationsFailure between the timer callback and the socket receive
        /// callback.
        /// </summary>
        private readonly object CommunicationsFailureLock = new object();
        /// <summary>
        /// Set by each timer tick and cleared by the next data, so recovery is raised once per
        /// failure spell.
        /// </summary>
        private bool m_inCommunicationsFailure = false;
        /// <summary>
        /// Shared with m_consumer; both sides lock its SyncRoot, and each element is one complete
        /// packet including its trailing carriage return.
        /// </summary>
        private Queue<List<byte>> m_messageQueue;
        /// <summary>
        /// Holds MAX_NOCOMM_TIME; every timer creation and reset uses it for both due time and
        /// period.
        /// </summary>
        private int m_maxNoCommTime = MAX_NOCOMM_TIME;
        /// <summary>
        /// System.Threading.Timer, so NoCommTimerCB runs on a thread-pool thread and repeats every
        /// period until reset or disposed.
        /// </summary>
        private Timer m_noCommTimer;
        private int m_port;
        private Thread m_processMessagesThread;
        /// <summary>
        /// Bytes that end a message; only carriage return, since line feeds are stripped before
        /// splitting.
        /// </summary>
        private byte[] m_endTokens = new byte[1] { 0x0D };
        /// <summary>
        /// Reused by every BeginReceive, which is why each read is copied out before the next
        /// receive is posted.
        /// </summary>
        private byte[] m_readBuffer = new byte[READ_BUFFER_SIZE];
        /// <summary>
        /// Holds bytes not yet ending in a carriage return across reads; locked through its
        /// SyncRoot.
        /// </summary>
        private List<byte> m_receiveBuffer = new List<byte>();
        private string m_serverAddress;
        private readonly EVTADOR.VIRTUi.Settings.ISettingsManager m_settings;
        /// <summary>
        /// Carries the new-item and exit-thread signals shared with the consumer thread.
        /// </summary>
        private SyncEvents m_syncEvents;
        private readonly IKernel m_kernel;
        #endregion Private Fields

        #region Constructors
        /// <summary>
        /// Subscribes to settings changes first, then reads settings, then builds the queue, sync
        /// events and consumer and forwards every consumer event. No connection is made here.
        /// </summary>
        public VirtuiServiceCommunications(IKernel kernel, EVTADOR.VIRTUi.Settings.ISettingsManager settingsManager)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering VirtuiServiceCommunications");
            }

            try
            {
                m_kernel = kernel;
                m_settings = settingsManager;
                // Fires on the settings manager's thread. Closing first stops the old socket,
                // timer and consumer thread before the new address and port are read. A failed
                // reconnect is reported as an event rather than thrown to the settings code.
                m_settings.CommunicationsSettings.CommSettingsChanged += delegate(object sender, EventArgs e)
                {
                    Close();
                    ReadSettings();

                    try
                    {
                        Connect();
                    }
                    catch (Exception exception)
                    {
                        OnCommunicationsError(new CommunicationsErrorEventArgs(exception.Message));
                    }

                    return;
                };

                ReadSettings();

                m_messageQueue = new Queue<List<byte>>();
                m_syncEvents = new SyncEvents();
                // The consumer gets the same queue and sync events that HandleIncoming and Close
                // use, which links the two threads.
                m_consumer = new MessageConsumer(m_kernel, m_messageQueue, m_syncEvents);
                m_consumer.SerialNumberMessageReceived += delegate(object sender, MessageReceivedEventArgs e)
                {
                    OnSerialNumberMessageReceived(e);
                    return;
                };
                m_consumer.UpdatePacketReceived += delegate(object sender, UpdatePacketReceivedEventArgs e)
                {
                    OnUpdatePacketReceived(e);
                    return;
                };
                m_consumer.VersionNumberMessageReceived += delegate(object sender, MessageReceivedEventArgs e)
                {
                    OnVersionNumberMessageReceived(e);
                    return;
                };
                m_consumer.WeightPacketReceived += delegate(object sender, WeightPacketReceivedEventArgs e)
                {
                    OnWeightPacketReceived(e);
                    return;
                };
                m_consumer.CommunicationsStartedViaRequest += delegate(object sender, EventArgs e)
                {
                    OnCommunicationsStartedViaRequest(e);
                    // When communications are started by request, a fresh timer replaces any running
                    // one, so the no-communications check runs again.
                    if (m_noCommTimer != null)
                        m_noCommTimer.Dispose();
                    m_noCommTimer = new Timer(new TimerCallback(NoCommTimerCB), null, m_maxNoCommTime, m_maxNoCommTime);
                    return;
                };
                // Disposing and nulling the timer stops silence checks after a stop request.
                // ReceiveCallback then skips the reset and recovery logic until a start request
                // creates a new timer.
                m_consumer.CommunicationsStoppedViaRequest += delegate(object sender, EventArgs e)
                {
                    if (m_noCommTimer != null)
                        m_noCommTimer.Dispose();
                    m_noCommTimer = null;
                    OnCommunicationsStoppedViaRequest(e);
                    return;
                };
                m_consumer.EnabledScalesReceived += delegate(object sender, EnabledScalesReceivedEventArgs e)
                {
                    // A new args object is built from the consumer's scale list instead of passing
                    // the consumer's args on.
                    OnEnabledScalesReceived(new EnabledScalesReceivedEventArgs(e.EnabledScales));
                    return;
                };
                m_consumer.DiagnosticStateChanged += delegate(object sender, DiagnosticStateChangedEventArgs e)
                {
                    OnDiagnosticStateChanged(e);
                    return;
                };
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting VirtuiServiceCommunications");
                }
            }
        }
        #endregion Constructors

        #region Protected Methods
        /// <summary>
        /// Disposal runs at most once. Only an explicit Dispose closes the connection; a finalizer
        /// call only marks the object disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_disposed)
            {
                return;
            }

            if (disposing)
            {
                Close();
                // Dispose has already closed the connection, so the finalizer has nothing left to
                // do.
                GC.SuppressFinalize(this);
            }

            m_disposed = true;
        }

        /// <summary>
        /// Handlers run on the caller's thread, often a timer thread, so they must marshal any UI
        /// work themselves.
        /// </summary>
        protected virtual void OnCommunicationsError(CommunicationsErrorEventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering OnCommunicationsError");
            }

            try
            {
                if (this.CommunicationsError != null)
                {
                    this.CommunicationsError(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting OnCommunicationsError");
                }
            }
        }

        protected virtual void OnCommunicationsErrorRecovered(EventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering OnCommunicationsErrorRecovered");
            }

            try
            {
                if (this.CommunicationsErrorRecovered != null)
                {
                    // Called while CommunicationsFailureLock is held in ReceiveCallback.
                    EventsHelper.FireAsync(this.CommunicationsErrorRecovered, new object[] { this, e });
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting OnCommunicationsErrorRecovered");
                }
            }
        }

        protected virtual void OnCommunicationsStartedViaRequest(EventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering OnCommunicationsStartedViaRequest");
            }

            try
            {
                if (this.CommunicationsStartedViaRequest != null)
                {
                    this.CommunicationsStartedViaRequest(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting OnCommunicationsStartedViaRequest");
                }
            }
        }

        /// <summary>
        /// The only raiser here without entry and exit logging.
        /// </summary>
        protected virtual void OnCommunicationsStoppedViaRequest(EventArgs e)
        {
            if (this.CommunicationsStoppedViaRequest != null)
            {
                this.CommunicationsStoppedViaRequest(this, e);
            }
        }

        protected virtual void OnDiagnosticStateChanged(DiagnosticStateChangedEventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering OnDiagnosticStateChanged");
            }

            try
            {
                if (this.DiagnosticStateChanged != null)
                {
                    this.DiagnosticStateChanged(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting OnDiagnosticStateChanged");
                }
            }
        }

        /// <summary>
        /// Like the other message events, this runs on the consumer's ProcessMessages thread,
        /// because the consumer raises the forwarded event there.
        /// </summary>
        protected virtual void OnSerialNumberMessageReceived(MessageReceivedEventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering OnSerialNumberMessageReceived");
            }

            try
            {
                if (this.SerialNumberMessageReceived != null)
                {
                    this.SerialNumberMessageReceived(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting OnSerialNumberMessageReceived");
                }
            }
        }

        protected void OnUpdatePacketReceived(UpdatePacketReceivedEventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering OnUpdatePacketReceived");
            }

            try
            {
                if (this.UpdatePacketReceived != null)
                {
                    this.UpdatePacketReceived(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting OnUpdatePacketReceived");
                }
            }
        }

        protected virtual void OnVersionNumberMessageReceived(MessageReceivedEventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering OnVersionNumberMessageReceived");
            }

            try
            {
                if (this.VersionNumberMessageReceived != null)
                {
                    this.VersionNumberMessageReceived(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting OnVersionNumberMessageReceived");
                }
            }
        }

        protected void OnWeightPacketReceived(WeightPacketReceivedEventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering OnWeightPacketReceived");
            }

            try
            {
                if (this.WeightPacketReceived != null)
                {
                    this.WeightPacketReceived(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting OnWeightPacketReceived");
                }
            }
        }
        #endregion Protected Methods

        #region Destructors
        /// <summary>
        /// Runs only if Dispose was never called; it does not touch the socket, timer or thread.
        /// </summary>
        ~VirtuiServiceCommunications()
        {
            Dispose(false);
        }
        #endregion Destructors

        #region Private Methods
        /// <summary>
        /// Cuts every complete packet off the front of the receive buffer. For bytes A,B,CR,CR,C:
        /// the first CR gives packet [A,B,CR], which is queued; the second gives [CR], which is
        /// dropped as empty. Four bytes are removed and [C] stays for the next read.
        /// </summary>
        private void HandleIncoming()
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering HandleIncoming");
            }

            try
            {
                // The buffer lock is taken before the queue lock, so the receive side always nests
                // them in this order.
                using (TimedLock.Lock(((ICollection)m_receiveBuffer).SyncRoot))
                {
                    var removeCount = 0;
                    var start = 0;
                    for (var x = 0; x < m_receiveBuffer.Count; x++)
                    {
                        foreach (var token in m_endTokens)
                        {
                            if (m_receiveBuffer[x] == token)
                            {
                                var packet = m_receiveBuffer.GetRange(start, (x - start) + 1);
                                removeCount += packet.Count;
                                // A lone carriage return is a packet of length 1; it is counted
                                // for removal but never queued.
                                if (packet.Count > 1)
                                {
                                    using (TimedLock.Lock(((ICollection)m_messageQueue).SyncRoot))
                                    {
                                        m_messageQueue.Enqueue(packet);
                                        // Set inside the queue lock, so the consumer sees the
                                        // packet once it wakes.
                                        m_syncEvents.NewItemEvent.Set();
                                    }
                                }
                                start = x + 1;
                                // Stops checking other tokens for this byte so one byte never ends
                                // two packets.
                                break;
                            }
                        }
                    }

                    if (removeCount > 0)
                    {
                        // Removal happens once after the scan, so start and x stay valid indexes
                        // while scanning.
                        m_receiveBuffer.RemoveRange(0, removeCount);
                    }

                    // Leftover data over 1000 bytes with no carriage return is thrown away, so a
                    // stream without end tokens cannot grow the buffer forever.
                    if (m_receiveBuffer.Count > 1000)
                    {
                        m_receiveBuffer.Clear();
                    }
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting HandleIncoming");
                }
            }
        }

        /// <summary>
        /// Runs every period while no data arrives, so the error is raised again on each tick until
        /// data resets the timer.
        /// </summary>
        private void NoCommTimerCB(object state)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering NoCommTimerCB");
            }

            try
            {
                using (TimedLock.Lock(CommunicationsFailureLock))
                {
                    m_inCommunicationsFailure = true;
                }

                OnCommunicationsError(new CommunicationsErrorEventArgs("No communications from the VIRTUi Server."));
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting NoCommTimerCB");
                }
            }
        }

        /// <summary>
        /// Port always comes from settings. The address comes from the first command-line argument,
        /// because index 0 holds the program itself. Without an argument it comes from settings.
        /// </summary>
        private void ReadSettings()
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering ReadSettings");
            }

            try
            {
                m_port = m_settings.CommunicationsSettings.ServerPort;
                var args = Environment.GetCommandLineArgs();
                if (args.Length > 1)
                {
                    m_serverAddress = args[1].Trim();
                }
                else
                {
                m_serverAddress = m_settings.CommunicationsSettings.ServerAddress;
            }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting ReadSettings");
                }
            }
        }

        /// <summary>
        /// Completes one asynchronous read and posts the next, so at most one receive is pending. A
        /// zero-byte read means the server closed the connection. No new receive is posted then,
        /// and the timer reports the silence.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering ReceiveCallback");
            }

            try
            {
                var bytesRead = m_clientSocket.EndReceive(ar);
                if (bytesRead > 0)
                {
                    // The timer is null after a stop request. Then data neither resets it nor
                    // raises recovery. It is read once, as the consumer thread may null it.
                    var noCommTimer = m_noCommTimer;
                    if (noCommTimer != null)
                    {
                        using (TimedLock.Lock(CommunicationsFailureLock))
                        {
                            if (m_inCommunicationsFailure)
                            {
                                OnCommunicationsErrorRecovered(EventArgs.Empty);
                            }
                            m_inCommunicationsFailure = false;
                        }
                        // Any data, even a partial message, pushes the next timeout a full 500 ms
                        // away, unless a stop or close has just disposed the timer.
                        try
                        {
                            noCommTimer.Change(m_maxNoCommTime, m_maxNoCommTime);
                        }
                        catch (ObjectDisposedException)
                        {
                        }
                    }

                    // Copied out because the BeginReceive in the finally block reuses
                    // m_readBuffer.
                    var incoming = new byte[bytesRead];
                    Array.Copy(m_readBuffer, incoming, bytesRead);
                    try
                    {
                        using (TimedLock.Lock(((ICollection)m_receiveBuffer).SyncRoot))
                        {
                            m_receiveBuffer.AddRange(StripLineFeeds(incoming));
                        }
                        // Called after the buffer lock is released; HandleIncoming takes that lock
                        // itself.
                        HandleIncoming();
                    }
                    catch (Exception exception)
                    {
                        m_logger.Error("Protocol Exception", exception);
                    }
                    finally
                    {
                        // Posted in finally so a parse error in one read does not stop later
                        // reads. A closed socket throws here, and the outer catch absorbs it.
                        m_clientSocket.BeginReceive(m_readBuffer, 0, READ_BUFFER_SIZE, SocketFlags.None, ReceiveCallback, null);
                    }
                }
            }
            catch (Exception)
            {
                // Any issues with reading from the socket should be handled by the 
                // timeout.  Not going to try handling socket exceptions until we find
                // a legitimate use case.
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting ReceiveCallback");
                }
            }
        }

        /// <summary>
        /// Only ends the asynchronous send. Failures are dropped, and the sender is never told
        /// whether the bytes went out.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering SendCallback");
            }

            try
            {
                m_clientSocket.EndSend(ar);
            }
            catch (ObjectDisposedException)
            {
                // The socket was closed (stop or reset) before the send was ended.
            }
            catch (SocketException)
            {
                // The connection dropped before the send was ended.
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting SendCallback");
                }
            }
        }

        /// <summary>
        /// Removes every 0x0A byte, so a CR LF ending becomes a single CR. For example, bytes
        /// 1,2,CR,LF become 1,2,CR.
        /// </summary>
        private byte[] StripLineFeeds(byte[] incoming)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering StripLineFeeds");
            }

            try
            {
                var newBytes = new List<byte>();
                for (var x = 0; x < incoming.Length; x++)
                {
                    if (incoming[x] != 0x0A)
                    {
                        newBytes.Add(incoming[x]);
                    }
                }
                return newBytes.ToArray();
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting StripLineFeeds");
                }
            }
        }
        #endregion Private Methods

        #region Public Methods
        /// <summary>
        /// Safe to call before any Connect. It signals the consumer thread to exit and blocks until
        /// that thread finishes. A pending receive then ends through the closed socket and its
        /// exception is absorbed in ReceiveCallback.
        /// </summary>
        public void Close()
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering Close");
            }

            try
            {
                if (m_clientSocket != null)
                {
                    m_clientSocket.Close();
                }
                if (m_noCommTimer != null)
                {
                    // The field keeps the disposed timer. ReceiveCallback catches the resulting
                    // ObjectDisposedException when it tries to reset it.
                    m_noCommTimer.Dispose();
                }
                m_syncEvents.ExitThreadEvent.Set();
                if (m_processMessagesThread != null)
                {
                    m_processMessagesThread.Join();
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting Close");
                }
            }
        }

        /// <summary>
        /// Tears down any earlier connection, resolves the address and connects to the first IPv4
        /// address only. It then starts the consumer thread, the first receive and the timer, in
        /// that order, and returns true. It returns false when the lookup yields no IPv4 address.
        /// </summary>
        public bool Connect()
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering Connect");
            }

            try
            {
                Close();
                m_clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Exceptions from this lookup are outside the inner try, so they come out
                // unwrapped rather than as CommunicationsException.
                var addrs = Dns.GetHostEntry(m_serverAddress).AddressList;
                if (addrs.Length > 0)
                {
                    try
                    {
                        for (var x = 0; x < addrs.Length; x++)
                        {
                            // Only IPv4 addresses can be used, because the socket was created for
                            // InterNetwork.
                            if (addrs[x].AddressFamily == AddressFamily.InterNetwork)
                            {
                    // A connect failure leaves the loop through the catch blocks, so later
                    // addresses are not tried.
                    m_clientSocket.Connect(new IPEndPoint(addrs[x], m_port));
                    // Close sets this event, so it is cleared before the new consumer thread
                    // starts.
                    m_syncEvents.ExitThreadEvent.Reset();
                    m_processMessagesThread = new Thread(new ThreadStart(m_consumer.ProcessMessages));
                    m_processMessagesThread.Name = "Master Remote Communications Process Messages Thread";
                    // A background thread, so it does not keep the process alive on exit.
                    m_processMessagesThread.IsBackground = true;
                    m_processMessagesThread.Start();
                    m_clientSocket.BeginReceive(m_readBuffer, 0, READ_BUFFER_SIZE, SocketFlags.None, ReceiveCallback, null);
                    // The first silence check comes 500 ms after connecting. Any data received
                    // before then pushes it back.
                    m_noCommTimer = new Timer(new TimerCallback(NoCommTimerCB), null, m_maxNoCommTime, m_maxNoCommTime);
                    return true;
                }
                        }
                    }
                    catch (SocketException socketException)
                    {
                        m_logger.Error("Master Server Connect Socket Exception", socketException);
                        throw new CommunicationsException("Unable to connect to the VIRTUi server.", socketException);
                    }
                    catch (Exception exception)
                    {
                        m_logger.Error("Master Server Connect Exception", exception);
                        throw new CommunicationsException("Unable to connect to the VIRTUi server.", exception);
                    }
                }

                // The socket created above stays unconnected in this case, and m_clientSocket
                // still refers to it.
                return false;
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting Connect");
                }
            }
        }

        public void Dispose()
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering Dispose");
            }

            try
            {
                Dispose(true);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting Dispose");
                }
            }
        }

        /// <summary>
        /// Public and virtual, unlike the other raisers; it runs on the consumer thread when
        /// forwarded from the consumer.
        /// </summary>
        public virtual void OnEnabledScalesReceived(EnabledScalesReceivedEventArgs e)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering OnEnabledScalesReceived");
            }

            try
            {
                if (this.EnabledScalesReceived != null)
                {
                    this.EnabledScalesReceived(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting OnEnabledScalesReceived");
                }
            }
        }

        /// <summary>
        /// The bytes are sent as encoded, with no end token added, so callers supply any
        /// terminator.
        /// </summary>
        public void Send(string message, Encoding encoding)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering Send");
            }

            try
            {
                Send(encoding.GetBytes(message));
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting Send");
                }
            }
        }

        /// <summary>
        /// Does nothing before the first Connect. After that it queues an asynchronous send on
        /// whatever socket is current, connected or not.
        /// </summary>
        public void Send(byte[] message)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering Send");
            }

            try
            {
                if (m_clientSocket != null)
                {
                    m_clientSocket.BeginSend(message, 0, message.Length, SocketFlags.None, SendCallback, null);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting Send");
                }
            }
        }

        /// <summary>
        /// Uses Encoding.Default, the platform's default encoding, for the text.
        /// </summary>
        public void Send(string message)
        {
            if (m_logger.IsInfoEnabled)
            {
                m_logger.Info("Entering Send");
            }

            try
            {
                Send(message, Encoding.Default);
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.Info("Exiting Send");
                }
            }
        }
        #endregion Public Methods
    }
}
