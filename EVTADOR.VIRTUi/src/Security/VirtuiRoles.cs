using System;
using EVTADOR.Security;

namespace EVTADOR.VIRTUi.Security
{
    /// <summary>
    /// The roles a VIRTUi user can hold.
    /// </summary>
    public class VirtuiRoles : IRoles
    {
        public enum Roles
        {
            Administrator,
            Dealer,
            User
        }

        public string[] GetRoles()
        {
            return Enum.GetNames(typeof(Roles));
        }
    }
}
