/*
 * Drives the normal indicator view's menu commands through real clicks on a container-built view
 * joined to a loopback server. A timer answers each modal dialog so the modal loops return. Each
 * test gets its own container, server and view as fields. Dispose tears these down and then writes
 * back every file captured by Keep, so a test that saves users.xml or the configuration file must
 * call Keep before it changes anything. ShowView must run before LogOn, EnabledAfterIdle or any
 * menu click, since they all read m_view. Dialogs takes the click that opens the first dialog and
 * an ordered list of typed answers, and it fails on extra, missing or failing dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Castle.Windsor;
using EVTADOR.Security;
using EVTADOR.Settings;
using EVTADOR.VIRTUi;
using EVTADOR.VIRTUi.Properties;
using EVTADOR.VIRTUi.UI;
using EVTADOR.VIRTUi.UI.Configuration;
using EVTADOR.VIRTUi.UI.Normal;
using EVTADOR.Windows.Forms;
using EVTADOR.Windows.Forms.Security;
using Xunit;
using static Tests.VirtuiTestSupport;

namespace Tests
{
	// The normal view's menu commands and their dialogs, clicked as a user does, with the parts the container joins.
	public class MenuTests : IDisposable
	{
		/// <summary>
		/// Reaches private and protected members, static or instance, for the reflection helpers
		/// that read form fields and invoke private methods.
		/// </summary>
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
		/// <summary>
		/// The user store beside the test binaries, which the user manager test saves and then
		/// rereads through XMLLogonUserManager.
		/// </summary>
		private static readonly string UserFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.xml");
		/// <summary>
		/// The running domain's configuration file; the settings tests write it, and a second
		/// domain is created over the same path.
		/// </summary>
		private static readonly string ConfigFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
		private readonly IWindsorContainer m_container = CreateContainer();
		private readonly LoopbackServer m_server = new LoopbackServer();
		/// <summary>
		/// Maps a path to its bytes at the time of Keep. A second Keep of the same path overwrites
		/// the entry with the current content, so the first call must come before any change.
		/// </summary>
		private readonly Dictionary<string, byte[]> m_kept = new Dictionary<string, byte[]>();
		private NormalIndicatorView m_view;

		public void Dispose()
		{
			// Null when the test never called ShowView; the view goes before the container that
			// built it.
			m_view?.Dispose();
			m_container.Dispose();
			m_server.Dispose();
			// Restoring comes after the container and server are disposed, so these bytes are the
			// last write this class makes to each file.
			foreach (var file in m_kept)
				File.WriteAllBytes(file.Key, file.Value);
		}

		// The file is put back as it is now when the test ends.
		private void Keep(string file) => m_kept[file] = File.ReadAllBytes(file);
		/// <summary>
		/// Resolved on each use rather than cached in a field.
		/// </summary>
		private ISecurityManager Security => m_container.Resolve<ISecurityManager>();

		// Starts the indicator against the test server, shows the normal view and, if asked, logs the administrator on.
		private NormalIndicatorView ShowView(bool admin = false)
		{
			StartIndicator(m_container, m_server);
			// Resolved by its component name as IIndicatorView and kept in m_view, so Dispose
			// releases it and the helpers reach its menu items.
			m_view = (NormalIndicatorView)m_container.Resolve("NormalIndicatorView", typeof(IIndicatorView));
			// InitializeView runs before Show.
			m_view.InitializeView();
			m_view.Show();
			if (admin)
				LogOn("admin", "admin");
			return m_view;
		}

		// Application Configuration, Communications, Display Configuration, User Manager after the idle command update.
		private bool[] EnabledAfterIdle()
		{
			// Raising Idle makes the view run its idle command update; without it, Enabled would
			// still hold the values from before the last logon or logoff.
			Application.RaiseIdle(EventArgs.Empty);
			return new[] { m_view.applicationConfigurationToolStripMenuItem, m_view.communicationsToolStripMenuItem,
				m_view.displayConfigurationToolStripMenuItem, m_view.userManagerToolStripMenuItem }.Select(item => item.Enabled).ToArray();
		}

		/// <summary>
		/// Pairs a form type with a typed answer. The cast cannot fail, because Dialogs calls the
		/// answer only for a form that IsInstanceOfType accepts.
		/// </summary>
		private static (Type, Action<Form>) On<T>(Action<T> act) where T : Form => (typeof(T), f => act((T)f));

		// Runs the action while a timer answers each modal dialog that comes up with the next step (posted: a step may open
		// a dialog). A dialog beyond the steps, a failed step or the timeout closes the dialogs (nothing hangs) and fails.
		private static void Dialogs(Action open, params (Type Form, Action<Form> Act)[] steps)
		{
			// next indexes the step to use next. last is the dialog already answered, so a dialog
			// still open on later ticks is neither answered twice nor reported as unexpected.
			// failure keeps only the first error.
			int next = 0;
			Form last = null;
			Exception failure = null;
			Stopwatch watch = Stopwatch.StartNew();
			// A Windows Forms timer ticks on the UI thread, so it keeps firing inside the modal
			// loop that open enters, every 50 ms.
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
			{
				timer.Tick += (s, e) =>
				{
					// The last visible modal form in OpenForms is taken as the dialog on top.
					Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
					// A new dialog after all steps are used up is an error; its title and any
					// message box text go into the message.
					if (top != null && top != last && next == steps.Length)
						failure = failure ?? new Exception("Unexpected dialog " + top.Text + " " + MessageText(top));
					// After a failure or twice Timeout, every tick closes the top dialog, so each
					// nested modal loop unwinds and open returns. A new dialog of the wrong type
					// is left open until then.
					if (failure != null || watch.ElapsedMilliseconds > 2 * Timeout)
						top?.Close();
					else if (top != null && top != last && steps[next].Form.IsInstanceOfType(top))
					{
						// The step is consumed and last is set before the answer runs. BeginInvoke
						// posts the answer so this tick returns first; an answer that opens
						// another dialog then blocks in its own modal loop while the timer keeps
						// answering.
						Action<Form> act = steps[next++].Act;
						last = top;
						// The exception is caught inside the posted call and kept, so it can be
						// rethrown on the test's call after open returns.
						top.BeginInvoke((Action)(() => { try { act(top); } catch (Exception ex) { failure = failure ?? ex; } }));
					}
				};
				// Started before open, because open blocks until its dialogs close.
				timer.Start();
				open();
			}
			// Rethrowing through ExceptionDispatchInfo keeps the stack trace of the failing
			// answer.
			if (failure != null)
				ExceptionDispatchInfo.Capture(failure).Throw();
			// Catches dialogs that never came up; for example, three steps with only two dialogs
			// shown report "Only 2 of 3".
			Assert.True(next == steps.Length, "Only " + next + " of " + steps.Length + " dialogs came up");
		}

		/// <summary>
		/// Searches nested controls too; Single throws when no control, or more than one, has the
		/// name.
		/// </summary>
		private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();
		private static void Click(Form form, string button) => Find<Button>(form, button).PerformClick();
		private static T Field<T>(object target, string name) => (T)target.GetType().GetField(name, Private).GetValue(target);

		// The text of a message box (Mono's MessageBoxForm keeps it in this field).
		private static string MessageText(Form box) => box.GetType().GetField("msgbox_text", Private)?.GetValue(box) as string;

		/// <summary>
		/// Answers whatever dialog comes next by recording its text and closing it; a form without
		/// the text field records null.
		/// </summary>
		private static (Type, Action<Form>) Message(List<string> shown) => On<Form>(box => { shown.Add(MessageText(box)); box.Close(); });

		// Logs on through the menu (answering any further dialogs); the idle update then enables what the user may use.
		private void LogOn(string user, string password, params (Type, Action<Form>)[] more)
		{
			// The logon dialog is always the first step, and the extra steps follow it in order,
			// for example the message box a wrong password brings up.
			Dialogs(m_view.loginToolStripMenuItem.PerformClick, new[] { On<LogonForm>(form =>
			{
				Find<TextBox>(form, "userName").Text = user;
				Find<TextBox>(form, "password").Text = password;
				Click(form, "okButton");
			}) }.Concat(more).ToArray());
			// Raised after Dialogs returns, so the logon has completed before the idle update
			// runs.
			Application.RaiseIdle(EventArgs.Empty);
		}

		[Fact]
		public void LoginEnablesTheSettingsAndUserManagerAWrongPasswordIsRefusedLogoffDisables()
		{
			ShowView();
			// Before any logon, the four commands are disabled.
			Assert.Equal(new[] { false, false, false, false }, EnabledAfterIdle());

			List<string> shown = new List<string>();
			// A wrong password brings up exactly one message box; Message records its text, and
			// the logon state stays off.
			LogOn("admin", "wrong", Message(shown));
			Assert.Equal(new[] { "Invalid User Credentials" }, shown);
			Assert.False(Security.IsLoggedIn);
			Assert.Equal(new[] { false, false, false, false }, EnabledAfterIdle());

			LogOn("admin", "admin");
			Assert.True(Security.IsLoggedIn);
			// The status image is set on logon and cleared again on logoff.
			Assert.NotNull(m_view.logonStatus.Image);
			Assert.Equal(new[] { true, true, true, true }, EnabledAfterIdle());

			// Logoff opens no dialog, so it needs no Dialogs call.
			m_view.logoffToolStripMenuItem.PerformClick();
			Assert.False(Security.IsLoggedIn);
			Assert.Null(m_view.logonStatus.Image);
			Assert.Equal(new[] { false, false, false, false }, EnabledAfterIdle());
		}

		[Fact]
		public void UserManagerAddsADealerAndThePermissionsManagerDecidesWhatTheDealerReaches()
		{
			// Kept before ShowView, because the user manager saves the new user and the permission
			// change to this file.
			Keep(UserFile);
			ShowView(true);
			string listed = null;
			// Finds the row tagged A2 in the permissions list. It is used twice: to select the row
			// before editing, and to read its second column after saving.
			Func<Form, ListViewItem> a2 = form => Find<ListView>(form, "rolesList").Items.Cast<ListViewItem>().Single(i => (string)i.Tag == "A2");
			// The user manager form comes up again as a new step each time a child dialog closes,
			// because it is a different form from last at that point.
			Dialogs(m_view.userManagerToolStripMenuItem.PerformClick,
				On<GenericXMLUserManagerForm>(form => Click(form, "addButton")),
				On<UserEditForm>(form =>
				{
					Find<TextBox>(form, "userName").Text = "dealer";
					Find<TextBox>(form, "password").Text = Find<TextBox>(form, "confirmPassword").Text = "pass";
					Find<CheckedListBox>(form, "roles").SetItemChecked(1, true);
					Click(form, "okButton");
				}),
				On<GenericXMLUserManagerForm>(form => Click(form, "rolePermissionsButton")),
				On<PermissionsManagerForm>(form =>
				{
					a2(form).Selected = true;
					// The permissions manager's menu item is reached through its private field;
					// clicking it opens the edit form for the selected resource.
					Field<MenuItem>(form, "mnuAllowedRoles").PerformClick();
				}),
				// Administrator cannot be cleared; Dealer is taken off Display Configuration (A2), User put on.
				On<EditPermissionForm>(form =>
				{
					CheckedListBox roles = Find<CheckedListBox>(form, "allowedRoles");
					roles.SetItemChecked(0, false);
					roles.SetItemChecked(1, false);
					roles.SetItemChecked(2, true);
					Click(form, "saveButton");
				}),
				On<PermissionsManagerForm>(form => { listed = a2(form).SubItems[1].Text; form.Close(); }),
				On<GenericXMLUserManagerForm>(form => Click(form, "closeButton")));

			Assert.Equal("Administrator,User", listed);
			string name;
			// A fresh XMLLogonUserManager reads the file again, which shows the change was saved
			// rather than only listed.
			Assert.Equal(new[] { "Administrator", "User" }, new XMLLogonUserManager(UserFile).GetRolesForResource("A2", out name));
			m_view.logoffToolStripMenuItem.PerformClick();
			LogOn("dealer", "pass");
			// The dealer reaches A1 and S1 but no longer A2.
			Assert.Equal(new[] { true, false, true }, new[] { "A1", "A2", "S1" }.Select(Security.IsResourceAllowed));
			// For the dealer, application configuration and communications are enabled, while
			// display configuration (A2) and the user manager are not.
			Assert.Equal(new[] { true, true, false, false }, EnabledAfterIdle());
		}

		[Fact]
		public void ApplicationConfigurationSavesTheWindowOptionsAndStartViewForTheNextStart()
		{
			Keep(ConfigFile);
			ShowView(true);
			List<string> shown = new List<string>();
			Dialogs(m_view.applicationConfigurationToolStripMenuItem.PerformClick,
				On<ApplicationSettingsConfigurationForm>(form =>
				{
					// The chained assignment sets both boxes to the same value.
					Find<CheckBox>(form, "topMostCheck").Checked = Find<CheckBox>(form, "titleWeightCheck").Checked = false;
					Find<CheckBox>(form, "allowMinimizeCheck").Checked = Find<CheckBox>(form, "minimizeToTrayCheck").Checked = true;
					Find<CheckBox>(form, "startSmallView").Checked = true;
					Click(form, "saveButton");
				}),
				Message(shown));
			// Saving shows the restart notice as the only message.
			Assert.Equal(new[] { Resources.PleaseRestartTheApplicationToApplyYourChanges }, shown);

			// The next start, in a domain of its own, reads the file afresh.
			AppDomain next = AppDomain.CreateDomain("Next", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = ConfigFile });
			// The callback captures no locals, and its result returns as a plain string through
			// the domain's data.
			next.DoCallBack(() =>
			{
				using (IWindsorContainer container = CreateContainer())
				{
					container.Resolve<IIndicator>(new Hashtable { { "autoStart", false } });
					// GetInitialView is a private static method on App, called through reflection
					// to get the view a start would open.
					using (Form start = (Form)typeof(App).GetMethod("GetInitialView", Private).Invoke(null, null))
					using (Form normal = (Form)container.Resolve("NormalIndicatorView", typeof(IIndicatorView)))
						AppDomain.CurrentDomain.SetData("start", string.Join(" ", "TopMost TitleWeight MinimizeBox MinimizeToTray StartupView".Split()
							.Select(key => ConfigurationManager.AppSettings[key])) + " " + start.GetType().Name + " " + normal.TopMost + " " + normal.MinimizeBox);
				}
			});
			// Traced: TopMost False, TitleWeight False, MinimizeBox True, MinimizeToTray True,
			// StartupView 1, then the start view SmallIndicatorView, and a normal view with
			// TopMost False and MinimizeBox True.
			Assert.Equal("False False True True 1 SmallIndicatorView False True", next.GetData("start"));
			AppDomain.Unload(next);

			// Restore Defaults shows the defaults; Cancel then leaves the file as it was.
			byte[] saved = File.ReadAllBytes(ConfigFile);
			// Filled inside the answer, between Restore Defaults and Cancel.
			bool[] defaults = null;
			Dialogs(m_view.applicationConfigurationToolStripMenuItem.PerformClick, On<ApplicationSettingsConfigurationForm>(form =>
			{
				Click(form, "restoreDefaultsButton");
				defaults = "topMostCheck titleWeightCheck allowMinimizeCheck minimizeToTrayCheck startSmallView".Split().Select(box => Find<CheckBox>(form, box).Checked).ToArray();
				Click(form, "cancelButton");
			}));
			// The defaults are top-most and title weight on, and minimize, tray and small start
			// view off.
			Assert.Equal(new[] { true, true, false, false, false }, defaults);
			// Compared with the bytes read after the first save, so any write by Cancel would
			// show.
			Assert.Equal(saved, File.ReadAllBytes(ConfigFile));
		}

		// "Start minimized" left ticked while minimizing is not allowed does not count, so the small start view stays.
		[Fact]
		public void SmallStartViewIsKeptWhenTheGreyedStartMinimizedIsTicked()
		{
			Keep(ConfigFile);
			ShowView(true);
			Dialogs(m_view.applicationConfigurationToolStripMenuItem.PerformClick,
				On<ApplicationSettingsConfigurationForm>(form =>
				{
					// Allow minimize is ticked first so that start minimized can be ticked;
					// clearing allow minimize afterwards leaves start minimized ticked but greyed.
					Find<CheckBox>(form, "allowMinimizeCheck").Checked = Find<CheckBox>(form, "startMinimizedCheck").Checked = true;
					Find<CheckBox>(form, "allowMinimizeCheck").Checked = false;
					Find<CheckBox>(form, "startSmallView").Checked = true;
					Click(form, "saveButton");
				}),
				Message(new List<string>()));
			// StartupView stays "1", the small view; Message answers the restart notice.
			Assert.Equal("1", new XmlPersistSettings(ConfigFile).GetSetting("appSettings", "StartupView", null));
		}

		// Stored settings with the tray option on open with "start minimized" greyed: the two exclude each other.
		[Fact]
		public void StoredTrayOptionGreysStartMinimized()
		{
			ShowView(true);
			// Set in memory before the dialog opens, with no file written, so nothing needs Keep.
			EVTADOR.VIRTUi.Settings.ApplicationSettings settings = m_container.Resolve<EVTADOR.VIRTUi.Settings.ApplicationSettings>();
			settings.AllowMinimize = settings.MinimizeToTray = true;
			settings.StartupView = 1;
			// Starts true, so the assertion fails if the answer never read the box.
			bool enabled = true;
			Dialogs(m_view.applicationConfigurationToolStripMenuItem.PerformClick, On<ApplicationSettingsConfigurationForm>(form =>
			{
				enabled = Find<CheckBox>(form, "startMinimizedCheck").Enabled;
				Click(form, "cancelButton");
			}));
			Assert.False(enabled);
		}

		[Fact]
		public void CommunicationsRefusesBadPortsAndSavesAChangeThatReconnectsWithOneNotice()
		{
			Keep(ConfigFile);
			ShowView(true);
			List<string> errors = new List<string>(), shown = new List<string>();
			string printer = null;
			// A visit left with Cancel leaves no notice behind for the next change.
			Dialogs(m_view.communicationsToolStripMenuItem.PerformClick, On<CommunicationsSettingsForm>(form => Click(form, "cancelButton")));
			Dialogs(m_view.communicationsToolStripMenuItem.PerformClick,
				On<CommunicationsSettingsForm>(form =>
				{
					TextBox port = Find<TextBox>(form, "serverPort");
					// An empty port, 0 and 65536 are each refused: after OK the form stays visible
					// and the error provider holds the message.
					foreach (string bad in new[] { "", "0", "65536" })
					{
						port.Text = bad;
						Click(form, "okButton");
						errors.Add(form.Visible + " " + Field<ErrorProvider>(form, "errorProvider").GetError(port));
					}
					port.Text = "20400";
					Find<TextBox>(form, "serverAddress").Text = "localhost";
					ComboBox printers = Find<ComboBox>(form, "windowsTicketPrinter");
					// The printer list holds the installed printers in the same order.
					Assert.Equal(System.Drawing.Printing.PrinterSettings.InstalledPrinters.Cast<string>(), printers.Items.Cast<string>());
					// The last printer is chosen and its text kept to check against the saved
					// file.
					printers.SelectedIndex = printers.Items.Count - 1;
					printer = printers.Text;
					Click(form, "okButton");
				}),
				Message(shown));

			// One entry per bad port, each "True" followed by the range message.
			Assert.Equal(Enumerable.Repeat("True " + Resources.PleaseEnterAValueBetween1And65535, 3), errors);
			Assert.Equal(new[] { Resources.YouMustRestartVIRTUiBeforeYourNewSettingWillTakeEffect }, shown);
			IPersistSettings file = new XmlPersistSettings(ConfigFile);
			// Address, port and printer are saved under the "Remote UI Server" section.
			Assert.Equal(new[] { "localhost", "20400", printer },
				new[] { "Address", "Port", "PrinterName" }.Select(key => file.GetSetting("Remote UI Server", key, null)));
			// The link reread its settings to connect again (the address comes from the command line when one is given).
			Assert.Equal(20400, Field<int>(m_container.Resolve<IIndicator>().Communications, "m_port"));
		}

		[Fact]
		public void DisplayConfigurationRecoloursAtOnceAndAClearedZeroBoxSilencesZero()
		{
			// Kept because the colour and zero key settings are saved to the file.
			Keep(ConfigFile);
			NormalIndicatorView view = ShowView(true);
			// After the enabled-scales message, the view builds a scale display control, which the
			// test waits for.
			m_server.Send("ENABLED_SCALES=1|");
			WaitFor(() => view.mainDrawingSurface.Controls.OfType<NormalScaleDisplayControl>().Any(), "the scale display");
			Dialogs(view.displayConfigurationToolStripMenuItem.PerformClick, On<DisplaySettingsForm>(form =>
			{
				ComboBox colours = Find<ComboBox>(form, "FontColor");
				// The colour is picked by its exact text in the list.
				colours.SelectedIndex = colours.FindStringExact("Lime");
				Find<CheckBox>(form, "zeroKeyEnable").Checked = false;
				Click(form, "okButton");
			}));

			// The control already shows the new colour, with no restart.
			Assert.Equal(Color.Lime, view.mainDrawingSurface.Controls.OfType<NormalScaleDisplayControl>().Single().m_displayColor);
			Assert.Equal("Lime", new XmlPersistSettings(ConfigFile).GetSetting("Indicator", "DisplayColor", null));
			// Invokes a protected handler by name with the given event data.
			Action<object, string, EventArgs> raise = (target, method, e) => target.GetType().GetMethod(method, Private).Invoke(target, new object[] { e });
			// Zero is tried from the button and from F5 before gross/net. Since ReadCommand
			// returns the next command sent, getting SC1.GROSSNET first shows that neither zero
			// action sent anything.
			raise(view.ZeroButton, "OnClick", EventArgs.Empty);
			raise(view, "OnKeyUp", new KeyEventArgs(Keys.F5));
			raise(view.GrossNetButton, "OnClick", EventArgs.Empty);
			Assert.Equal("SC1.GROSSNET", m_server.ReadCommand());
		}

		[Fact]
		public void CopyPutsTheCurrentWeightAndUnitOnTheClipboard()
		{
			ShowView();
			m_server.Send("\u00021   12.50   2.50LNS 0");
			// Waits until the first scale holds a snapshot of the weight, before copying.
			WaitFor(() => m_container.Resolve<IIndicator>().Scales[0].Snapshot != null, "the weight");
			m_view.copyToolStripMenuItem.PerformClick();
			// Copy writes the weight and its unit as one line of text.
			Assert.Equal("12.50 lb", Clipboard.GetText());
		}

		[Fact]
		public void AboutShowsTheNameVersionAndNtepText()
		{
			ShowView();
			string[] shown = null;
			Dialogs(m_view.aboutToolStripMenuItem.PerformClick, On<AboutForm>(form =>
			{
				// Reads the four texts, then closes the dialog so Dialogs returns.
				shown = new[] { form.Title, form.ApplicationName, form.ApplicationVersion, form.SecondaryInfo };
				form.Close();
			}));
			Assert.Equal(new[] { Resources.AboutVIRTUi, Resources.VIRTUi, Application.ProductVersion, Resources.NTEPCCNumber }, shown);
		}

		// Process.Start looks beside the program (the xunit runner here), so the argument is made as
		// LaunchVirtuiConfiguration makes it, from the principal a logon through the menu left.
		[Fact]
		public void VirtuiConfigurationStandInReceivesTheLoggedOnUser()
		{
			ShowView(true);
			// The principal is serialized into a stream wrapped for encryption; the using ends
			// before ToArray, so the wrapping stream is disposed before the bytes are taken.
			MemoryStream msp = new MemoryStream();
			using (var cs = new Cryptography("CONFIGURATION_LAUNCH_KEY_PLACEHOLDER").WrapStreamForEncryption(msp))
				new BinaryFormatter().Serialize(cs, Security.CurrentPrincipal);
			// Resolved from the test's base directory four levels up to the application's build
			// output.
			string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../EVTADOR.VIRTUi/bin/Debug/net48/virtuiconfiguration.exe"));
			// Started through mono with the quoted program path and the Base64 bytes as the only
			// argument; standard output is redirected so it can be read.
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + Convert.ToBase64String(msp.ToArray())) { UseShellExecute = false, RedirectStandardOutput = true };
			using (Process process = Process.Start(start))
			{
				Assert.True(process.WaitForExit(Timeout), "the stand-in did not end");
				// The child prints the user name from the principal; an administrator logon gives
				// "admin".
				Assert.Equal("admin", process.StandardOutput.ReadToEnd().Trim());
			}
		}

		[Fact]
		public void ExitClosesTheView()
		{
			ShowView();
			m_view.exitToolStripMenuItem.PerformClick();
			// Exit disposes the view rather than only hiding it.
			Assert.True(m_view.IsDisposed);
		}
	}
}
