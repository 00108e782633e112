using System;
using System.Timers;
using System.Windows.Forms;
using Infragistics.Win.UltraWinStatusBar;
using System.IO;
using System.Globalization;
using EVTADOR.Licensing;
using EVTADOR.Support;
using log4net;
using System.Reflection;
using EVTADOR.VIRTUi.Properties;

namespace EVTADOR.VIRTUi
{

	/// <summary>
	/// Validates the license and runs the demo timer when no valid license is found.
	/// </summary>
	public class LicenseManager : IDisposable
	{
		/// <summary>
		/// Logger for this class
		/// </summary>
		private static readonly ILog m_logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Interval is a double in milliseconds: 15 * 60 * 1000 = 900000.
		/// </summary>
		private const double DEMO_TIME = 15 * 60 * 1000; // 15 minutes = 900000 ms
		private const string PUBLICXMLKEY = "<RSAKeyValue><Modulus>zcETq2/SpSXXX2fHBBQV9rddHHYB/HD0IZZoY1ESowBof0KcY/0hKNzrHln+IIqqpdMrLkdQtqWcCYnQJ8rMEsn7M4oTFgJRVAzkpThme+b6YijR9M2pwaYf9Nou+ERQUO+QNxFk1YbOwYOlWxGcGP0qCMUEc+Jrk8659r1DPZM=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		/// <summary>
		/// Written on the timer's thread-pool thread and read through DemoExpired from other
		/// threads. Volatile keeps the read current.
		/// </summary>
		private volatile bool m_demoExpired;
		private System.Timers.Timer m_demoTimer;
		private bool m_disposed;
		private readonly IIndicator m_indicator;
		private IWin32Window m_owner;
		private string m_licensePath ="";

		/// <summary>
		/// License Manager Constructor.
		/// </summary>
		/// <param name="indicator">The indicator interface.</param>
		public LicenseManager( IIndicator indicator ) : this(indicator, null) 
		{
		}
	
		/// <summary>
		/// License Manager Constructor.
		/// </summary>
		/// <param name="indicator">The indicator interface.</param>
		/// <param name="owner">The owner of the message boxes.</param>
		public LicenseManager(IIndicator indicator, IWin32Window owner)
		{
            if ( m_logger.IsInfoEnabled )
            {
                m_logger.Info( "Entering LicenseManager" );
            }
            try
            {
                m_indicator = indicator;
                // The owner may be null until SetOwnerWindow supplies the main window for the
                // dialogs.
                m_owner = owner;

                m_demoExpired = false;
            }
            finally
            {
                if ( m_logger.IsInfoEnabled )
                {
                    m_logger.Info( "Exiting LicenseManager" );
                }
            }
		}

		/// <summary>
		/// License Manager Destructor.
		/// </summary>
		~LicenseManager()
		{
			Dispose(false);
		}

		/// <summary>
		/// Internal dispose method resets the license manager.
		/// </summary>
		/// <param name="disposing">Indicates if the object should be disposed.</param>
		private void Dispose(bool disposing)
		{
            if ( m_logger.IsInfoEnabled )
            {
                m_logger.Info( "Entering Dispose" );
            }
            try
            {
                // Repeated calls return here, so the timer is disposed at most once from this
                // method.
                if (m_disposed)
                {
                    return;
                }
                if (disposing)
                {
                    // clean up managed resources
                    if (m_demoTimer != null)
                    {
                        // The timer is null when the licence was valid or when the handler already
                        // released it.
                        m_demoTimer.Dispose();
                    }
                    // The timer is touched only on the explicit Dispose path. During finalization,
                    // other managed objects may already have been finalized.
                    GC.SuppressFinalize(this);
                }
                m_disposed = true;
            }
            finally
            {
                if ( m_logger.IsInfoEnabled )
                {
                    m_logger.Info( "Exiting Dispose" );
                }
            }
		}

