/*
 * Boots the desktop client and runs its whole session. Main demands full trust, checks the
 * strong-name signature and public key token of two files in the startup folder, hooks the global
 * exception handlers, and then constructs App, whose constructor does the rest. The constructor
 * builds a Windsor container from the castle configuration section plus code registrations, shows
 * an optional splash, starts the indicator, validates the license, and picks the first view from
 * appSettings. It hands that view to a MainViewManager that drives the message loop, and Cleanup
 * runs once the loop returns. The container, license manager and main manager live in static
 * fields that every method shares, so InitializeContainer must run before anything is resolved.
 */
using EVTADOR.VIRTUi.UI;
using EVTADOR.Windows.Forms;
using Castle.Windsor;
using Castle.Windsor.Configuration.Interpreters;
using Castle.Core.Resource;
using System;
using System.IO;
using System.Collections;
using System.Configuration;
using System.Security.Permissions;
using System.Security;
using System.Reflection;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using EVTADOR.Windows.Forms.Security;
using EVTADOR.Security;

namespace EVTADOR.VIRTUi
{
    /// <summary>
    /// Main application class
    /// </summary>
    public class App
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public App()
        {
            // All the work happens inside the constructor. It does not return until the message
            // loop has ended and Cleanup has run, so Main's new App() spans the whole session. The
            // steps are ordered because every later one resolves from the container that the first
            // step builds.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering App");

            try
            {
                //initialize container
                InitializeContainer();

                //display the splash screen
                InitializeSplashScreen();

                //load the main system module and initialize
                SplashScreenController.SetStatusMessage(Properties.Resources.LoadingMainModule);
                // Indicator failures are reported but never stop startup. The outer catch covers
                // resolving the component, the inner catch covers Start, and both show the same
                // communications message before startup continues with the license.
                try
                {
                    //resolve the indicator not allowing automatic starting
                    Hashtable parameters = new Hashtable();
                    // autoStart false is passed as a constructor argument, so the component does
                    // not start itself while it is being resolved. Start is called explicitly
                    // below, where a failure can be caught on its own.
                    parameters.Add("autoStart", false);
                    IIndicator indicator = m_container.Resolve<IIndicator>(parameters);

                    try
                    {
                        indicator.Start();
                    }
                    catch (Exception)
                    {
                        //eat these exceptions
                        MessageBox.Show(Properties.Resources.ThereHasBeenAProblemCommunicatingWithTheVIRTUiServer,
                            Properties.Resources.CommunicationsError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception ex)
                {
                    // Logged as fatal with an empty message; the exception object carries the
                    // details.
                    m_logger.Fatal(string.Empty, ex);
                    MessageBox.Show(Properties.Resources.ThereHasBeenAProblemCommunicatingWithTheVIRTUiServer,
                        Properties.Resources.CommunicationsError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                //load and validate the license
                SplashScreenController.SetStatusMessage(Properties.Resources.LoadingLicensingModule);
                // Unlike the indicator step, a failure to resolve or validate the license is not
                // caught in this method. It leaves the constructor, skips Cleanup, and reaches
                // Main's catch and HandleUnhandledException.
                m_licenseManager = m_container.Resolve<LicenseManager>();
                m_licenseManager.ValidateLicense();

                //load and display the main view
                Hashtable mainViewManagerParams = new Hashtable();
                // The view is resolved and initialized before the manager exists, and is passed in
                // as its initialView constructor argument.
                mainViewManagerParams.Add("initialView", GetInitialView());
                m_mainFormManager = m_container.Resolve<MainViewManager>(mainViewManagerParams);

                //this starts the actual application
                System.Windows.Forms.Application.Run(m_mainFormManager);

                //process exit of application
                Cleanup();
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting App");
            }
        }

        /// <summary>
        /// Closes out any open resources
        /// </summary>
        private void Cleanup()
        {
            // Reached only after Application.Run returns normally. The license manager is disposed
            // directly. The indicator is obtained by resolving the concrete Indicator type, and
            // any failure to resolve or dispose it is swallowed so that Application.Exit still
            // runs.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering Cleanup");
            try
            {
                if (m_licenseManager != null)
                    m_licenseManager.Dispose();

                //dispose the indicator
                try
                {
                    Indicator indicator = m_container.Resolve<Indicator>();
                    if(indicator != null)
                        indicator.Dispose();
                }
                catch (Exception)
                {
                    //eat re-throw exception
                }

                //end the application
                System.Windows.Forms.Application.Exit();
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Cleanup");
            }
        }

        /// <summary>
        /// Returns the initial indicator view
        /// </summary>
        private static IIndicatorView GetInitialView()
        {
            // Maps the StartupView appSettings value to one of two named container components and
            // may minimize it. It only touches the static container, which InitializeContainer
            // must already have filled.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering GetInitialView");

            try
            {
                int iView = 0;
                bool minimized = false;
                AppSettingsReader settings = new AppSettingsReader();
                try
                {
                    // All three settings are read inside one try. If any of them is missing or
                    // cannot be converted, including MinimizeToTray, both iView and minimized fall
                    // back to 0 and false together, even when the earlier reads succeeded.
                    iView = (int)settings.GetValue("StartupView", typeof(int));
                    minimized = (bool)settings.GetValue("MinimizeBox", typeof(bool));
                    bool minimize = (bool)settings.GetValue("MinimizeToTray", typeof(bool));
                }
                catch
                {
                    iView = 0;
                    minimized = false;
                }

                // Each branch resolves a component by name. The as cast yields null when that
                // component is not an IIndicatorView, and InitializeView below would then throw
                // NullReferenceException rather than return null.
                IIndicatorView initialView;
                // Values matching none of the four START_ constants go to the default branch,
                // which uses the normal view. The minimized variants change WindowState only when
                // the MinimizeBox setting is true; when it is false they behave like their plain
                // counterparts.
                switch (iView)
                {
                    case Settings.ApplicationSettings.START_DEFAULTVIEW:
                        //normal
                        initialView = m_container.Resolve("NormalIndicatorView", typeof(IIndicatorView)) as IIndicatorView;
                        break;
                    case Settings.ApplicationSettings.START_SMALLVIEW:
                        //minimal
                        initialView = m_container.Resolve("SmallIndicatorView", typeof(IIndicatorView)) as IIndicatorView;
                        break;
                    case Settings.ApplicationSettings.START_DEFAULTVIEW_MINIMIZED:
                        //normal minimized
                        initialView = m_container.Resolve("NormalIndicatorView", typeof(IIndicatorView)) as IIndicatorView;
                        if (minimized)
                            initialView.WindowState = FormWindowState.Minimized;
                        break;
                    case Settings.ApplicationSettings.START_SMALLVIEW_MINIMIZED:
                        //minimal minimized
                        initialView = m_container.Resolve("SmallIndicatorView", typeof(IIndicatorView)) as IIndicatorView;
                        if (minimized)
                            initialView.WindowState = FormWindowState.Minimized;
                        break;
                    default:
                        //normal for bad setting
                        initialView = m_container.Resolve("NormalIndicatorView", typeof(IIndicatorView)) as IIndicatorView;
                        break;
                }

                //initialize the view
                initialView.InitializeView();

                return initialView;
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting GetInitialView");
            }
        }

        /// <summary>
        /// Reports an unhandled exception to the user and the log
        /// </summary>
        /// <param name="exceptionObject">Thrown Exception</param>
        private static void HandleUnhandledException(object exceptionObject)
        {
            // Shared by both OS hooks and by Main's catch around new App(). For a real Exception
            // the user chooses: Abort ends the process with exit code 1, while Retry or Ignore
            // return so the caller carries on. Any other thrown object is written to the console
            // and always ends the process.
            try
            {
                Exception exception = exceptionObject as Exception;
                if (exception != null)
                {
                    // The format receives a carriage return as argument 0, the message as 1 and
                    // the stack trace as 2; the resource string decides where each appears.
                    string errorDescription = string.Format(CultureInfo.InstalledUICulture, Properties.Resources.AnErrorHasOccurred,
                        "\r", exception.Message, exception.StackTrace);
                    m_logger.Error(errorDescription, exception);

                    if (MessageBox.Show(errorDescription, Properties.Resources.ApplicationError, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error) == DialogResult.Abort)
                    {
                        Environment.Exit(1);
                    }
                }
                else
                {
                    //no exception reported, just a string
                    Console.WriteLine("Exception = " + exceptionObject.GetType()?.ToString());
                    Console.WriteLine("FullText = " + exceptionObject.ToString());

                    Environment.Exit(1);
                }

            }
            catch (Exception ex)
            {
                // If reporting itself fails, a fixed fatal message is attempted. The finally
                // guarantees exit code 1 even when that message box or the log call throws as
                // well.
                try
                {
                    MessageBox.Show(Properties.Resources.AnErrorOccurredInTheApplicationTheApplicationWillNowBeTerminated, 
                        Properties.Resources.FatalError, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    m_logger.Fatal(string.Empty, ex);
                }
                finally
                {
                    Environment.Exit(1); // The user has received the fatal error
                }
            }
        }

        #region Public Properties

        /// <summary>
        /// Static accessors for the instances the constructor resolves. Both stay null until the
        /// constructor reaches the matching step and are never reassigned afterwards.
        /// </summary>
        public static LicenseManager LicenseManager { get { return m_licenseManager; } }
        public static MainViewManager MainFormManager { get { return m_mainFormManager; } }

        #endregion

        /// <summary>
        /// Build and populate the Castle IOC Container
        /// </summary>
        private static void InitializeContainer()
        {
            // Creates the single container that the rest of the class resolves from. Components
            // declared in the castle section of the application configuration are loaded first,
            // and the code registrations below are added on top of them.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering InitializeContainer");

            try
            {
                //use the config file to set the container up
                m_container = new WindsorContainer(new XmlInterpreter(new ConfigResource("castle")));

                //register the license manager - don't do this in the config, because the license manager is disposable.
                m_container.AddComponent<LicenseManager, LicenseManager>();
                // Registrations without a lifestyle use Windsor's default, which is singleton. The
                // form registrations below are transient, so each Resolve yields a new form
                // instance.
                m_container.AddComponent<ISecurityManager, SecurityManager>();
                m_container.AddComponentWithLifestyle<ILogonForm, LogonForm>(Castle.Core.LifestyleType.Transient);
                m_container.AddComponent<XMLLogon, XMLLogon>();
                m_container.AddComponent<XMLLogonUserManager, XMLLogonUserManager>();
                m_container.AddComponentWithLifestyle<IEditPermissionForm, EditPermissionForm>(Castle.Core.LifestyleType.Transient);
                m_container.AddComponentWithLifestyle<IPermissionsManagerForm, PermissionsManagerForm>(Castle.Core.LifestyleType.Transient);
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting InitializeContainer");
            }
        }

        /// <summary>
        /// Displays the splash screen for the configured time
        /// </summary>
        private void InitializeSplashScreen()
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering InitializeSplashScreen");
            try
            {
                int splashTime = Properties.Settings.Default.SplashTime;
                if (splashTime > 0)
                {
                    //this is the maximum time for the splashscreen display
                    if (splashTime > 10)
                        splashTime = 10;

                    //show the splash forms with supplied info
                    SplashScreenController.Show(new SplashForm()
                    {
                        StatusLocation = new Rectangle(new Point(32, 296), new Size(320, 24)),
                        Copyright = Properties.Resources.Copyright2008DrasaTor,
                        CopyrightColor = Color.WhiteSmoke,
                        CopyrightLocation = new Rectangle(new Point(290, 8), new Size(320, 24)),
                        BackgroundImage = Properties.Resources.splash
                    }, splashTime);
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting InitializeSplashScreen");
            }
        }

        #region OS Hooks

        /// <summary>
        /// Hooks the onGuiUnhandedException of the Application
        /// </summary>
        private static void OnGuiUnhandedException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            // Application.ThreadException fires for exceptions that escape handlers on the UI
            // message loop. Returning from here, for example after Retry or Ignore, lets the loop
            // keep running.
            App.HandleUnhandledException(e.Exception);
        }

        /// <summary>
        /// Hooks the onUnhandledException of the AppDomain
        /// </summary>
        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The special case exception of ThreadAbortException has a lot of CLR magic associated with it such
            // that it is automatically rethrown at the end of your catch block so do not interfere with it.
            if (!(e.ExceptionObject is System.Threading.ThreadAbortException))
            {
                App.HandleUnhandledException(e.ExceptionObject);
            }
        }

        #endregion
        #region Program entry point

        /// <summary>
        /// Check the signature (if any) on the specified assembly.
        /// </summary>
        /// <param name="assembly">File name of the assembly to check.</param>
        /// <returns>true if the assembly signature is valid, false otherwise.</returns>
        private static bool VerifyAssembly(string assembly)
        {
            // Returns true only when the file's public key token equals the expected token and the
            // native strong-name call reports success. A token match with a failed signature
            // returns false, and so does any token mismatch, including a missing or non-.NET file.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering VerifyAssembly");

            try
            {
                bool wasVerified = true;
                bool verificationResult = NativeMethods.StrongNameSignatureVerificationEx(assembly, true, ref wasVerified);

                // Expected public key token of the signed support assemblies
                bool tokenVerified = CheckToken(assembly, new byte[] { 0xc7, 0x86, 0x54, 0xcb, 0x1c, 0x6c, 0xba, 0xd6 });

                if (tokenVerified && verificationResult && wasVerified)
                {
                    return true;
                }
                else if(tokenVerified && verificationResult && !wasVerified)
                {
                    // Assemblies skipped by strong name verification are accepted
                    // when they carry the expected token

                    return true;
                }
                else if (tokenVerified)
                {
                    // assembly carries the expected token, but its signature did not verify.
                    // So return false because it is untrusted.

                    return false;
                }
                // else
                return false;
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting VerifyAssembly");
            }
        }

        public static bool CheckToken(string assembly, byte[] expectedToken)
        {
            // Null arguments throw ArgumentNullException. A missing file, or one that is not a
            // loadable .NET image, returns false; any other load error propagates. The tokens are
            // compared byte by byte: lengths must be equal and every position must agree, so a
            // token of a different length fails at once.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering CheckToken");

            try
            {
                if (assembly == null)
                    throw new ArgumentNullException("assembly");
                if (expectedToken == null)
                    throw new ArgumentNullException("expectedToken");

                try
                {
                    // LoadFrom loads the file into the current application domain as a side effect
                    // of reading its name, and it stays loaded after the check.
                    byte[] foundToken = Assembly.LoadFrom(assembly).GetName().GetPublicKeyToken();

                    if (foundToken.Length != expectedToken.Length)
                        return false;
                    for (int i = 0; i < foundToken.Length; ++i)
                    {
                        if (foundToken[i] != expectedToken[i])
                            return false;
                    }
                    return true;
                }
                catch (FileNotFoundException)
                { }
                catch (BadImageFormatException)
                { }

                return false;
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting CheckToken");
            }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // The order matters. The full-trust demand comes first, the text rendering default is
            // set before any form exists, the signature checks run before App is constructed, and
            // the exception hooks are attached before new App() so that failures anywhere in the
            // session reach HandleUnhandledException.
            try
            {
                // The application requires full trust to run.
                PermissionSet runtimePermissions = new PermissionSet(PermissionState.Unrestricted);

                // Panic if someone is pwning our process.
                runtimePermissions.Demand();
                // Must run before the first Windows Forms window is created; otherwise Windows
                // Forms throws InvalidOperationException.
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                System.Windows.Forms.Application.EnableVisualStyles();

                // Both files are looked up in the executable's startup folder. A missing, renamed
                // or differently signed file fails the check, and each failure logs, informs the
                // user and exits with code 1.
                if (!VerifyAssembly(Path.Combine(System.Windows.Forms.Application.StartupPath, "Virtui.exe")))
                {
                    m_logger.Fatal("Invalid EVTADOR Support Assembly, closing application");
                    MessageBox.Show("An invalid EVTADOR support assembly has been detected. Closing Application.", "Invalid EVTADOR Support Assembly", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Environment.Exit(1);
                }

                if (!VerifyAssembly(Path.Combine(System.Windows.Forms.Application.StartupPath, "EVTADOR.dll")))
                {
                    m_logger.Fatal("Invalid EVTADOR Support Assembly, closing application");
                    MessageBox.Show("An invalid EVTADOR support assembly has been detected. Closing Application.", "Invalid EVTADOR Support Assembly", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Environment.Exit(1);
                }

                Thread.CurrentThread.Name = "Main UI Thread";

                // Need to do this so that unhandled exceptions (conditions that we did not expect) get passed to our
                // exception handlers.
                System.Windows.Forms.Application.ThreadException += new ThreadExceptionEventHandler(OnGuiUnhandedException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);

                // Off we go...
                try
                {
                    // The constructor runs the entire session. If it throws, Cleanup is skipped
                    // and the exception goes to HandleUnhandledException, where Retry or Ignore
                    // simply let Main return.
                    new App();
                }
                catch (Exception ex)
                {
                    // We should never get here, so if we do then something is really wrong.
                    HandleUnhandledException(ex);
                }
            }
            catch (SecurityException)
            {
                // The bottom line is that we will not be able to work without sufficient credibility. This is
                // usually the result of putting this application in a directory outside of normal Windows authority
                try
                {
                    // Reached only for a SecurityException raised before new App(): by the demand,
                    // the setup calls or the signature checks. Exceptions from the constructor are
                    // handled by the inner catch.
                    MessageBox.Show(Properties.Resources.ThisApplicationRequiresFullTrustSecurityPermissionsToExecute,
                                    Properties.Resources.SecurityError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch
                {
                    // Apparently we couldn't even display a message e.g. because the error is behing thrown by some static constructors.
                    // This therefore gives us the chance to at least know what went wrong. Sometimes this might be the only way to diagnose
                    // the problem.
                    Console.WriteLine(Properties.Resources.ThisApplicationRequiresFullTrustSecurityPermissionsToExecute);
                }

                System.Environment.Exit(1);
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// One log4net logger named after App. Every method logs entry and exit at Info level, and
        /// only when that level is enabled.
        /// </summary>
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(
           System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static state shared by the constructor, Cleanup, GetInitialView and InitializeContainer;
        /// Main creates App only once.
        /// </summary>
        private static IWindsorContainer m_container = null;
        private static LicenseManager m_licenseManager = null;
        private static MainViewManager m_mainFormManager = null;

        #endregion

        #region Native Methods Class

        /// <summary>
        /// Wrapper for native win32 API calls.
        /// </summary>
        private class NativeMethods
        {
            /// <summary>
            /// Binds the mscoree.dll strong-name check. CharSet.Unicode marshals the path as a wide
            /// string, and pfWasVerified is passed by reference so the native code can report
            /// whether verification was actually performed.
            /// </summary>
            [DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
            public static extern bool StrongNameSignatureVerificationEx(string wszFilePath, bool fForceVerification, ref bool pfWasVerified);
        }

        #endregion
    }
}
