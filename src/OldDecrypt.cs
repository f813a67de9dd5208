/*
 * Opens a configuration file by its path and removes protection from its sections in turn, saving
 * the file each time a protected section is unprotected. DecryptCompleteConfigurationFile drives
 * the loop and hands each section to DecryptSection, which signals success with 1 and failure with
 * 0. The first 0 stops the loop and becomes the overall result.
 */
using System;
using System.Configuration;
using System.IO;

using System.Windows.Forms;
using System.Configuration.Assemblies;
using ConfiguradorDalriren.Common;

namespace ConfiguradorDalriren
{
    class OldDecrypt
    {
        public static Int32 DecryptSection(String aFileName, String aSectionName, Configuration aConfig, ConfigurationSection aSection )
        {
            try
            {
                // A section that is not protected is left untouched and still counts as success.
                if( aSection.SectionInformation.IsProtected )
                {
                    // Unprotect the section first if it is protected.
                    aSection.SectionInformation.UnprotectSection();
                    // Save the current configuration.
                    aConfig.Save();
                }
                return 1;
            }
            catch( Exception )
            {
                // Any exception from unprotecting or saving becomes 0, which makes the caller stop
                // at this section.
                return 0;
            }
        }

        public static Int32 DecryptCompleteConfigurationFile( String aFilePath )
        {
            // If the loop runs no iteration, this 0 is returned, so a file without sections
            // reports failure.
            Int32 rReturn = 0;

            ExeConfigurationFileMap fileMap     = new ExeConfigurationFileMap();
            fileMap.ExeConfigFilename           = aFilePath;

            Configuration rConfiguration        = ConfigurationManager.OpenMappedExeConfiguration( fileMap, ConfigurationUserLevel.None );

            try
            {
                foreach( ConfigurationSection rSection in rConfiguration.Sections )
                {
                    rReturn = DecryptSection( aFilePath, rSection.SectionInformation.Name, rConfiguration, rSection );
                    if( rReturn == 0) { return rReturn ;}
                }
                return rReturn;
            }
            catch( Exception rEx)
            {
                // Logs against the file's directory with the current method name, then reports
                // failure.
                LoggerMessage.loggerCritical( Path.GetDirectoryName( aFilePath ), System.Reflection.MethodBase.GetCurrentMethod().Name, rEx.Message, "OldDecrypt" );
                return 0;
            }
        }
    }
}