		/// <summary>
		/// Demo Timer Elapsed Event sets demo to expired.
		/// </summary>
		/// <param name="sender">Object that sent the event.</param>
		/// <param name="e">Event arguments.</param>
		private void m_demoTimer_Elapsed( object sender, ElapsedEventArgs e )
		{
            if ( m_logger.IsInfoEnabled )
            {
                m_logger.Info( "Entering m_demoTimer_Elapsed" );
            }
            try
            {
                // AutoReset is left at its default, so the timer would fire again every interval.
                // It is stopped and released before the blocking message box so the handler runs
                // once.
                m_demoTimer.Stop();
                m_demoTimer.Dispose();
                m_demoTimer = null;

                m_indicator.Stop();
                // Set after the indicator stops, and before the message box, so readers see the
                // expiry while the box is still open.
                m_demoExpired = true;
                MessageBox.Show(m_owner, Resources.TheDemoTimeHasExpiredTheWeightWillNoLongerBeUpdatedContactDrasaTorForALicense,
                        Resources.DemoMode, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if ( m_logger.IsInfoEnabled )
                {
                    m_logger.Info( "Exiting m_demoTimer_Elapsed" );
                }
            }
		}

		/// <summary>
		/// Displays the invalid license form.
		/// </summary>
		private static void ShowInvalidLicenseForm(IWin32Window owner)
		{
            if ( m_logger.IsInfoEnabled )
            {
                m_logger.Info( "Entering ShowInvalidLicenseForm" );
            }
            try
            {
                using (InvalidLicenseForm form = new InvalidLicenseForm())
                {
                    form.ShowDialog(owner);
                }
            }
            finally
            {
                if ( m_logger.IsInfoEnabled )
                {
                    m_logger.Info( "Exiting ShowInvalidLicenseForm" );
                }
            }
		}

		/// <summary>
		/// Validates the license.
		/// </summary>
		/// <returns>True if the license is validated, false if the license is invalid.</returns>
		private bool Validate()
		{
            if ( m_logger.IsInfoEnabled )
            {
                m_logger.Info( "Entering Validate" );
            }
            try
            {
                // look for the license file
                long serialNumber = VolumeInformation.GetVolumeSerialNumber("C:\\");
                if (serialNumber != -1)
                {
                    // Candidates are tried in a fixed order and the first file that exists wins.
                    // The order is license.lic, then sitelicense.lic, then <serial>.lic, each in
                    // the startup folder before its parent, then <serial>.lic in the Personal
                    // folder.
                    m_licensePath = Path.Combine(Application.StartupPath, "license.lic");
                    if (!File.Exists(m_licensePath))
                    {
                        m_licensePath = Path.Combine(Application.StartupPath, @"..\license.lic");
                        if (!File.Exists(m_licensePath))
                        {
                            m_licensePath = Path.Combine(Application.StartupPath, "sitelicense.lic");
                            if (!File.Exists(m_licensePath))
                            {
                                m_licensePath = Path.Combine(Application.StartupPath, @"..\sitelicense.lic");
                                if (!File.Exists(m_licensePath))
                                {
                                    m_licensePath = Path.Combine(Application.StartupPath, serialNumber.ToString(CultureInfo.InvariantCulture) + ".lic");
                                    if (!File.Exists(m_licensePath))
                                    {
                                        m_licensePath = Path.Combine(Application.StartupPath, @"..\" + serialNumber.ToString(CultureInfo.InvariantCulture) + ".lic");
                                        if (!File.Exists(m_licensePath))
                                        {
                                            m_licensePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), serialNumber.ToString(CultureInfo.InvariantCulture) + ".lic");
                                            if (!File.Exists(m_licensePath))
                                            {
                                                // When no candidate exists, the path is reset to
                                                // empty so LicensePath does not report the last file
                                                // tried.
                                                m_licensePath = "";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    string status;
                    // The serial is passed as the same invariant-culture text that builds the file
                    // names, for example 123456789 as "123456789".
                    if (VerifyLicense.Verify(m_licensePath, serialNumber.ToString(CultureInfo.InvariantCulture), out status, PUBLICXMLKEY))
                    {
                        return true;
                    }
                    // ShowDialog is modal, so the caller starts the fifteen-minute demo timer only
                    // after the user closes this form.
                    ShowInvalidLicenseForm(m_owner);
                    return false;
                }

                // A serial number of -1 means the disk serial could not be read. No file is
                // searched for, and LicensePath keeps its previous value, which is empty on the
                // first call.
                ShowInvalidLicenseForm(m_owner);
                return false;
            }
            finally
            {
                if ( m_logger.IsInfoEnabled )
                {
                    m_logger.Info( "Exiting Validate" );
                }
            }
		}

        #region IDisposable Members

		/// <summary>
		/// Dispose.
		/// </summary>
		public void Dispose()
		{
            if ( m_logger.IsInfoEnabled )
            {
                m_logger.Info( "Entering Dispose" );
            }
            try
            {
                Dispose(true);
            }
            finally
            {
                if ( m_logger.IsInfoEnabled )
                {
                    m_logger.Info( "Exiting Dispose" );
                }
            }
		}

		#endregion

		/// <summary>
		/// Sets the owner window.
		/// </summary>
		/// <param name="owner">The owner of the message box.</param>
		public void SetOwnerWindow(IWin32Window owner)
		{
            if ( m_logger.IsInfoEnabled )
            {
                m_logger.Info( "Entering SetOwnerWindow" );
            }
            try
            {
                m_owner = owner;
            }
            finally
            {
                if ( m_logger.IsInfoEnabled )
                {
                    m_logger.Info( "Exiting SetOwnerWindow" );
                }
            }
		}
		/// <summary>
		/// Method that validates the license.
		/// </summary>
		public void ValidateLicense()
		{
            if ( m_logger.IsInfoEnabled )
            {
                m_logger.Info( "Entering ValidateLicense" );
            }
            try
            {
                if (!Validate())
                {
                    // A timer exists only after a failed validation. With a valid licence there is
                    // nothing to dispose and DemoExpired stays false.
                    // In demo mode the scales drop weights once the demo has expired.
                    foreach (var scale in m_indicator.Scales)
                        scale.DemoMode = true;
                    m_demoTimer = new System.Timers.Timer();
                    m_demoTimer.Elapsed += m_demoTimer_Elapsed;
                    m_demoTimer.Interval = DEMO_TIME;
                    // The handler and interval are set before Start so the first Elapsed uses the
                    // demo interval.
                    m_demoTimer.Start();
                }
            }
            finally
            {
                if ( m_logger.IsInfoEnabled )
                {
                    m_logger.Info( "Exiting ValidateLicense" );
                }
            }
		}
		/// <summary>
		/// Returns true if demo is expired.
		/// </summary>
		public bool DemoExpired
		{
			get{return m_demoExpired;}
		}

		/// <summary>
		/// Gets the path of the license file.
		/// </summary>
		public string LicensePath
		{
			get
			{
				return m_licensePath;
			}
		}
	}
}
