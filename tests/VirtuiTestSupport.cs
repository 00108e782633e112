using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Castle.Windsor;
using EVTADOR.VIRTUi;
using Xunit;
using Timer = System.Threading.Timer;

namespace Tests
{
	/// <summary>
	/// Builds the parts the way App does, behind App.Main's strong-name check: App's own InitializeContainer
	/// reads the program's config file (copied as Tests.dll.config) and adds the program's code registrations.
	/// </summary>
	internal static class VirtuiTestSupport
	{
		public const int Timeout = 5000;
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

		public static IWindsorContainer CreateContainer()
		{
			typeof(App).GetMethod("InitializeContainer", Private).Invoke(null, null);
			return (IWindsorContainer)typeof(App).GetField("m_container", Private).GetValue(null);
		}

		// Resolves the indicator with autoStart false, as App does, and starts it against the server.
		public static IIndicator StartIndicator(IWindsorContainer container, LoopbackServer server)
		{
			IIndicator indicator = container.Resolve<IIndicator>(new Hashtable { { "autoStart", false } });
			// ReadSettings took the first command-line argument as the server address; under the xunit
			// console that is the test dll's path. So the link is pointed at the loopback server here.
			SetField(indicator.Communications, "m_serverAddress", "127.0.0.1");
			SetField(indicator.Communications, "m_port", server.Port);
			Assert.True(indicator.Start());
			server.Accept();
			return indicator;
		}

		public static void SetField(object target, string name, object value)
		{
			target.GetType().GetField(name, Private).SetValue(target, value);
		}

		// Pumps window messages (the program marshals its events to the UI thread) until the condition holds.
		public static void WaitFor(Func<bool> condition, string what)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(watch.ElapsedMilliseconds < Timeout, "Timed out waiting for " + what);
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}
	}

	// A loopback VIRTUi Server for one client: lines ended by CR both ways, every wait bounded.
	internal sealed class LoopbackServer : IDisposable
	{
		private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
		private TcpClient m_client;
		private NetworkStream m_stream;
		private Timer m_keepAlive;

		public LoopbackServer()
		{
			m_listener.Start();
		}

		public int Port => ((IPEndPoint)m_listener.LocalEndpoint).Port;

		public void Accept()
		{
			Task<TcpClient> accept = m_listener.AcceptTcpClientAsync();
			Assert.True(accept.Wait(VirtuiTestSupport.Timeout), "no client connected");
			m_client = accept.Result;
			m_stream = m_client.GetStream();
			m_stream.ReadTimeout = VirtuiTestSupport.Timeout;
			KeepAlive(true);
		}

		// A lone CR every 100 ms: the client queues nothing for it, and its 500 ms no-data check stays quiet.
		public void KeepAlive(bool on)
		{
			m_keepAlive?.Dispose();
			m_keepAlive = on ? new Timer(state => { try { Send(""); } catch (Exception) { } }, null, 0, 100) : null;
		}

		public void Send(params string[] lines)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(string.Concat(Array.ConvertAll(lines, line => line + "\r")));
			lock (this)
				m_stream.Write(bytes, 0, bytes.Length);
		}

		// The next command the client sent, without its CR; throws when none comes in time.
		public string ReadCommand()
		{
			StringBuilder command = new StringBuilder();
			for (int b = m_stream.ReadByte(); b != '\r'; b = m_stream.ReadByte())
			{
				Assert.True(b >= 0, "connection closed");
				command.Append((char)b);
			}
			return command.ToString();
		}

		public void Dispose()
		{
			KeepAlive(false);
			m_client?.Close();
			m_listener.Stop();
		}
	}
}
