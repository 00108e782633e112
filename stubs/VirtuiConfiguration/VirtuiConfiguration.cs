// Stand-in for the maker's VIRTUi configuration program: decodes the principal VIRTUi passes and prints its user name.
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;

namespace EVTADOR.VIRTUi
{
    /// <summary>
    /// Usage: virtuiconfiguration &lt;argument&gt;, where the argument is what
    /// NormalIndicatorController.LaunchVirtuiConfiguration passes: the current principal, serialized
    /// with BinaryFormatter, encrypted by <see cref="Cryptography"/> with the launch key, in base64.
    /// </summary>
    public static class VirtuiConfiguration
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: virtuiconfiguration <encoded principal>");
                return 2;
            }

            IPrincipal principal;
            using (var msp = new MemoryStream(Convert.FromBase64String(args[0])))
            using (var cs = new Cryptography("CONFIGURATION_LAUNCH_KEY_PLACEHOLDER").WrapStreamForDecryption(msp))
            {
                principal = (IPrincipal)new BinaryFormatter().Deserialize(cs);
            }
            Console.WriteLine(principal.Identity.Name);
            return 0;
        }
    }
}
