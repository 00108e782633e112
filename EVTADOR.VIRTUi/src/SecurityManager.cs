/*
 * Holds the current principal for the program. It starts as a logged-off principal with no name
 * and no roles. PerformLogon shows the logon form resolved from the kernel, checks the entered
 * name and password against users.xml in the program folder through XMLLogon, and on success
 * replaces the principal with one carrying that user's roles from the file. For resource checks,
 * GetRoles asks the user manager which roles may use a resource, and IsResourceAllowed grants it
 * when the principal is in any of them; PerformLogoff and InjectPrincipal just replace the
 * principal.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;
using Castle.MicroKernel;
using EVTADOR.Security;
using EVTADOR.Windows.Forms.Security;

namespace EVTADOR.VIRTUi
{
    /// <summary>
    /// Logs users on against the user file beside the program and answers which resources the
    /// current principal may use.
    /// </summary>
    public class SecurityManager : ISecurityManager
    {
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IKernel m_kernel;
        /// <summary>
        /// Starts logged off, so IsLoggedIn is false until a logon succeeds: a GenericIdentity with
        /// an empty name reports IsAuthenticated as false.
        /// </summary>
        private IPrincipal m_principal = LoggedOffPrincipal();

        public SecurityManager(IKernel kernel)
        {
            m_kernel = kernel;
        }

        public IPrincipal CurrentPrincipal
        {
            get { return m_principal; }
        }

        public bool IsLoggedIn
        {
            get { return m_principal.Identity.IsAuthenticated; }
        }

        public string UserFileURL
        {
            // Built from the program's base directory on every call, so the user file is looked up
            // beside the program whatever the working directory is.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.xml"); }
        }

        public void PerformLogon(IWin32Window parentWindow)
        {
            ILogonForm logonForm = m_kernel.Resolve<ILogonForm>();
            try
            {
                // A cancelled dialog leaves the current principal as it is, even when someone is
                // already logged on.
                if (logonForm.ShowDialog(parentWindow) != DialogResult.OK)
                    return;

                string[] roles;
                XMLLogon logon = m_kernel.Resolve<XMLLogon>();
                if (logon.Logon(UserFileURL, logonForm.UserName, logonForm.Password, out roles))
                {
                    // The roles read from the user file become the principal's roles, which
                    // IsResourceAllowed later tests with IsInRole.
                    m_principal = new GenericPrincipal(new GenericIdentity(logonForm.UserName, "XMLLogon"), roles);
                }
                else
                {
                    // A refused logon also keeps the previous principal; the refusal is logged
                    // with the user name and shown to the user.
                    m_logger.Warn("Logon refused for " + logonForm.UserName);
                    MessageBox.Show(parentWindow, Properties.Resources.AuthenticationDenied);
                }
            }
            finally
            {
                // In finally so the kernel releases the form also when the dialog is cancelled or
                // the logon throws.
                m_kernel.ReleaseComponent(logonForm);
            }
        }

        public void PerformLogoff()
        {
            m_principal = LoggedOffPrincipal();
        }

        public string[] GetRoles(string resourceID)
        {
            string resourceName;
            // Asked on every idle update of the menus: the shared user manager keeps the file it
            // last read or wrote instead of reading it again each time.
            return m_kernel.Resolve<XMLLogonUserManager>(new System.Collections.Hashtable { { "userFileURL", UserFileURL }, { "cacheDocument", true } })
                .GetRolesForResource(resourceID, out resourceName);
        }

        public bool IsResourceAllowed(string resourceID)
        {
            // Grants on the first matching role; a resource whose role list is empty is never
            // allowed.
            foreach (string role in GetRoles(resourceID))
            {
                if (m_principal.IsInRole(role))
                    return true;
            }
            return false;
        }

        public void InjectPrincipal(IPrincipal principal)
        {
            m_principal = principal;
        }

        private static IPrincipal LoggedOffPrincipal()
        {
            return new GenericPrincipal(new GenericIdentity(string.Empty), new string[0]);
        }
    }
}
