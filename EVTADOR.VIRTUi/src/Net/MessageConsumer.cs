/*
 * Drains a shared queue of byte lists, decodes each item to text, matches it against a fixed
 * series of anchored regular expressions and raises one typed event per recognised packet kind.
 * Whatever fills the queue must lock its ICollection.SyncRoot and set SyncEvents.NewItemEvent,
 * because ProcessMessages only drains after that signal and stops once ExitThreadEvent is set.
 * Most handlers strip CR and LF, split the text on fixed separators and raise the matching event
 * on the consumer thread. Ticket printing is passed to the thread pool, and the printer controller
 * is resolved from the kernel there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Threading;
using System.Text.RegularExpressions;
using System.Globalization;
using log4net;
using Castle.MicroKernel;
using EVTADOR.Threading;
using EVTADOR.VIRTUi.Scale;

namespace EVTADOR.VIRTUi.Net
{
    public class MessageConsumer
    {
        #region Constants

        /// <summary>
        /// Requires at least six '|' after the prefix, so splitting on '|' yields at least seven
        /// parts and HandleDiagnosticPacket can read indices 1 to 5 without a range error.
        /// </summary>
        private const string DIAGNOSTIC_PACKET =    @"^SCALE_DIAGNOSTIC_EVENT\|.*\|.*\|.*\|.*\|.*\|.*$";
        /// <summary>
        /// One to five groups of a scale digit 1 to 5 followed by '|', then anything; for example
        /// "ENABLED_SCALES=1|3|" matches.
        /// </summary>
        private const string ENABLED_SCALES_PATTERN = @"^ENABLED_SCALES=([1-5]\|){1,5}.*$";
        /// <summary>
        /// HandlePrintTicketPacket cuts off a fixed tail as long as "|THE_END", so it relies on
        /// that marker being last once CR and LF are removed.
        /// </summary>
        private const string PRINT_TICKET_PATTERN = @"^PRINT_TICKET\|.*\|THE_END.*$";
        /// <summary>
        /// Only the prefix is checked, so any text may follow the command word, for this pattern
        /// and the stop pattern below.
        /// </summary>
        private const string SCALE_COMM_STARTED =   @"^SCALE_COMM_STARTED.*$";
        private const string SCALE_COMM_STOPPED =   @"^SCALE_COMM_STOPPED.*$";
        private const string SERIAL_NUMBER_PACKET = @"^IQUBE.SN=.*$";
        /// <summary>
        /// A scale digit followed by five more '|', which gives HandleUpdatePacket at least six
        /// fields after the '='.
        /// </summary>
        private const string UPDATE_PATTERN =       @"^CAPACITY=[1-5]\|.*\|.*\|.*\|.*\|.*$";
        private const string VERSION_NUMBER_PACKET =@"^IQUBE.VER=.*$";
        /// <summary>
        /// STX, a scale digit 1 to 5, one status character (space through '^', or ']'), two
        /// seven-character fields of spaces, dots, commas, digits, '^' or ']', any one character,
        /// then g, n, G or N and at least two more characters.
        /// </summary>
        private const string WEIGHT_PATTERN =       @"^\x02[1-5][ -^\]][ \.\,\d\^\]]{7}[ \.\,\d\^\]]{7}.[gnGN]...*$";

        #endregion Constants

        #region Data Members

        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly Castle.MicroKernel.IKernel m_kernel;
        /// <summary>
        /// Shared with the code that fills it; every access must hold the ICollection.SyncRoot
        /// lock, as ProcessMessages does while draining.
        /// </summary>
        private Queue<List<Byte>> m_messageQueue;
        private SyncEvents m_syncEvents;

        #endregion Data Members

        #region Events

        public event EventHandler CommunicationsStartedViaRequest;
        public event EventHandler CommunicationsStoppedViaRequest;
        public event EventHandler<DiagnosticStateChangedEventArgs> DiagnosticStateChanged;
        public event EventHandler<EnabledScalesReceivedEventArgs> EnabledScalesReceived;
        public event EventHandler<MessageReceivedEventArgs> SerialNumberMessageReceived;
        public event EventHandler<UpdatePacketReceivedEventArgs> UpdatePacketReceived;
        public event EventHandler<MessageReceivedEventArgs> VersionNumberMessageReceived;
        public event EventHandler<WeightPacketReceivedEventArgs> WeightPacketReceived;
        #endregion Events

        #region Constructor

        /// <summary>
        /// The arguments are stored as given and not checked. A null queue or null sync events
        /// fails once ProcessMessages runs; a null kernel fails only when a ticket is printed, and
        /// that error is caught and logged there.
        /// </summary>
        public MessageConsumer(Castle.MicroKernel.IKernel kernel, Queue<List<Byte>> messageQueue, SyncEvents syncEvents)
        {
            
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering MessageConsumer");

            try
            {
                m_kernel = kernel;
                m_messageQueue = messageQueue;
                m_syncEvents = syncEvents;
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting MessageConsumer");
            }
        }

        #endregion Constructor

        #region Event Methods

        /// <summary>
        /// This and the other On methods are called from ProcessMessages while the queue lock is
        /// held. Subscribers therefore run synchronously on the consumer thread, and a slow handler
        /// stalls both draining and enqueuing.
        /// </summary>
        protected virtual void OnCommunicationsStartedViaRequest(EventArgs e)
        {

            if (CommunicationsStartedViaRequest != null)
            {
                CommunicationsStartedViaRequest(this, e);
            }
        }

        protected virtual void OnCommunicationsStoppedViaRequest(EventArgs e)
        {

            if (CommunicationsStoppedViaRequest != null)
            {
                CommunicationsStoppedViaRequest(this, e);
            }
        }

        protected virtual void OnDiagnosticStateChanged(DiagnosticStateChangedEventArgs e)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering OnDiagnosticStateChanged");

            try
            {
                if (DiagnosticStateChanged != null)
                {
                    DiagnosticStateChanged(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting OnDiagnosticStateChanged");
            }
        }

        protected virtual void OnSerialNumberMessageReceived(MessageReceivedEventArgs e)
        {
        
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering OnSerialNumberMessageReceived");

            try
            {
                if (SerialNumberMessageReceived != null)
                {
                    SerialNumberMessageReceived(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting OnSerialNumberMessageReceived");
            }
        }

        /// <summary>
        /// Unlike most raisers this one is not virtual, so subclasses cannot intercept update
        /// packets here.
        /// </summary>
        protected void OnUpdatePacketReceived(UpdatePacketReceivedEventArgs e)
        {
        
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering OnUpdatePacketReceived");

            try
            {
                if (UpdatePacketReceived != null)
                {
                    UpdatePacketReceived(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting OnUpdatePacketReceived");
            }
        }

        protected virtual void OnVersionNumberMessageReceived(MessageReceivedEventArgs e)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering OnVersionNumberMessageReceived");

            try
            {
                if (VersionNumberMessageReceived != null)
                {
                    VersionNumberMessageReceived(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting OnVersionNumberMessageReceived");
            }
        }

        protected void OnWeightPacketReceived(WeightPacketReceivedEventArgs e)
        {
        
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering OnWeightPacketReceived");

            try
            {
                if (WeightPacketReceived != null)
                {
                    WeightPacketReceived(this, e);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting OnWeightPacketReceived");
            }
        }

        #endregion Event Methods
        private void HandleDiagnosticPacket(string message)
        {
            // Field layout by index: 1 scale number (a packet whose scale is not an integer is
            // logged and dropped), 2 and 3
            // passed to the event args in swapped order, 4 the '?'-separated list of "key!value"
            // pairs, 5 a trailing field.
            string[] splitByPipe = message.Split('|');
            // Entries are separated by '?'. Empty entries, entries without '!', and entries whose
            // key or value does not parse are dropped without notice. For example, "3!1.5?7!x?"
            // yields only {3: 1.5}.
            string[] splitDiags = splitByPipe[4].Split('?');
            Dictionary<int, double> valuesDictionary = new Dictionary<int, double>();
            foreach (string diag in splitDiags)
            {
                if (diag.Length > 0)
                {
                    string[] splitDiagKeyVal = diag.Split('!');
                    // Parts after the second are ignored, so "4!2!9" stores key 4 with value 2.
                    if (splitDiagKeyVal.Length >= 2)
                    {
                        int key = 0;
                        double val = 0.0;
                        if (Int32.TryParse(splitDiagKeyVal[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out key) &&
                            Double.TryParse(splitDiagKeyVal[1], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
                        {
                            // A key repeated in one packet keeps its last value.
                            valuesDictionary[key] = val;
                        }
                    }
                }
            }
            // The scale number is parsed after the value map is built. A bad scale therefore
            // discards the whole packet, and no event is raised.
            int scaleNumber;
            if (!Int32.TryParse(splitByPipe[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out scaleNumber))
            {
                m_logger.Error("Diagnostic Packet Parse Error: " + message);
                return;
            }
            OnDiagnosticStateChanged(new DiagnosticStateChangedEventArgs(scaleNumber,
                                                                         splitByPipe[3],
                                                                         splitByPipe[2],
                                                                         valuesDictionary,
                                                                         splitByPipe[5]));
        }
        /// <summary>
        /// Example: "ENABLED_SCALES=1|3|\r\n" loses CR and LF, becomes "1|3|", loses its one
        /// trailing '|', and is raised as ["1", "3"]. The entries stay strings, and any text the
        /// pattern's trailing ".*" allowed is split in as well.
        /// </summary>
        private void HandleEnabledScalesPacket(string message)
        {
        
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleEnabledScalesPacket");

            try
            {
                message = message.Replace("\r", "");
                message = message.Replace("\n", "");

                int beginningEq = message.IndexOf("ENABLED_SCALES=");
                // The regex anchors the marker at the start, so the index found here is 0 for
                // every message that reaches this method.
                if (beginningEq >= 0)
                {
                    string scalesString = message.Substring(beginningEq + ("ENABLED_SCALES=").Length);// "ENABLED_SCALES="
                    scalesString = scalesString.Trim();
                    if (scalesString.EndsWith("|"))
                    {
                        scalesString = scalesString.Substring(0, scalesString.Length - 1);
                    }
                    string[] enabledScales = scalesString.Split('|');
                    
                    OnEnabledScalesReceived(new EnabledScalesReceivedEventArgs(enabledScales));
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleEnabledScalesPacket");
            }
        }

        private void HandlePrintTicketPacket(string message)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandlePrintTicketPacket");

            try
            {
                message = message.Replace("\r", "");
                message = message.Replace("\n", "");

                // The prefix has 13 characters and the tail has 8, so the message must be at least
                // 23 long. That leaves a body of at least two characters;
                // "PRINT_TICKET|AB|THE_END" yields "AB".
                if (message.Length > ("PRINT_TICKET|".Length + "|THE_END".Length + 1))
                {
                    string ticket = message.Substring("PRINT_TICKET|".Length, message.Length - ("PRINT_TICKET|".Length + "|THE_END".Length));
                    // Line breaks travel as the token "#NL#" and become platform newlines here.
                    ticket = ticket.Replace("#NL#", Environment.NewLine);
                    // Printing runs on a pool thread, so the consumer loop, and the queue lock it
                    // holds, are not tied up by the printer.
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PrintTheTicket), ticket);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandlePrintTicketPacket");
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Tickets that are null or whitespace only are skipped. The
        /// controller is resolved from the kernel on each call. Every exception is logged and not
        /// rethrown, because an unhandled exception on a pool thread would end the process.
        /// </summary>
        private void PrintTheTicket(object ticketString)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering PrintTheTicket");

            try
            {
                String ticket = ticketString as string;
                if ((ticket != null) && (ticket.Trim().Length > 0))
                {
                    IWindowsPrinterController printerController = m_kernel.Resolve<IWindowsPrinterController>();
                    printerController.PrintTicket(ticket);
                }
            }
                catch (Exception ex)
                {
                    m_logger.Error(ex);
                }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting PrintTheTicket");
            }
        }
        private void HandleSerialNumberPacket(string message)
        {
        
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleSerialNumberPacket");

            try
            {
                message = message.Replace("\r", "");
                message = message.Replace("\n", "");

                int beginningEq = message.IndexOf("IQUBE.SN=");
                if (beginningEq >= 0)
                {
                    // The serial number is whatever follows "IQUBE.SN=", trimmed, and may be
                    // empty.
                    string serialNumber = message.Substring(beginningEq + ("IQUBE.SN=").Length).Trim();// "IQUBE.SN=
                    OnSerialNumberMessageReceived(new MessageReceivedEventArgs(serialNumber));
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleSerialNumberPacket");
            }
        }

        private void HandleUpdatePacket(string message)
        {
        
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleUpdatePacket");

            try
            {
                message = message.Replace("\r", "");
                message = message.Replace("\n", "");

                // Only the text between the first and second '=' is used. Field 0 must be an
                // integer scale number, fields 1 to 4 are passed as strings, and field 5 must name
                // a TareFunctions member. A bad field makes Parse throw, and the packet is dropped
                // with a log entry.
                string[] splitString = message.Split('=');
                string[] splitPropertiesString = splitString[1].Split('|');
                OnUpdatePacketReceived(new UpdatePacketReceivedEventArgs(Int32.Parse(splitPropertiesString[0], CultureInfo.InvariantCulture),
                                                                  splitPropertiesString[1],
                                                                  splitPropertiesString[2],
                                                                  splitPropertiesString[3],
                                                                  splitPropertiesString[4],
                                                                  (TareFunctions)Enum.Parse(typeof(TareFunctions), splitPropertiesString[5])));
            }
            catch (Exception exp)
            {
                m_logger.Error("Update Packet Parse Error", exp);
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleUpdatePacket");
            }
        }

        private void HandleVersionPacket(string message)
        {
            
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleVersionPacket");

            try
            {
                message = message.Replace("\r", "");
                message = message.Replace("\n", "");

                int beginningEq = message.IndexOf("IQUBE.VER=");
                if (beginningEq >= 0)
                {
                    // The version text is whatever follows "IQUBE.VER=", trimmed, and may be
                    // empty.
                    string versionNumber = message.Substring(beginningEq + ("IQUBE.VER=").Length).Trim();// "IQUBE.VER=
                    OnVersionNumberMessageReceived(new MessageReceivedEventArgs(versionNumber));
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleVersionPacket");
            }
        }

        private void HandleWeightPacket(string message)
        {
        
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleWeightPacket");

            try
            {
                // The raw text goes to the event args unparsed, including the leading STX and any
                // trailing characters the pattern allowed.
                OnWeightPacketReceived(new WeightPacketReceivedEventArgs(message));
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleWeightPacket");
            }
        }

        /// <summary>
        /// Raised synchronously from HandleEnabledScalesPacket while the queue lock is held, like
        /// the other events.
        /// </summary>
        public virtual void OnEnabledScalesReceived(EnabledScalesReceivedEventArgs e)
        {
            if (EnabledScalesReceived != null)
            {
                EnabledScalesReceived(this, e);
            }
        }

        #region Methods

        /// <summary>
        /// Blocks until the exit event is set, so it needs a thread of its own. An exception from
        /// the diagnostic, weight, version, serial or enabled-scales path, including one thrown by
        /// a subscriber, leaves this method and ends the loop. The finally block still logs the
        /// exit.
        /// </summary>
        public void ProcessMessages()
        {
        
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering ProcessMessages");

            try
            {
                #region ExitThread Event Conditional

                // Polled without waiting. Exit is checked only after a 50 ms wait for NewItemEvent
                // passes with no signal, and messages still queued at that point are not
                // processed.
                while (!m_syncEvents.ExitThreadEvent.WaitOne(0, false))
                {

                    #region SyncEvents Conditional

                    // NewItemEvent resets automatically, so one Set wakes one wait. Since each
                    // wake drains the whole queue, several enqueues behind a single signal are
                    // still all handled.
                    while (m_syncEvents.NewItemEvent.WaitOne(50, false))
                    {
                        #region Lock Queue

                        // The lock is held for the whole drain, including every event handler that
                        // the dispatch below runs.
                        using (TimedLock.Lock((m_messageQueue as ICollection).SyncRoot))
                        {
                            while (m_messageQueue.Count > 0)
                            {
                                // Get the next item in the queue.
                                List<Byte> queueItem = m_messageQueue.Dequeue();
                                // Decoded with Encoding.Default, so how bytes outside ASCII are
                                // read depends on the platform's default encoding.
                                string message = Encoding.Default.GetString(queueItem.ToArray());

                                // Weight Packet
                                Match matchWeightPattern = Regex.Match(message, WEIGHT_PATTERN, RegexOptions.Singleline);
                                // The first pattern that matches decides the handler, so order
                                // matters. With Singleline, '.' also matches CR and LF, so
                                // trailing line ends do not block a match. A message that matches
                                // no pattern is dropped without a log entry.
                                if (matchWeightPattern.Success)
                                {
                                    HandleWeightPacket(message);
                                    continue;
                                }

                                // Update Packet
                                Match matchUpdatePattern = Regex.Match(message, UPDATE_PATTERN, RegexOptions.Singleline);
                                if (matchUpdatePattern.Success)
                                {
                                    HandleUpdatePacket(message);
                                    continue;
                                }

                                // Version Number Message
                                Match matchVersionPattern = Regex.Match(message, VERSION_NUMBER_PACKET, RegexOptions.Singleline);
                                if (matchVersionPattern.Success)
                                {
                                    HandleVersionPacket(message);
                                    continue;
                                }

                                // Serial Number Message
                                Match matchSerialNumberPattern = Regex.Match(message, SERIAL_NUMBER_PACKET, RegexOptions.Singleline);
                                if (matchSerialNumberPattern.Success)
                                {
                                    HandleSerialNumberPacket(message);
                                    continue;
                                }

                                // Start Command
                                Match matchScaleCommPattern = Regex.Match(message, SCALE_COMM_STARTED, RegexOptions.Singleline);
                                // Start and stop commands carry no data; only the bare event is
                                // raised.
                                if (matchScaleCommPattern.Success)
                                {
                                    OnCommunicationsStartedViaRequest(EventArgs.Empty);
                                    continue;
                                }

                                // Stop Command
                                matchScaleCommPattern = Regex.Match(message, SCALE_COMM_STOPPED, RegexOptions.Singleline);
                                if (matchScaleCommPattern.Success)
                                {
                                    OnCommunicationsStoppedViaRequest(EventArgs.Empty);
                                    continue;
                                }

                                //Enabled scales packet
                                if (Regex.IsMatch(message, ENABLED_SCALES_PATTERN, RegexOptions.Singleline))
                                {
                                    HandleEnabledScalesPacket(message);
                                    continue;
                                }
                                
                                // Diagnostic packet
                                if (Regex.IsMatch(message, DIAGNOSTIC_PACKET, RegexOptions.Singleline))
                                {
                                    HandleDiagnosticPacket(message);
                                    continue;
                                }

                                // Ticket packet
                                if (Regex.IsMatch(message, PRINT_TICKET_PATTERN, RegexOptions.Singleline))
                                {
                                    HandlePrintTicketPacket(message);
                                    continue;
                                }
                            }
                        }

                        #endregion Lock Queue
                    }

                    #endregion SyncEvents Conditional
                }

                #endregion ExitThread Event Conditional
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting ProcessMessages");
            }
        }

        #endregion Methods
    }


    /// <summary>
    /// Carries a single string as given; used for both serial number and version messages.
    /// </summary>
    public class MessageReceivedEventArgs : EventArgs
    {
        #region Data Members

        private string m_message;

        #endregion Data Members

        #region Constructor

        public MessageReceivedEventArgs(string message)
        {
            m_message = message;
        }

        #endregion Constructor

        #region Properties

        public string Message
        {
            get { return m_message; }
        }

        #endregion Properties
    }

    /// <summary>
    /// Pairs the consumer's two signals. The new-item event is auto-reset, so one Set releases one
    /// wait. The exit event is manual-reset, so once set it stays set for every later check.
    /// </summary>
    public class SyncEvents
    {
        #region Data Members

        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Private Data Members

        private System.Threading.WaitHandle[] m_eventArray;
        private System.Threading.EventWaitHandle m_exitThreadEvent;
        private System.Threading.EventWaitHandle m_newItemEvent;

        #endregion Private Data Members

        #endregion Data Members

        #region Constructor

        public SyncEvents()
        {
        
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering SyncEvents");

            try
            {
				m_newItemEvent = new System.Threading.AutoResetEvent(false);
				m_exitThreadEvent = new System.Threading.ManualResetEvent(false);
				// EventArray holds the same two handles, new-item at index 0 and exit at index 1,
				// so WaitHandle.WaitAny over it returns 0 or 1 to match.
				m_eventArray = new System.Threading.WaitHandle[2];
				m_eventArray[0] = m_newItemEvent;
				m_eventArray[1] = m_exitThreadEvent;
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting SyncEvents");
            }
        }

        #endregion Constructor

        #region Properties

        public System.Threading.WaitHandle[] EventArray
        {
            get { return m_eventArray; }
        }

        public System.Threading.EventWaitHandle ExitThreadEvent
        {
            get { return m_exitThreadEvent; }
        }

        public System.Threading.EventWaitHandle NewItemEvent
        {
            get { return m_newItemEvent; }
        }

        #endregion Properties
    }
}
