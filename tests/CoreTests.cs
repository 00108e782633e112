/*
 * xUnit tests of the shared pieces: XmlPersistSettings files and how System.Configuration reads
 * them, XMLLogon and XMLLogonUserManager against the users.xml shipped beside the tests, licence
 * checks with an RSA signature, TimedLock, EventsHelper.FireAsync, and the setup installer's
 * handling of users.xml. Tests that write files work in a fresh temporary folder.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Configuration.Install;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using EVTADOR.Licensing;
using EVTADOR.Security;
using EVTADOR.Settings;
using EVTADOR.Threading;
using Xunit;

namespace Tests
{
	/// <summary>
	/// xUnit builds a new instance for every test and disposes it afterwards, so each test gets its
	/// own empty folder, deleted with all its contents.
	/// </summary>
	public class CoreTests : IDisposable
	{
		private static readonly string ShippedUsers = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.xml");
		private readonly string m_dir = Path.Combine(Path.GetTempPath(), "coretests-" + Guid.NewGuid().ToString("N"));

		public CoreTests()
		{
			Directory.CreateDirectory(m_dir);
		}

		public void Dispose()
		{
			Directory.Delete(m_dir, true);
		}

		[Fact]
		public void SettingSavedIsReadBackFromTheFile()
		{
			string file = Path.Combine(m_dir, "app.config");
			// Made before anything is saved, to show that an instance does not see later writes
			// until Refresh.
			var earlier = new XmlPersistSettings(file);
			var settings = new XmlPersistSettings(file);
			settings.SaveSetting("Remote UI Server", "Port", "1234");
			// The save transform runs before storing, so abc is stored as ABC. The read transform
			// then adds its own step, giving ABC!.
			settings.SaveSetting("User", "Message", "abc", s => s.ToUpperInvariant());

			var reread = new XmlPersistSettings(file);
			Assert.Equal("1234", reread.GetSetting("Remote UI Server", "Port", "0"));
			Assert.Equal("ABC!", reread.GetSetting("User", "Message", "", s => s + "!"));
			// A key never saved gives back the supplied default.
			Assert.Equal("def", reread.GetSetting("Remote UI Server", "Address", "def"));
			Assert.Equal("0", earlier.GetSetting("Remote UI Server", "Port", "0"));
			earlier.Refresh();
			Assert.Equal("1234", earlier.GetSetting("Remote UI Server", "Port", "0"));
		}

		[Fact]
		public void AppSettingsValueIsReadBySystemConfiguration()
		{
			string file = Path.Combine(m_dir, "app.config");
			var settings = new XmlPersistSettings(file);
			settings.SaveSetting("Indicator", "DisplayColor", "Red");
			// Saving under the name appSettings has to land in the standard appSettings element,
			// while other sections go under a settings element that GetSection finds.
			settings.SaveSetting("appSettings", "StartupView", "1");

			var map = new ExeConfigurationFileMap { ExeConfigFilename = file };
			// ConfigurationUserLevel.None opens only the mapped file, with no per-user files
			// merged in.
			Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
			Assert.Equal("1", config.AppSettings.Settings["StartupView"].Value);
			Assert.NotNull(config.GetSection("settings"));
		}

		[Fact]
		public void LogonAcceptsShippedAdminOnly()
		{
			var logon = new XMLLogon();
			string[] roles;
			// Uses the administrator account in the shipped file. A password that differs only in
			// case is refused, a refused logon gives empty roles, and an unknown user is refused.
			Assert.True(logon.Logon(ShippedUsers, "admin", "admin", out roles));
			Assert.Equal(new[] { "Administrator" }, roles);
			Assert.False(logon.Logon(ShippedUsers, "admin", "Admin", out roles));
			Assert.Empty(roles);
			Assert.False(logon.Logon(ShippedUsers, "guest", "admin", out roles));
		}

		[Fact]
		public void UserManagerListsResourcesAndWritesRoleChanges()
		{
			// The manager gets a file URI rather than a plain path, and true turns on document
			// caching as SecurityManager does.
			string url = new Uri(CopyShippedUsers()).AbsoluteUri;
			var manager = new XMLLogonUserManager(url, true);
			// Resources come back in file order, each with its roles and display name.
			Assert.Equal(new[] { "A1", "A2", "S1" }, manager.GetResourceIDList());
			string name;
			Assert.Equal(new[] { "Administrator", "Dealer" }, manager.GetRolesForResource("A2", out name));
			Assert.Equal("Display Configuration", name);

			// A separate, non-caching instance adds a user first; the reread checks that the later
			// write through the caching instance kept that user.
			new XMLLogonUserManager(url).AddUser("op", "pw", new[] { "User" });
			manager.UpdateRolesForResource("S1", new[] { "Administrator", "User" });
			var reread = new XMLLogonUserManager(url);
			Assert.Equal(new[] { "Administrator", "User" }, reread.GetRolesForResource("S1", out name));
			Assert.Equal(new[] { "admin", "op" }, reread.GetUserList());
		}

		[Fact]
		public void UserManagerAddsChangesAndRemovesUsers()
		{
			string file = CopyShippedUsers();
			var manager = new XMLLogonUserManager(file);
			var logon = new XMLLogon();
			string[] roles;
			manager.AddUser("op", "pw", new[] { "User" });
			// Adding a name that exists throws ArgumentException, the case
			// GenericXMLUserManagerForm catches and shows.
			Assert.Throws<ArgumentException>(() => manager.AddUser("op", "x", new string[0]));
			Assert.True(logon.Logon(file, "op", "pw", out roles));
			Assert.Equal(new[] { "User" }, roles);

			manager.ChangePassword("op", "new");
			manager.ChangeRoles("op", new[] { "Dealer", "User" });
			// After ChangePassword the old password is refused, and the new roles come back in the
			// given order.
			Assert.False(logon.Logon(file, "op", "pw", out roles));
			Assert.True(logon.Logon(file, "op", "new", out roles));
			Assert.Equal(new[] { "Dealer", "User" }, roles);

			manager.RemoveUser("op");
			Assert.Equal(new[] { "admin" }, manager.GetUserList());
		}

		[Fact]
		public void LicenseNeedsFileSerialAndSignature()
		{
			string file = Path.Combine(m_dir, "license.lic");
			string status;
			using (var rsa = new RSACryptoServiceProvider(1024))
			{
				string key = rsa.ToXmlString(false);
				// No licence file exists yet, so verification fails.
				Assert.False(VerifyLicense.Verify(file, "1234", out status, key));

				// The licence holds a signature over the serial's UTF-8 bytes with SHA-256, and
				// the public key alone verifies it.
				byte[] signature = rsa.SignData(Encoding.UTF8.GetBytes("1234"), "SHA256");
				WriteLicense(file, "1234", signature);
				Assert.True(VerifyLicense.Verify(file, "1234", out status, key));
				// A valid file still fails for a different serial.
				Assert.False(VerifyLicense.Verify(file, "5678", out status, key));

				// Flipping one bit of the signature is enough to fail.
				signature[10] ^= 1;
				WriteLicense(file, "1234", signature);
				Assert.False(VerifyLicense.Verify(file, "1234", out status, key));
			}
		}

		[Fact]
		public void TimedLockTimesOutOnLockHeldElsewhere()
		{
			object target = new object();
			var held = new ManualResetEvent(false);
			var release = new ManualResetEvent(false);
			// The holder takes the monitor and then signals; held.WaitOne makes sure the lock is
			// taken before the timed attempt.
			var holder = new Thread(() => { lock (target) { held.Set(); release.WaitOne(); } });
			holder.Start();
			held.WaitOne();

			// A 100 ms wait on a lock held by another thread throws TimeoutException instead of
			// blocking.
			Assert.Throws<TimeoutException>(() => TimedLock.Lock(target, 100));
			release.Set();
			holder.Join();
			// Once the holder has ended, Lock without a timeout enters the monitor and disposing
			// the result exits it. Monitor.IsEntered looks only at the current thread.
			using (TimedLock.Lock(target))
			{
				Assert.True(Monitor.IsEntered(target));
			}
			Assert.False(Monitor.IsEntered(target));
		}

		[Fact]
		public void FireAsyncReachesEverySubscriberAlthoughOneThrows()
		{
			var reached = new CountdownEvent(2);
			bool onPool = true;
			// The first handler throws, yet FireAsync must still reach the other two, each on a
			// thread pool thread.
			EventHandler handler = (s, e) => { throw new InvalidOperationException("subscriber fails"); };
			handler += (s, e) => { onPool &= Thread.CurrentThread.IsThreadPoolThread; reached.Signal(); };
			handler += (s, e) => { onPool &= Thread.CurrentThread.IsThreadPoolThread; reached.Signal(); };

			EventsHelper.FireAsync(handler, this, EventArgs.Empty);
			// Up to five seconds for both signals; onPool stays true only if every call ran on the
			// pool.
			Assert.True(reached.Wait(5000));
			Assert.True(onPool);
		}

		[Fact]
		public void InstallerWritesUsersFileOnlyWhereThereIsNone()
		{
			string file = Path.Combine(m_dir, "users.xml");
			Install(m_dir);
			// The first install into an empty folder copies the shipped users.xml byte for byte.
			Assert.Equal(File.ReadAllBytes(ShippedUsers), File.ReadAllBytes(file));

			// A second install must leave an existing file untouched.
			File.WriteAllText(file, "<users/>");
			Install(m_dir);
			Assert.Equal("<users/>", File.ReadAllText(file));
		}

		private static void Install(string folder)
		{
			var installer = new VirtuiSetupCustomActions.Installer();
			installer.Context = new InstallContext();
			// The installer takes its target folder from the InstallPath parameter.
			installer.Context.Parameters["InstallPath"] = folder;
			installer.Install(new Hashtable());
		}

		private string CopyShippedUsers()
		{
			string file = Path.Combine(m_dir, "users.xml");
			File.Copy(ShippedUsers, file);
			return file;
		}

		private static void WriteLicense(string file, string serial, byte[] signature)
		{
			// The licence XML is written directly, with the signature in Base64.
			File.WriteAllText(file, "<License><SerialNumber>" + serial + "</SerialNumber><Signature>"
				+ Convert.ToBase64String(signature) + "</Signature></License>");
		}
	}
}
