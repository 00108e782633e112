/*
 * Exercises the Windows Forms helpers through real controls: a command manager that runs one
 * handler for clicks on a strip item, a menu item and a toolbar button and enables them all on
 * idle, a view that builds its controller through a factory, a configuration form, a form position
 * manager, the XML user manager dialog and the splash screen. Each test builds real forms and
 * drives them with PerformClick, protected calls, timers and Application.DoEvents instead of user
 * input, so the tests need a desktop session. Modal dialogs are reached by a timer that finds them
 * once open, because PerformClick blocks until the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using EVTADOR.Security;
using EVTADOR.Windows.Forms;
using EVTADOR.Windows.Forms.CommandManagement;
using EVTADOR.Windows.Forms.MVC;
using EVTADOR.Windows.Forms.Security;
using Xunit;

namespace Tests
{
	public class FormsTests
	{
		/// <summary>
		/// Toolbar that exposes the protected OnButtonClick, since ToolBarButton has no
		/// PerformClick of its own; raising it follows the same path as a real click.
		/// </summary>
		private class ClickableToolBar : ToolBar
		{
			public void Click(ToolBarButton button) { OnButtonClick(new ToolBarButtonClickEventArgs(button)); }
		}

		[Fact]
		public void CommandRunsOnClickAndItsUpdateEnablesEveryInstance()
		{
			Form form = new Form();
			ToolStripMenuItem stripItem = new ToolStripMenuItem("Strip");
			MenuStrip strip = new MenuStrip();
			strip.Items.Add(stripItem);
			MenuItem menuItem = new MenuItem("Menu");
			form.Menu = new MainMenu(new[] { menuItem });
			ClickableToolBar toolBar = new ClickableToolBar();
			ToolBarButton button = new ToolBarButton("Button");
			toolBar.Buttons.Add(button);
			form.Controls.Add(toolBar);
			form.Controls.Add(strip);
			// The form is shown so the items belong to a live form; disposing it at the end is
			// what the last assertion relies on.
			form.Show();

			int runs = 0, updates = 0;
			bool enable = false;
			CommandManager manager = new CommandManager();
			// The execute handler counts runs; the update handler counts idle passes and copies
			// the enable flag into the command, which the manager is expected to push to every
			// instance.
			manager.Commands.Add(new Command("Run", (s, e) => runs++, (s, e) => { updates++; e.Command.Enabled = enable; }));
			// One instance list holds three different item types, and each must route its click to
			// the same execute handler.
			manager.Commands["Run"].CommandInstances.Add(new object[] { stripItem, menuItem, button });

			stripItem.PerformClick();
			menuItem.PerformClick();
			toolBar.Click(button);
			Assert.Equal(3, runs);

			// RaiseIdle stands in for an idle message loop; each call should run the update
			// handler once and apply Enabled to all three items.
			Application.RaiseIdle(EventArgs.Empty);
			Assert.False(stripItem.Enabled || menuItem.Enabled || button.Enabled);
			enable = true;
			Application.RaiseIdle(EventArgs.Empty);
			Assert.True(stripItem.Enabled && menuItem.Enabled && button.Enabled);

			// Once the form is gone its items are dropped and the update handler no longer runs.
			form.Dispose();
			// Reset after the dispose so only idle passes after the form is gone are counted.
			updates = 0;
			Application.RaiseIdle(EventArgs.Empty);
			Assert.Equal(0, updates);
		}

		/// <summary>
		/// Records the order of its four binding hooks; the last hook also records whether the view
		/// and models were already set when it ran.
		/// </summary>
		private class StepController : Controller
		{
			public readonly List<string> Steps = new List<string>();
			protected override void SetTypedModelReference() { Steps.Add("model"); }
			protected override void SetTypedViewReference() { Steps.Add("view"); }
			protected override void SetViewDataBindings() { Steps.Add("bindings"); }
			protected override void SetViewEventsReference() { Steps.Add("events:" + (ViewWin != null && Models != null)); }
		}

		private class StepFactory : ControllerFactory
		{
			/// <summary>
			/// A fixed array, so the test can check by reference that the controller receives
			/// exactly this instance.
			/// </summary>
			public readonly object[] Models = { "indicator", "settings" };
			public StepController Controller;
			/// <summary>
			/// Keeps the created controller so the test can inspect it after InitializeView.
			/// </summary>
			protected override Controller GetController() { return Controller = new StepController(); }
			protected override object[] GetModels() { return Models; }
		}

		private class StepView : ViewWin
		{
			public readonly StepFactory Factory = new StepFactory();
			protected override ControllerFactory GetControllerFactory() { return Factory; }
		}

		[Fact]
		public void InitializeViewBindsTheFactoryControllerInStepOrder()
		{
			using (StepView view = new StepView())
			{
				// Expected to ask the factory for a controller and models, attach the view, then
				// call the hooks model, view, bindings, events in that order.
				view.InitializeView();

				StepController controller = view.Factory.Controller;
				Assert.Same(view, controller.ViewWin);
				Assert.Same(view.Factory.Models, controller.Models);
				// events:True shows that the view and models were both assigned before the events
				// hook ran.
				Assert.Equal(new[] { "model", "view", "bindings", "events:True" }, controller.Steps);
			}
		}

		/// <summary>
		/// Registers two captioned panels under one category on Load; Valid decides the validation
		/// result and Saves counts save calls.
		/// </summary>
		private class TestConfigurationForm : ConfigurationFormBase
		{
			public readonly CaptionedPanel First = new CaptionedPanel();
			public readonly CaptionedPanel Second = new CaptionedPanel();
			public bool Valid;
			public int Saves;

			public TestConfigurationForm()
			{
				Controls.Add(First);
				Controls.Add(Second);
				Load += (s, e) =>
				{
					TreeNode node = AddCategoryNode("Category");
					AddConfigurationItemNode(node, "First", First);
					AddConfigurationItemNode(node, "Second", Second);
					// Must run after both nodes are added, so the first panel is shown and the
					// other hidden.
					ShowFirstConfigurationItem();
				};
			}

			protected override bool ValidateSettings() { return Valid; }
			protected override void SaveSettings() { Saves++; }
		}

		[Fact]
		public void ConfigurationFormShowsFirstItemAndSavesOnlyValidSettings()
		{
			using (TestConfigurationForm form = new TestConfigurationForm())
			{
				form.Show();
				Assert.True(form.First.Visible);
				Assert.False(form.Second.Visible);
				// The caption comes from the node text given to AddConfigurationItemNode.
				Assert.Equal("First", form.First.CaptionText);

				// Controls.Find searches nested controls by name, so this relies on the base form
				// naming its OK button okButton.
				Button ok = (Button)form.Controls.Find("okButton", true)[0];
				ok.PerformClick();
				// With Valid false the OK click neither saves nor closes the form.
				Assert.Equal(0, form.Saves);
				Assert.True(form.Visible);

				form.Valid = true;
				ok.PerformClick();
				Assert.Equal(1, form.Saves);
				// A valid OK saves once, sets DialogResult to OK and hides the form.
				Assert.Equal(DialogResult.OK, form.DialogResult);
				Assert.False(form.Visible);
			}
		}

		/// <summary>
		/// CenterScreen would place every new form in the middle, so the test shows the restored
		/// location wins over it.
		/// </summary>
		private class PositionedForm : Form
		{
			public PositionedForm() { StartPosition = FormStartPosition.CenterScreen; }
		}

		[Fact]
		public void RegisteredFormReopensWhereItWasClosed()
		{
			PositionedForm first = new PositionedForm();
			// GetInstance returns one shared manager; registering before Show lets it record the
			// location at Close and apply it to the next registered PositionedForm.
			FormPosManager.GetInstance().RegisterForm(first);
			first.Show();
			first.Location = new Point(123, 145);
			first.Close();

			using (PositionedForm second = new PositionedForm())
			{
				FormPosManager.GetInstance().RegisterForm(second);
				second.Show();
				Assert.Equal(new Point(123, 145), second.Location);
			}
		}

		private class TestRoles : IRoles
		{
			/// <summary>
			/// Roles the user manager form offers as checkboxes; FillUser picks entries by these
			/// exact texts.
			/// </summary>
			public string[] GetRoles() { return new[] { "Administrator", "Dealer", "User" }; }
		}

		/// <summary>
		/// Clicks the button and, once its modal dialog is up, lets the action work on that dialog.
		/// </summary>
		private static void ClickWithDialog(Form owner, string buttonName, Action<Form> onDialog)
		{
			// A WinForms timer ticks on the UI thread inside the modal loop that PerformClick
			// enters, so the tick can reach the dialog while the click is still blocked.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				// The most recently opened visible modal form other than the owner is taken as the
				// dialog.
				Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != owner && f.Visible && f.Modal);
				if (dialog != null)
				{
					// Stopped before acting so the action runs only once even if the dialog stays
					// open for several ticks.
					timer.Stop();
					onDialog(dialog);
				}
			};
			timer.Start();
			((Button)owner.Controls.Find(buttonName, true)[0]).PerformClick();
			// Reached only after the dialog has closed and PerformClick has returned.
			timer.Dispose();
		}

		/// <summary>
		/// Fills the user dialog by control name and presses its OK button; a null name leaves the
		/// name field as the change dialog set it.
		/// </summary>
		private static void FillUser(Form dialog, string name, string password, string role)
		{
			if (name != null) dialog.Controls.Find("userName", true)[0].Text = name;
			dialog.Controls.Find("password", true)[0].Text = password;
			dialog.Controls.Find("confirmPassword", true)[0].Text = password;
			CheckedListBox roles = (CheckedListBox)dialog.Controls.Find("roles", true)[0];
			// IndexOf gives -1 for a role not in the list, which SetItemChecked rejects, so role
			// must be one of the TestRoles texts.
			roles.SetItemChecked(roles.Items.IndexOf(role), true);
			((Button)dialog.Controls.Find("okButton", true)[0]).PerformClick();
		}

		[Fact]
		public void UserManagerFormAddsChangesAndRemovesUsersInTheFile()
		{
			// A fresh folder per run keeps the copied users file apart from other runs; finally
			// deletes it with its contents.
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string file = Path.Combine(folder, "users.xml");
			// The form edits only this copy of the shipped users file, found relative to the test
			// output folder.
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../VirtuiSetupCustomActions/users.xml"), file);
			// XMLLogon reads the file on its own, so each check proves the form wrote its change
			// to disk.
			XMLLogon logon = new XMLLogon();
			string[] roles;
			try
			{
				using (GenericXMLUserManagerForm form = new GenericXMLUserManagerForm(file, new TestRoles()))
				{
					form.Show();
					ListView users = (ListView)form.Controls.Find("users", true)[0];

					ClickWithDialog(form, "addButton", d => FillUser(d, "bob", "secret", "Dealer"));
					Assert.True(logon.Logon(file, "bob", "secret", out roles));
					Assert.Equal(new[] { "Dealer" }, roles);

					users.Items.Cast<ListViewItem>().Single(i => i.Text == "bob").Selected = true;
					// The name is left alone and User is checked; the roles asserted next are
					// Dealer and User, so the earlier role stays checked.
					ClickWithDialog(form, "changeButton", d => FillUser(d, null, "other", "User"));
					Assert.False(logon.Logon(file, "bob", "secret", out roles));
					Assert.True(logon.Logon(file, "bob", "other", out roles));
					Assert.Equal(new[] { "Dealer", "User" }, roles);

					users.Items.Cast<ListViewItem>().Single(i => i.Text == "bob").Selected = true;
					// Answering Yes to the confirmation must remove the user from both the file
					// and the list.
					ClickWithDialog(form, "removeButton", d => d.DialogResult = DialogResult.Yes);
					Assert.DoesNotContain("bob", new XMLLogonUserManager(file).GetUserList());
					Assert.DoesNotContain(users.Items.Cast<ListViewItem>(), i => i.Text == "bob");
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void SplashShowsStatusAndClosesByItselfAfterItsTime()
		{
			SplashForm splash = new SplashForm();
			Stopwatch watch = Stopwatch.StartNew();
			// The time argument 1 matches the lower bound of 900 ms asserted below; the status is
			// set after the splash is shown.
			SplashScreenController.Show(splash, 1);
			SplashScreenController.SetStatusMessage("Loading");

			// Pumps messages until the splash disposes itself, capped at 5 seconds so a splash
			// that never closes fails the test instead of hanging it.
			while (!splash.IsDisposed && watch.ElapsedMilliseconds < 5000)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}

			Assert.Equal("Loading", splash.Status);
			Assert.True(splash.IsDisposed);
			// The 900 ms floor allows for timer granularity while still showing the splash waited
			// about its second.
			Assert.InRange(watch.ElapsedMilliseconds, 900, 5000);
		}
	}
}
