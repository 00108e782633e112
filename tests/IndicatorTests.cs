/*
 * Drives the indicator, its scale controllers and the normal view against a loopback server that
 * plays the remote side: a test sends text lines through the server and reads back the commands
 * the indicator writes. Each test instance gets a fresh container and its own server, and Dispose
 * tears down the view, the container and the server in that order. Protected WinForms handlers are
 * invoked by reflection in place of clicks and keys, and private fields are read or set the same
 * way to reach states such as an expired demo or a pending restart. Asynchronous effects are
 * awaited with WaitFor, which polls a condition given with a label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Castle.Windsor;
using EVTADOR.Settings;
using EVTADOR.VIRTUi;
using EVTADOR.VIRTUi.iQube;
using EVTADOR.VIRTUi.Net;
using EVTADOR.VIRTUi.Scale;
using EVTADOR.VIRTUi.Settings;
using EVTADOR.VIRTUi.UI;
using EVTADOR.VIRTUi.UI.Normal;
using Xunit;
using static Tests.VirtuiTestSupport;

namespace Tests
{
	// The indicator, its scale controllers and the normal view as the program's container joins them.
	public class IndicatorTests : IDisposable
	{
		/// <summary>
		/// Weight line for scale 1 that the first test shows becoming a stable net 12.50 lb reading
		/// with a 2.50 tare; reused wherever a test only needs a snapshot on scale 1.
		/// </summary>
		private const string ScaleOneWeight = "\u00021   12.50   2.50LNS 0";
		/// <summary>
		/// Built per test, since xUnit creates a new class instance for each fact, so no container
		/// state carries from one test to the next.
		/// </summary>
		private readonly IWindsorContainer m_container = CreateContainer();
		private readonly LoopbackServer m_server = new LoopbackServer();
		private NormalIndicatorView m_view;

		public void Dispose()
		{
			// The view exists only if ShowView ran, hence the null check; it is disposed before
			// the container that resolved it.
			m_view?.Dispose();
			m_container.Dispose();
			m_server.Dispose();
		}

		// Resolves, initializes and shows the normal view as App.GetInitialView and MainViewManager do.
		private NormalIndicatorView ShowView()
		{
			// Resolved by component name for the IIndicatorView service; the cast fails if that
			// name maps to another view type.
			m_view = (NormalIndicatorView)m_container.Resolve("NormalIndicatorView", typeof(IIndicatorView));
			m_view.InitializeView();
			m_view.Show();
			return m_view;
		}

		private static int[] Displays(NormalIndicatorView view)
		{
			// Scale numbers of the display controls now on the drawing surface, in control order.
			return view.mainDrawingSurface.Controls.OfType<NormalScaleDisplayControl>().Select(d => d.ScaleNumber).ToArray();
		}

		private static void CallProtected(object target, Type declaring, string method, EventArgs e)
		{
			// Invokes a non-public instance handler found on the given type with the event args as
			// its only argument; a virtual OnClick still runs the target's override.
			declaring.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { e });
		}

		[Fact]
		public void WeightLinesFillSnapshotsLabelsAndTheView()
		{
			IIndicator indicator = StartIndicator(m_container, m_server);
			NormalIndicatorView view = ShowView();
			// ENABLED_SCALES names scales 1 and 2; each CAPACITY line gives scale number,
			// capacity, CLC and SC labels, name and tare function, in the order the assertions
			// read them.
			m_server.Send("ENABLED_SCALES=1|2|", "CAPACITY=1|3000 x 0.5 lb|CLC 1|SC 2|Scale One|Both",
				"CAPACITY=2|60 x 0.01 kg|CLC 2|SC 3|Scale Two|Keyed", ScaleOneWeight, "\u00022    0.00   0.00KgZ 0");
			ScaleController one = (ScaleController)indicator.Scales[0], two = (ScaleController)indicator.Scales[1];
			// Lines are handled asynchronously, so the test waits until the second snapshot and
			// the title with scale one's name and weight are in.
			WaitFor(() => two.Snapshot != null && view.Text == "Scale One: 12.50 lb ", "weights on the title");

			// Five scale controllers exist and only those listed in ENABLED_SCALES are enabled.
			Assert.Equal(new[] { true, true, false, false, false }, indicator.Scales.Select(s => s.Enabled));
			Assert.Equal(new[] { 1, 2 }, Displays(view));
			Assert.Equal(new object[] { "3000 x 0.5 lb", "CLC 1", "SC 2", "Scale One", TareFunctions.Both },
				new object[] { one.CapacityLabel, one.ClcLabel, one.SecLabel, one.Name, one.TareFunction });
			Assert.Equal(TareFunctions.Keyed, two.TareFunction);

			WeightSnapshot net = one.Snapshot, zero = two.Snapshot;
			// Net 12.50 plus tare 2.50 gives the gross of 15.00.
			Assert.Equal(new object[] { 1, "12.50", "2.50", "lb", WeighMode.Net, 12.50m, 15.00m, true, false, false },
				new object[] { net.ScaleNumber, net.DisplayWeight, net.TareDisplayWeight, net.PrintableUnitsString, net.WeighMode,
					net.NetWeight, net.GrossWeight, net.IsStable, net.IsCenterOfZero, net.IsEmulated });
			// The zero reading on scale 2 is gross, stable, at centre of zero and flagged as
			// emulated.
			Assert.Equal(new object[] { "0.00", "kg", WeighMode.Gross, true, true, true },
				new object[] { zero.DisplayWeight, zero.PrintableUnitsString, zero.WeighMode, zero.IsStable, zero.IsCenterOfZero, zero.IsEmulated });
		}

		[Fact]
		public void ScaleClickButtonsAndFunctionKeysSendTheirCommands()
		{
			IIndicator indicator = StartIndicator(m_container, m_server);
			NormalIndicatorView view = ShowView();
			// Only scale 2 gets a capacity line here; the enabled list still yields two displays.
			m_server.Send("ENABLED_SCALES=1|2|", "CAPACITY=2|60 kg|CLC 2|SC 3|Scale Two|Both", "\u00022    1.00   0.00KGS 0");
			WaitFor(() => Displays(view).Length == 2 && indicator.Scales[1].Snapshot != null, "two scales");

			NormalScaleDisplayControl second = view.mainDrawingSurface.Controls.OfType<NormalScaleDisplayControl>().Single(d => d.ScaleNumber == 2);
			// Clicking a scale display makes that scale current on the remote side.
			CallProtected(second, typeof(Control), "OnClick", EventArgs.Empty);
			Assert.Equal("SETCURRENTSCALE=2", m_server.ReadCommand());

			FrontPanelButton[] buttons = { view.ZeroButton, view.GrossNetButton, view.TareButton, view.UnitsButton, view.PrintButton };
			// The scale commands carry the current scale number 2 as a prefix, while print is sent
			// without a scale.
			string[] commands = { "SC2.ZERO", "SC2.GROSSNET", "SC2.TARE", "SC2.UNITS", "KPRINT" };
			for (int i = 0; i < buttons.Length; i++)
			{
				CallProtected(buttons[i], typeof(FrontPanelButton), "OnClick", EventArgs.Empty);
				Assert.Equal(commands[i], m_server.ReadCommand());
				// Keys.F5 + i maps F5 to F9 onto the same five buttons in order, and each key must
				// send its button's command.
				CallProtected(view, typeof(Control), "OnKeyUp", new KeyEventArgs(Keys.F5 + i));
				Assert.Equal(commands[i], m_server.ReadCommand());
			}
		}

		// The view's own keypad answers a keyed tare, also with the weight kept out of the title; a decimal
		// comma keyed on a German machine reaches the indicator as a point.
		[Fact]
		public void KeyedTareSendsTheKeypadValueOrClearAndNothingOnCancel()
		{
			// The culture belongs to the thread, so it is swapped to German only for the keypad
			// run and restored in finally.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				KeyedTare();
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		private void KeyedTare()
		{
			IIndicator indicator = StartIndicator(m_container, m_server);
			// Title weight off, so keyed tare is also covered when the title shows no weight.
			m_container.Resolve<ApplicationSettings>().TitleWeight = false;
			NormalIndicatorView view = ShowView();
			m_server.Send("CAPACITY=1|60 kg|CLC 2|SC 3|Scale One|Keyed", ScaleOneWeight);
			WaitFor(() => ((ScaleController)indicator.Scales[0]).TareFunction == TareFunctions.Keyed && indicator.Scales[0].Snapshot != null, "keyed tare");

			// Keys the next tare click should press; the tick takes and clears them, so each set
			// is pressed once.
			string[] keys = null;
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
			{
				// Clicks the keys on the keypad the view opens (modal).
				timer.Tick += (sender, e) =>
				{
					// The keypad is modal, so this tick runs inside the loop the tare click enters
					// and is the only way to press its keys.
					Keypad pad = Application.OpenForms.OfType<Keypad>().FirstOrDefault(f => f.Visible);
					if (pad == null || keys == null)
						return;
					string[] pressed = keys;
					keys = null;
					foreach (string key in pressed)
						pad.Controls.OfType<Button>().First(b => b.Text == key).PerformClick();
				};
				timer.Start();
				// Each pair is the keys to press and the command expected: C clears the keyed 12
				// so 3,5 is sent as 3.5, Clear Tare sends a clear, and Cancel sends nothing.
				foreach (var press in new[] { ("1 2 C 3 , 5 OK", "SC1.SETTARE=3.5"), ("Clear Tare", "SC1.CLRTAR"), ("9 Cancel", null) })
				{
					// Clear Tare is one button whose text has a space, so it is joined by an
					// underscore before splitting on spaces and restored after.
					keys = press.Item1.Replace("Clear Tare", "Clear_Tare").Split().Select(k => k.Replace('_', ' ')).ToArray();
					CallProtected(view.TareButton, typeof(FrontPanelButton), "OnClick", EventArgs.Empty);
					if (press.Item2 != null)
						Assert.Equal(press.Item2, m_server.ReadCommand());
				}
			}
			// After the cancelled entry the next command read is this zero, showing Cancel wrote
			// nothing.
			indicator.CurrentScale.ZeroScale();
			Assert.Equal("SC1.ZERO", m_server.ReadCommand());
		}

		// Without a licence the demo runs, and once it has expired the scales drop the weights.
		[Fact]
		public void WithoutALicenceTheScalesDropWeightsOnceTheDemoHasExpired()
		{
			IIndicator indicator = StartIndicator(m_container, m_server);
			// Static licence manager field on App; the test points it at this manager so the
			// expired state takes effect, and clears it in finally.
			FieldInfo current = typeof(App).GetField("m_licenseManager", BindingFlags.NonPublic | BindingFlags.Static);
			using (LicenseManager licence = m_container.Resolve<LicenseManager>())
			using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 })
			{
				// Closes the invalid-licence form that validation shows without a licence, so
				// ValidateLicense does not wait on it.
				closer.Tick += (sender, e) => Application.OpenForms.OfType<EVTADOR.Licensing.InvalidLicenseForm>().FirstOrDefault(f => f.Visible)?.Close();
				closer.Start();
				licence.ValidateLicense();
				Assert.All(indicator.Scales, scale => Assert.True(scale.DemoMode));

				// Marks the demo as expired at once instead of waiting for it to run out.
				SetField(licence, "m_demoExpired", true);
				current.SetValue(null, licence);
				try
				{
					m_server.Send(ScaleOneWeight);
					// Gives the line time to arrive and the UI queue time to run before checking
					// that no snapshot was kept.
					Thread.Sleep(600);
					Application.DoEvents();
					Assert.Null(indicator.Scales[0].Snapshot);
				}
				finally
				{
					current.SetValue(null, null);
				}
			}
		}

		[Fact]
		public void SilenceOrStopLineIsAnErrorAndDataOrStartLineRecovers()
		{
			IIndicator indicator = StartIndicator(m_container, m_server);
			List<string> errors = new List<string>();
			int recovered = 0;
			indicator.CommunicationsError += (sender, e) => { lock (errors) errors.Add(e.Message); };
			indicator.CommunicationsErrorRecovered += (sender, e) => Interlocked.Increment(ref recovered);
			Func<string[]> errorsSoFar = () => { lock (errors) return errors.ToArray(); };

			// Stops the server's keep-alive data so the indicator's no-data check raises an error.
			m_server.KeepAlive(false);
			WaitFor(() => errorsSoFar().Length > 0, "the no-data error");
			Assert.Equal("No communications from the VIRTUi Server.", errorsSoFar()[0]);
			m_server.KeepAlive(true);
			WaitFor(() => recovered == 1, "recovery on data");
			m_server.Send(ScaleOneWeight);
			WaitFor(() => indicator.Scales[0].Snapshot != null, "weights again");

			lock (errors) errors.Clear();
			m_server.Send("SCALE_COMM_STOPPED");
			WaitFor(() => errorsSoFar().Length > 0, "the stop error");
			// A stop line raises an error with an empty message.
			Assert.Equal(new[] { "" }, errorsSoFar());
			// A second stop line, then a start, must add exactly one recovery.
			m_server.Send("SCALE_COMM_STOPPED", "SCALE_COMM_STARTED");
			WaitFor(() => recovered == 2, "recovery on start after a second stop line");

			// A start line while the no-data check runs replaces it: data keeps the errors away.
			m_server.Send("SCALE_COMM_STARTED");
			WaitFor(() => recovered == 3, "recovery on a second start");
			lock (errors) errors.Clear();
			// Waits past the point where a no-data check would have fired; the server's keep-alive
			// keeps data coming.
			Thread.Sleep(1200);
			Assert.Empty(errorsSoFar());
		}

		// A restart armed after many errors without recovery goes with the indicator.
		[Fact]
		public void DisposeDisarmsThePendingRestart()
		{
			Indicator indicator = (Indicator)StartIndicator(m_container, m_server);
			FieldInfo restart = typeof(Indicator).GetField("m_restartCommTimer", BindingFlags.NonPublic | BindingFlags.Instance);
			// Pretends many errors already arrived, so the next error arms the restart timer.
			SetField(indicator, "m_commErrorsReceived", 200L);
			m_server.KeepAlive(false);
			WaitFor(() => restart.GetValue(indicator) != null, "the restart to be armed");
			indicator.Dispose();
			// Dispose must stop the timer and clear its field.
			Assert.Null(restart.GetValue(indicator));
		}

		// A button without a host ticks quietly; a disposed one no longer clicks on its host.
		[Fact]
		public void FrontPanelButtonWithoutHostTicksAndOnceDisposedLeavesItsHost()
		{
			// With a null host the mouse position tick must run without throwing.
			using (FrontPanelButton loose = new FrontPanelButton(null, new Rectangle(0, 0, 10, 10)))
				typeof(FrontPanelButton).GetMethod("m_mousePositionTimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(loose, new object[] { null, EventArgs.Empty });

			using (Control host = new Control())
			{
				int clicks = 0;
				FrontPanelButton button = new FrontPanelButton(host, new Rectangle(0, 0, 10, 10));
				button.Click += (sender, e) => clicks++;
				Action click = () =>
				{
					// A left press and release at 5,5 on the host, inside the button's 10 by 10
					// rectangle, make one click.
					CallProtected(host, typeof(Control), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
					CallProtected(host, typeof(Control), "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
				};
				click();
				button.Dispose();
				click();
				// Only the click before Dispose counts, so Dispose unhooks the button from the
				// host's mouse events.
				Assert.Equal(1, clicks);
			}
		}

		// A disposed scale display (one from the designer's constructor too) no longer follows the settings.
		[Fact]
		public void DisposedScaleDisplayLetsGoOfTheSettings()
		{
			// A display made by the parameterless constructor must dispose without throwing.
			new NormalScaleDisplayControl().Dispose();
			StartIndicator(m_container, m_server);
			// Resolves a display for scale 1, passing the constructor argument by name.
			NormalScaleDisplayControl display = m_container.Resolve<NormalScaleDisplayControl>(new System.Collections.Hashtable { { "scaleNumber", 1 } });
			Color colour = display.m_displayColor;
			display.Dispose();

			ISettingsManager settings = m_container.Resolve<ISettingsManager>();
			// Picks a colour unlike the current one, so a display still subscribed would change.
			settings.FormatSettings.DisplayColor = colour == Color.Lime ? "Red" : "Lime";
			// Raises the change event directly, as the settings manager does after a change.
			CallProtected(settings, typeof(SettingsManager), "OnSettingsChanged", EventArgs.Empty);
			Assert.Equal(colour, display.m_displayColor);
		}

		[Fact]
		public void DiagnosticAndIqubeLinesReachTheIndicator()
		{
			IIndicator indicator = StartIndicator(m_container, m_server);
			DiagnosticStateChangedEventArgs diagnostic = null;
			indicator.DiagnosticStateChanged += (sender, e) => diagnostic = e;
			// A line with no scale number is dropped; a cell given twice keeps its last value.
			m_server.Send("SCALE_DIAGNOSTIC_EVENT|x| |C|1!9?|1 2 4|", "IQUBE.SN= 00123 ", "IQUBE.VER=2.05",
				"SCALE_DIAGNOSTIC_EVENT|2| |C|1!1.5?3!-0.5?3!-0.25?|1 2 4|");
			WaitFor(() => diagnostic != null, "the diagnostic event");

			// The serial number was sent with spaces around it and comes back trimmed.
			Assert.Equal("00123", indicator.IqubeSerialNumber);
			Assert.Equal("2.05", indicator.IqubeVersion);
			Assert.Equal(new object[] { 2, " ", "C", "Cell Connection", "1 2 4" }, new object[] { diagnostic.ScaleNumber,
				diagnostic.PreviousDiagnosticState, diagnostic.NewDiagnosticState, diagnostic.NewDiagnosticStateReadable, diagnostic.AdditionalContextData });
			// Cell values come from the number!value? pairs of the last line.
			Assert.Equal(new Dictionary<int, double> { { 1, 1.5 }, { 3, -0.25 } }, diagnostic.CellValues);
		}
	}

	// Public calls that nothing in the program reaches yet.
	public class VirtuiCallsTests
	{
		[Fact]
		public void CryptographyRoundTripsAndHashesLikeTheUserFile()
		{
			const string text = "admin|Grüße 12.5 lb";
			// Two fresh instances with the same key encrypt and decrypt, so the result depends
			// only on key and text; the text holds non-ASCII characters and a pipe.
			string sealedText = new Cryptography("key").EncryptEncodeString(text);
			Assert.Equal(text, new Cryptography("key").DecodeDecryptString(sealedText));

			Cryptography crypto = new Cryptography("key");
			byte[] clear = { 0, 1, 2, 3, 250 };
			MemoryStream stream = new MemoryStream();
			using (var encrypting = crypto.WrapStreamForEncryption(stream))
				encrypting.Write(clear, 0, clear.Length);
			// Taken after the using ends, so whatever the wrapper writes when disposed is
			// included.
			byte[] encrypted = stream.ToArray();
			// Streaming and one-shot encryption must give the same bytes.
			Assert.Equal(crypto.Encrypt(clear), encrypted);
			Assert.Equal(clear, crypto.Decrypt(encrypted));
			byte[] read = new byte[16];
			// One Read into a 16 byte buffer returns all five clear bytes.
			Assert.Equal(clear.Length, crypto.WrapStreamForDecryption(new MemoryStream(encrypted)).Read(read, 0, read.Length));
			Assert.Equal(clear, read.Take(clear.Length));

			// SHA-256 of nothing, and the shipped admin password "admin".
			Assert.Equal("E3B0C44298FC1C149AFBF4C8996FB92427AE41E4649B934CA495991B7852B855", Cryptography.ComputeHash(""));
			// First user element of the users file next to the test binaries; its password
			// attribute holds the hash of the shipped admin password.
			XElement admin = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.xml")).Root.Element("user");
			Assert.Equal((string)admin.Attribute("password"), Cryptography.ComputeHash("admin"));

			// Callers on several threads at once get the same hashes as one by one.
			string[] hashes = new string[2000];
			// Parallel hashes are compared with sequential ones to show ComputeHash gives the same
			// result for concurrent callers.
			System.Threading.Tasks.Parallel.For(0, hashes.Length, i => hashes[i] = Cryptography.ComputeHash("admin" + i));
			Assert.Equal(Enumerable.Range(0, hashes.Length).Select(i => Cryptography.ComputeHash("admin" + i)), hashes);
		}

		[Fact]
		public void EdpEnumTextsAndTerminatorsAreLookedUp()
		{
			// In these calls FindEnumValue matches a text regardless of case and returns null for
			// a text no member carries, even a member's own name such as None.
			Assert.Equal("KEYED", EdpEnumAttribute.FromMember(TareFunctions.Keyed));
			Assert.Equal(TareFunctions.PushButton, EdpEnumAttribute.FindEnumValue("pbtare", typeof(TareFunctions)));
			Assert.Null(EdpEnumAttribute.FindEnumValue("None", typeof(TareFunctions)));
			Assert.Equal("No Tare", EdpEnumDescriptionAttribute.FromMember(TareFunctions.None));
			// The description attribute has its own texts, and LF is not one of them.
			Assert.Equal(EndOfLineTerminator.CRLF, EdpEnumDescriptionAttribute.FindEnumValue("cr/lf", typeof(EndOfLineTerminator)));
			Assert.Null(EdpEnumDescriptionAttribute.FindEnumValue("LF", typeof(EndOfLineTerminator)));
			// No enum type carries the attributes itself.
			Assert.Null(EdpEnumAttribute.FromType(TareFunctions.Keyed));
			Assert.Null(EdpEnumDescriptionAttribute.FromType(TareFunctions.Keyed));

			Assert.Equal("\r\n", SettingsManager.GetTerminatorString(EndOfLineTerminator.CRLF));
			Assert.Equal("\r", SettingsManager.GetTerminatorString(EndOfLineTerminator.CR));
		}

		/// <summary>
		/// Ignores incoming data, so the test sees only the link state.
		/// </summary>
		private class PeerConnection : Connection
		{
			public PeerConnection(CustomTcpClient client) : base(client, -1) { }
			protected override void HandleIncoming(byte[] incomingBuffer) { }
		}

		// A link whose peer has closed its side is closed and no longer alive.
		[Fact]
		public void ConnectionIsDeadOnceThePeerCloses()
		{
			// Port 0 lets the system pick a free port, read back through LocalEndpoint.
			CustomTcpListener listener = new CustomTcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				TcpClient peer = new TcpClient();
				peer.Connect((IPEndPoint)listener.LocalEndpoint);
				PeerConnection connection = new PeerConnection(listener.AcceptCustomTcpClient());
				Assert.True(connection.ConnectionAlive);
				peer.Close();
				// The peer's close is noticed asynchronously, so the state is polled.
				WaitFor(() => !connection.ConnectionAlive, "the link to close");
			}
			finally
			{
				listener.Stop();
			}
		}

		// Net of a gross reading without a readable tare, and gross of a net one, are the unreadable marker.
		[Fact]
		public void NetAndGrossWithoutAReadableTareAreTheMarker()
		{
			WeightSnapshot gross = new WeightSnapshot { DisplayWeight = "15.00", WeighMode = WeighMode.Gross };
			WeightSnapshot net = new WeightSnapshot { DisplayWeight = "12.50", TareDisplayWeight = "       ", WeighMode = WeighMode.Net };
			// Gross of a gross reading and net of a net reading are the displayed value itself.
			Assert.Equal(new[] { 15.00m, decimal.MinValue, decimal.MinValue, 12.50m }, new[] { gross.GrossWeight, gross.NetWeight, net.GrossWeight, net.NetWeight });
		}

		[Fact]
		public void DueDateIsTheDefault120WorkingDaysFromToday()
		{
			// A new file name each run, so no earlier settings are loaded.
			UserSettings settings = new UserSettings(new XmlPersistSettings(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config")));
			DateTime today = DateTime.Now.Date;
			settings.AdjustDueDate();

			// 120 days Monday to Friday are 24 weeks from a weekday; from a weekend they end on a Friday.
			int weekendOffset = today.DayOfWeek == DayOfWeek.Saturday ? 1 : today.DayOfWeek == DayOfWeek.Sunday ? 2 : 0;
			// Worked: from a Saturday the date is 24*7-1 = 167 days on, a Friday; from a Sunday
			// 166 days, also a Friday.
			Assert.Equal(today.AddDays(24 * 7 - weekendOffset), settings.NextCalibrationDate.Date);
		}

		[Fact]
		public void DiagnosticTextsFollowTheStateLayouts()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// Invariant culture so decimals format with a point, as the expected texts have.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			try
			{
				var cells = new Dictionary<int, double> { { 1, 1.5 }, { 2, -0.25 } };
				// Scale 1 going from no error to C, the cell connection state; the context holds
				// scale and cell groups separated by semicolons.
				var connection = new DiagnosticStateChangedEventArgs(1, "C", " ", cells, "1 2 4; 3 1");
				const string cellText = "Cell:1 Raw mV:1.500000\r\nCell:2 Raw mV:-0.250000\r\n";
				// Each group starts with a scale number followed by its cells, one line per cell
				// and a blank line after the group: 1 2 4 gives cells 2 and 4 on scale 1.
				const string connectionText = "Scale:1  Cell:2\r\nScale:1  Cell:4\r\n\r\nScale:3  Cell:1\r\n\r\n";
				Assert.Equal(cellText, connection.FormattedCellValues);
				Assert.Equal(connectionText, connection.FormattedAdditionalContextData);
				Assert.Equal("iQube2 Diagnostic Event Detected.\r\nScale: 1\r\nPrevious State: No Error\r\nNew State: Cell Connection\r\n" +
					"Cell Data\r\n---------\r\n" + cellText + "\r\nAdditional Data\r\n----------------\r\n" + connectionText, connection.ToString());

				// For state C, a context of OK means no connection problems.
				Assert.Equal("No cell connection problems.\r\n\r\n", new DiagnosticStateChangedEventArgs(1, "C", " ", cells, "OK").FormattedAdditionalContextData);
				// For state V the context gives scale, threshold and cell:mV pairs; the x between
				// the pairs does not appear in the output.
				Assert.Equal("Scale:1 Threshold:50\r\n----------------------------\r\nCell:1 mV:60\r\nCell:2 mV:70\r\n\r\n\r\n",
					new DiagnosticStateChangedEventArgs(1, "V", " ", cells, "1 50 1:60 x 2:70").FormattedAdditionalContextData);

				// Back to no error from V with no cells: the cell section is empty and the context
				// is not formatted at all.
				var cleared = new DiagnosticStateChangedEventArgs(4, " ", "V", new Dictionary<int, double>(), "1 50");
				Assert.Equal("iQube2 Diagnostic Event Detected.\r\nScale: 4\r\nPrevious State: Overloaded Cell\r\nNew State: No Error\r\n" +
					"Cell Data\r\n---------\r\n\r\nAdditional Data\r\n----------------\r\n", cleared.ToString());
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}
	}
}
