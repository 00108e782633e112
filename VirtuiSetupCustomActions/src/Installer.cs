using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;
using System.Diagnostics;

namespace VirtuiSetupCustomActions
{
	/// <summary>
	/// Summary description for Installer.
	/// </summary>
	[RunInstallerAttribute(true)]
	public class Installer : System.Configuration.Install.Installer
	{
		private const string EVENT_LOG_SOURCE = "VIRTUi";
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Installer()
		{
			// This call is required by the Designer.
			InitializeComponent();	
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			
			base.Dispose( disposing );
		}
		public override void Install(IDictionary stateSaver)
		{
			base.Install (stateSaver);

			BuildEventLogSource();
			// InstallPath must be passed as a custom action parameter; if it is missing,
			// Path.Combine receives null and throws.
			WriteSecurityFile(Context.Parameters["InstallPath"]);
		}

		private void BuildEventLogSource()
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				try 
				{
					// A source left by an earlier install is kept, so installing again, repairing or
					// upgrading leaves the application its event log source.
					if (!EventLog.SourceExists(EVENT_LOG_SOURCE, "."))
					{
						EventLog.CreateEventSource(EVENT_LOG_SOURCE,"Application");
					}
				}
				catch (Exception ex)
				{
					// The exception is traced and rethrown, so a failure here makes the install
					// step fail.
					Trace.WriteLine(ex.ToString());
					throw;
				}
			}
		}
		private void WriteSecurityFile(string installPath)
		{
			// Typical installPath = "c:\program files\virtui\virtui\
			string filename = Path.Combine(installPath,"users.xml");

			// An existing users.xml is never overwritten.
			if (!File.Exists(filename))
			{		
				FileStream stream = null;
				BinaryWriter writer = null;

				try
				{
					string resource = "VirtuiSetupCustomActions.users.xml";
					
					//get the resource (users.xml from data directory)
					Stream resourceStream = Assembly.GetAssembly(this.GetType()).GetManifestResourceStream(resource);
					// The whole resource is read into memory; the resource name must match the
					// embedded resource exactly, or the stream is null.
					byte[] resourceData = new byte[resourceStream.Length];

					resourceStream.Read(resourceData, 0, (int)resourceStream.Length);
					resourceStream.Close();

					//write the byte array to file users.xml
					stream = new FileStream(filename, FileMode.Create);
					writer = new BinaryWriter(stream);

					writer.Write(resourceData);
				}
				finally
				{
					// The writer is closed before the stream so buffered bytes are flushed before
					// the file closes.
					if (writer != null)
						writer.Close();
					if (stream != null)
						stream.Close();
				}
			}
		}

	}
}
