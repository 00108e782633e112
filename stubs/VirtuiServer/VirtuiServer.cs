// Stand-in for the VIRTUi Server: sends the lines typed on standard input to the VIRTUi client and prints its commands.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace EVTADOR.VIRTUi.Net
{
    /// <summary>
    /// Usage: VirtuiServer [--port N] (default 20356), listening on 127.0.0.1. Each line read from
    /// standard input goes to the connected client ended by CR, "&lt;STX&gt;" standing for byte 0x02; the
    /// last weight line of each scale is sent again every 200 ms. Each command from the client is
    /// printed on its own line.
    /// </summary>
    public static class VirtuiServer
    {
        private const int REPEAT_INTERVAL = 200;
        private static readonly object m_lock = new object();
        private static ClientConnection m_connection;
        private static readonly Dictionary<char, string> m_lastWeights = new Dictionary<char, string>();

        public static int Main(string[] args)
        {
            var port = 20356;
            if (args.Length != 0 && !(args.Length == 2 && args[0] == "--port" && int.TryParse(args[1], out port)))
            {
                Console.Error.WriteLine("usage: VirtuiServer [--port N]");
                return 2;
            }

            var listener = new CustomTcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.Error.WriteLine("VIRTUi Server stand-in listening on 127.0.0.1:{0}", port);
            new Thread(() => Accept(listener)) { IsBackground = true }.Start();
            using (new Timer(delegate { RepeatWeights(); }, null, REPEAT_INTERVAL, REPEAT_INTERVAL))
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    line = line.Replace("<STX>", "\x02");
                    lock (m_lock)
                    {
                        // A weight line: STX, then the scale number.
                        if (line.Length > 1 && line[0] == '\x02')
                            m_lastWeights[line[1]] = line;
                        Send(line);
                    }
                }
            }
            // End of input ends the program; the listener and connection go with the process.
            return 0;
        }

        /// <summary>Takes one client at a time; a new client replaces the one before.</summary>
        private static void Accept(CustomTcpListener listener)
        {
            while (true)
            {
                var client = listener.AcceptCustomTcpClient();
                lock (m_lock)
                {
                    if (m_connection != null)
                        m_connection.Close();
                    m_connection = new ClientConnection(client);
                    Console.Error.WriteLine("client connected from {0}", m_connection.RemoteEndPoint);
                }
            }
        }

        private static void RepeatWeights()
        {
            lock (m_lock)
            {
                foreach (var weight in m_lastWeights.Values)
                    Send(weight);
            }
        }

        /// <summary>Sends one line; called under m_lock, so lines never interleave.</summary>
        private static void Send(string line)
        {
            if (m_connection == null)
                return;
            if (!m_connection.ConnectionAlive || m_connection.Closed)
            {
                Console.Error.WriteLine("client disconnected");
                m_connection.Close();
                m_connection = null;
                return;
            }
            m_connection.Send(line + "\r");
        }

        /// <summary>The link to the client, without idle timeout; prints each CR-ended command.</summary>
        private class ClientConnection : Connection
        {
            private readonly CustomTcpClient m_client;
            private readonly StringBuilder m_command = new StringBuilder();

            public ClientConnection(CustomTcpClient client)
                : base(client, -1)
            {
                m_client = client;
            }

            /// <summary>True once a send has failed because the client went away.</summary>
            public bool Closed { get; private set; }

            /// <summary>
            /// Sends at once rather than through the base class's BeginSend, so a client that has
            /// gone is seen by the send itself.
            /// </summary>
            public override void Send(byte[] data)
            {
                try
                {
                    m_client.Socket.Send(data);
                }
                catch (SocketException)
                {
                    Closed = true;
                }
            }

            protected override void HandleIncoming(byte[] incomingBuffer)
            {
                foreach (var c in Encoding.Default.GetString(incomingBuffer))
                {
                    if (c == '\r' || c == '\n')
                    {
                        if (m_command.Length > 0)
                            Console.WriteLine(m_command);
                        m_command.Length = 0;
                    }
                    else
                    {
                        m_command.Append(c);
                    }
                }
            }
        }
    }
}
