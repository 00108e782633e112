using System;
using System.Collections;
using System.Configuration.Install;

namespace VirtuiSetupCustomActions.Example
{
	/// <summary>
	/// Plays the host's part (Windows Installer) for the custom action:
	/// InstallExample [install folder]. Without a folder the InstallPath parameter is not passed.
	/// </summary>
	public static class InstallExample
	{
		public static int Main(string[] args)
		{
			VirtuiSetupCustomActions.Installer installer = new VirtuiSetupCustomActions.Installer();
			installer.Context = new InstallContext();
			if (args.Length > 0)
				installer.Context.Parameters["InstallPath"] = args[0];

			try
			{
				installer.Install(new Hashtable());
				Console.WriteLine("Install done");
				return 0;
			}
			catch (Exception ex)
			{
				Console.WriteLine("Install failed: " + ex.Message);
				return 1;
			}
		}
	}
}
