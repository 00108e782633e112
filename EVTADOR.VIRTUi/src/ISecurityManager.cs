using System.Security.Principal;
using System.Windows.Forms;

namespace EVTADOR.VIRTUi
{
    /// <summary>
    /// Gates UI resources by ID; IsResourceAllowed answers for CurrentPrincipal, which
    /// PerformLogon, PerformLogoff and InjectPrincipal replace.
    /// </summary>
    public interface ISecurityManager
    {
        /// <summary>
        /// Gets the current principal.
        /// </summary>
        /// <value>The current principal.</value>
        IPrincipal CurrentPrincipal{ get;}

        /// <summary>
        /// Performs logon.
        /// </summary>
        /// <param name="parentWindow">The parent window.</param>
        void PerformLogon(IWin32Window parentWindow);

        /// <summary>
        /// Performs logoff.
        /// </summary>
        void PerformLogoff();

        /// <summary>
        /// Gets the roles.
        /// </summary>
        /// <param name="resourceID">The resource ID.</param>
        /// <returns>string[]{string}</returns>
        string[] GetRoles(string resourceID);

        /// <summary>
        /// Determines whether [is resource allowed] [the specified resource ID].
        /// </summary>
        /// <param name="resourceID">The resource ID.</param>
        /// <returns>
        /// 	<c>true</c> if [is resource allowed] [the specified resource ID]; otherwise, <c>false</c>.
        /// </returns>
        bool IsResourceAllowed(string resourceID);

        /// <summary>
        /// Gets a value indicating whether the user is logged in.
        /// </summary>
        /// <value><c>true</c> if this instance is logged in; otherwise, <c>false</c>.</value>
        bool IsLoggedIn
        {
            get;
        }

        /// <summary>
        /// Gets the user file URL.
        /// </summary>
        /// <value>The user file URL.</value>
        string UserFileURL
        {
            // Location of the user file consulted for logon and roles.
            get;
        }

        /// <summary>
        /// Injects the principal.
        /// </summary>
        /// <param name="principal">The principal.</param>
        void InjectPrincipal(IPrincipal principal);
    }


}
