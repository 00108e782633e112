/*
 * Exercises the small indicator view, as the program's container builds it, against a loopback
 * server: the weight, lamps and labels it shows, the commands its buttons and function keys send,
 * keyed tare through the keypad, the switch to the normal view, and minimize, drag and close. Each
 * test owns a fresh container and server. m_view holds whichever view Dispose must release. Input
 * is simulated by invoking the controls' protected On... methods through reflection rather than by
 * real clicks or keys.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Castle.Windsor;
using EVTADOR.VIRTUi;
using EVTADOR.VIRTUi.Scale;
using EVTADOR.VIRTUi.Settings;
using EVTADOR.VIRTUi.UI;
using EVTADOR.VIRTUi.UI.Normal;
using EVTADOR.VIRTUi.UI.Small;
using Xunit;
using static Tests.VirtuiTestSupport;

namespace Tests
{
	// The small view, its controller and the view switch as the program's container joins them.
	public class SmallViewTests : IDisposable
	{
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
		private readonly IWindsorContainer m_container = CreateContainer();
		private readonly LoopbackServer m_server = new LoopbackServer();
		/// <summary>
		/// Typed as Form so that it can hold the normal view after a switch.
		/// </summary>
		private Form m_view;

		public void Dispose()
		{
			m_view?.Dispose();
			m_container.Dispose();
			m_server.Dispose();
		}

		// Starts the indicator against the test server, then resolves and initializes a small view.
		private SmallIndicatorView NewView(bool startIndicator = true)
		{
			// NewView(false) lets one test build several views while starting the indicator only
			// once.
			if (startIndicator)
				StartIndicator(m_container, m_server);
			m_view = (Form)m_container.Resolve("SmallIndicatorView", typeof(IIndicatorView));
			((IIndicatorView)m_view).InitializeView();
			return (SmallIndicatorView)m_view;
		}

		private static T Field<T>(object target, string name) => (T)target.GetType().GetField(name, Private).GetValue(target);

		// Raises an event through its protected On... method, as a click, key or mouse action does.
		private static void Call(object target, string method, EventArgs e) =>
			target.GetType().GetMethod(method, Private, null, new[] { e.GetType() }, null).Invoke(target, new object[] { e });

		/// <summary>
		/// Call finds the On... method by the runtime type of the event data, so EventArgs selects
		/// OnClick(EventArgs) and KeyEventArgs selects OnKeyUp(KeyEventArgs).
		/// </summary>
		private static void Click(FrontPanelButton button) => Call(button, "OnClick", EventArgs.Empty);

		/// <summary>
		/// Left button, one click and no wheel movement, at client coordinates.
		/// </summary>
		private static void Mouse(Control control, string method, int x, int y) =>
			Call(control, method, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));

		[Fact]
		public void ShowsTheCurrentScalesWeightLampsAndLabels()
		{
			SmallIndicatorView view = NewView();
			view.Show();
			// The two assertions rely on this order: display, the gross, net, zero and motion
			// lamps, the primary and secondary units and lamps, the legal-for-trade label, the
			// title and the three capacity labels.
			Func<object[]> state = () => new object[] { Field<Label>(view, "Display").Text, view.grossIndicator.State, view.netIndicator.State,
				view.zeroIndicator.State, view.motionIndicator.State, view.primaryUnitsLabel.Text, view.primaryIndicator.State,
				view.secondaryUnitsLabel.Text, view.secondaryIndicator.State, view.legalForTradeLabel.Visible, view.Text,
				view.capacityLabel.Text, Field<Control>(view, "clcLabel").Text, Field<Control>(view, "secCapLabel").Text };
			m_server.Send("ENABLED_SCALES=1|2|", "CAPACITY=1|3000 x 0.5 lb|1|2|Scale One|Both", "\u00021    0.00   2.50LNZ 0");
			// The title is the last thing checked; note its trailing space.
			WaitFor(() => view.Text == "Scale One: 0.00 lb ", "the weight");
			// After the first weight: 0.00 with the net and zero lamps lit, lb as the lit primary
			// unit, kg unlit, the legal-for-trade label hidden, and the capacity labels from the
			// CAPACITY message.
			Assert.Equal(new object[] { "0.00", false, true, true, false, "lb", true, "kg", false, false, "Scale One: 0.00 lb ",
				"3000 x 0.5 lb", "CLC 1", "sec. C 2" }, state());
			// An emulated overload in kg; the scale passes one weight per 200 ms.
			Thread.Sleep(250);
			m_server.Send("\u00021   99.00   0.00KgO 0");
			WaitFor(() => view.Text == "Overload", "the overload");
			// The overload shows as text with the gross and motion lamps lit, kg lit instead of
			// lb, and the legal-for-trade label visible; the capacity labels are unchanged.
			Assert.Equal(new object[] { "Overload", true, false, false, true, "lb", false, "kg", true, true, "Overload",
				"3000 x 0.5 lb", "CLC 1", "sec. C 2" }, state());
		}

		[Fact]
		public void ButtonsAndFunctionKeysSendTheirCommandsAfterTheEnabledScalesArrive()
		{
			SmallIndicatorView view = NewView();
			bool received = false;
			// Subscribed before the message is sent, so the event cannot be missed.
			m_container.Resolve<IIndicator>().EnabledScalesReceived += (sender, e) => received = true;
			m_server.Send("ENABLED_SCALES=1|2|");
			WaitFor(() => received, "the enabled scales");
			FrontPanelButton[] buttons = { view.ZeroButton, view.GrossNetButton, view.TareButton, view.UnitsButton, view.PrintButton };
			string[] commands = { "SC1.ZERO", "SC1.GROSSNET", "SC1.TARE", "SC1.UNITS", "KPRINT" };
			// Button i pairs with key F5+i, F5 to F9; each command must arrive once for the click
			// and once again for the key.
			for (int i = 0; i < buttons.Length; i++)
			{
				Click(buttons[i]);
				Assert.Equal(commands[i], m_server.ReadCommand());
				Call(view, "OnKeyUp", new KeyEventArgs(Keys.F5 + i));
				Assert.Equal(commands[i], m_server.ReadCommand());
			}
		}

		[Fact]
		public void KeyedTareSendsTheKeypadValueOrClearAndNothingOnCancel()
		{
			SmallIndicatorView view = NewView();
			view.Show();
			// Cast to ScaleController to read TareFunction.
			ScaleController scale = (ScaleController)m_container.Resolve<IIndicator>().Scales[0];
			m_server.Send("CAPACITY=1|3000 x 0.5 lb|1|2|Scale One|Keyed", "\u00021   12.50   2.50LNS 0");
			// The tare button opens the keypad only when the scale has a weight and a keyed tare,
			// so both are awaited.
			WaitFor(() => scale.Snapshot != null && scale.TareFunction == TareFunctions.Keyed, "a keyed scale");
			// Presses the keys, once, on the keypad the view opens.
			string[] keys = null;
			// Runs on every idle. Interlocked.Exchange takes the keys and leaves null, so they are
			// pressed on one visible keypad only once.
			EventHandler answer = (sender, e) =>
			{
				Keypad pad = Application.OpenForms.OfType<Keypad>().FirstOrDefault(p => p.Visible);
				foreach (string key in (pad == null ? null : Interlocked.Exchange(ref keys, null)) ?? new string[0])
					pad.Controls.OfType<Button>().First(b => b.Text == key).PerformClick();
			};
			Application.Idle += answer;
			// 3, 5, OK sends SC1.SETTARE=35; Clear Tare sends SC1.CLRTAR; 9 then Cancel sends
			// nothing.
			foreach (var (pressed, command) in new[] { (new[] { "3", "5", "OK" }, "SC1.SETTARE=35"), (new[] { "Clear Tare" }, "SC1.CLRTAR"),
				(new[] { "9", "Cancel" }, null) })
			{
				keys = pressed;
				Click(view.TareButton);
				// Nothing is read for Cancel; the zero command read afterwards shows that Cancel
				// queued no command before it.
				Assert.Equal(command, command == null ? null : m_server.ReadCommand());
			}
			Application.Idle -= answer;
			Click(view.ZeroButton);
			Assert.Equal("SC1.ZERO", m_server.ReadCommand());
		}

		[Fact]
		public void SwitchViewPutsAWorkingNormalViewInItsPlace()
		{
			SmallIndicatorView small = NewView();
			// The manager is resolved with the small view as its initial view.
			MainViewManager manager = m_container.Resolve<MainViewManager>(new Hashtable { { "initialView", small } });
			// The switch button finds the manager through this private static field on App, so it
			// is set before the click and cleared at the end.
			FieldInfo current = typeof(App).GetField("m_mainFormManager", Private);
			current.SetValue(null, manager);
			Click(small.SwitchViewButton);
			NormalIndicatorView normal = Assert.IsType<NormalIndicatorView>(manager.CurrentView);
			// The small view is already disposed, so Dispose now releases the normal view.
			m_view = normal;
			Assert.True(small.IsDisposed);
			m_server.Send("CAPACITY=1|3000 x 0.5 lb|1|2|Scale One|Both", "\u00021   12.50   2.50LNS 0");
			WaitFor(() => normal.Text == "Scale One: 12.50 lb ", "the weight in the normal view");
			Call(normal, "OnKeyUp", new KeyEventArgs(Keys.F5));
			Assert.Equal("SC1.ZERO", m_server.ReadCommand());
			// Closing the last view would end the application, as it does in the program.
			SetField(manager, "m_exitAppOnClose", false);
			current.SetValue(null, null);
		}

		[Fact]
		public void MinimizeFollowsTheSettingsTheTitleBarDragsAndCloseCloses()
		{
			StartIndicator(m_container, m_server);
			ApplicationSettings settings = m_container.Resolve<ApplicationSettings>();
			// Three cases: minimize not allowed leaves the window normal and in the taskbar;
			// allowed without tray minimizes it; allowed with tray keeps the state Normal and
			// takes the window off the taskbar.
			foreach (var (allow, tray, state, inTaskbar) in new[] { (false, false, FormWindowState.Normal, true),
				(true, false, FormWindowState.Minimized, true), (true, true, FormWindowState.Normal, false) })
			{
				settings.AllowMinimize = allow;
				settings.MinimizeToTray = tray;
				// The indicator is already started; each view is disposed at the end of its case.
				SmallIndicatorView view = NewView(false);
				Click(view.MinimizeButton);
				Assert.Equal((state, inTaskbar), (view.WindowState, view.ShowInTaskbar));
				view.Dispose();
			}
			SmallIndicatorView dragged = NewView(false);
			dragged.Location = new Point(100, 50);
			// Pressing at (10, 5) and moving to (30, 8) shifts the window by (20, 3), from (100,
			// 50) to (120, 53).
			Mouse(dragged.titleBar, "OnMouseDown", 10, 5);
			Mouse(dragged.titleBar, "OnMouseMove", 30, 8);
			Mouse(dragged.titleBar, "OnMouseUp", 30, 8);
			Assert.Equal(new Point(120, 53), dragged.Location);
			bool closed = false;
			dragged.Show();
			((IIndicatorView)dragged).Closed += (sender, e) => closed = true;
			// A press and release on the close button's spot; nothing stretched by the font lies over it.
			Assert.Null(dragged.GetChildAtPoint(new Point(485, 19)));
			// The press and release go to the form itself, since no child control lies at that
			// point.
			Mouse(dragged, "OnMouseDown", 485, 19);
			Mouse(dragged, "OnMouseUp", 485, 19);
			Assert.True(closed);
		}
	}
}
