/*
 * Finds the compiled help file for the current UI language by probing folders around the startup
 * folder, falling back to English. The first path that exists wins, and if none exist the last
 * English candidate is returned without a check.
 */
using System.Windows.Forms;
using System.IO;

namespace EVTADOR.VIRTUi
{
    public static class Help
    {
        /// <summary>
        /// The filename of the VIRTUi help file
        /// </summary>
        private const string HELP_FILE_NAME = "virtui2.chm";

        /// <summary>
        /// Gets the html help path.
        /// </summary>
        /// <returns>The HTML help file path.</returns>
        public static string HelpFilePath()
        {
            // Example: with a French culture the probes are <startup>\fr, <startup>\..\fr,
            // <startup>\..\en and finally <startup>\en, each with virtui2.chm appended.
            string twoLetterCultureName = Application.CurrentCulture.TwoLetterISOLanguageName;
			
			string helpFile = Path.Combine(Path.Combine(Application.StartupPath, twoLetterCultureName), HELP_FILE_NAME);
			
			if ( !File.Exists( helpFile ) )
			{
				// next try to neutral folder lower
				helpFile = Path.Combine(Path.Combine(Application.StartupPath, @"..\" + twoLetterCultureName), HELP_FILE_NAME);
				
				if ( !File.Exists( helpFile ) )  // language folder not found in one level up
				{
					// try neutral folder still lower
					helpFile = Path.Combine( Path.Combine( Application.StartupPath, @"..\en" ), HELP_FILE_NAME );
					
					if ( !File.Exists( helpFile ) )  // language folder not found in one level up
					{
						// last chance is language folder in the same level as the Virtui2.exe
						helpFile = Path.Combine( Path.Combine( Application.StartupPath, "en" ), HELP_FILE_NAME );
					}
				}
			}
            
            // Callers must still handle a missing file, since the final fallback path is never
            // checked for existence.
            return helpFile;
        }
    }
}
