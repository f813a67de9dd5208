using System;
using System.IO;
using Microsoft.Win32;

namespace ConfiguradorDalriren.Common
{
    /// <summary>
    /// Singleton that reads installation paths and type from the Windows registry under
    /// HKEY_LOCAL_MACHINE; each getter reads the registry again and caches nothing.
    /// </summary>
    public class DirectoryUtil
    {
        private static volatile DirectoryUtil instance;
        private static Object syncInst = new object();
        private string installationType = "TIPOINSTALACION";
        /// <summary>
        /// The native key is tried first and the Wow6432Node key only when the first gives null or
        /// an empty string, so a 32-bit install seen from a 64-bit process is still found.
        /// </summary>
        private const string hklm_serv = @"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\";
        private const string hklmW_serv = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\";
            
        private const string hklmW_add = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Almacen Digital\";
        private const string hklm_add = @"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Almacen Digital\";

        private const string keyInstaller = "DIRECTORIOBASE";
        private const string keyData = "DIRECTORIODATOS";

        /// <summary>
        /// Double-checked locking: the volatile field keeps a second thread from seeing a
        /// half-built instance, and the lock makes sure only one instance is ever created.
        /// </summary>
        public static DirectoryUtil Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncInst)
                    {
                        if (instance == null)
                        {
                            instance = new DirectoryUtil();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Obtiene el directorio base de la aplicación "LORLEREL i Servidor de Aplicaciones"
        /// </summary>
        /// <returns></returns>
        public string getInstallerDirectory()
        {
            // Registry.GetValue returns null when the key or value is missing; the cast throws if
            // the value is stored as a non-string type.
            string directorio = (string)Registry.GetValue(hklm_serv, keyInstaller, null);

            if (directorio == null || directorio.Equals(""))
            {
                directorio = (string)Registry.GetValue(hklmW_serv, keyInstaller, null);
            }

            return directorio;
        }


        /// <summary>
        /// Obtiene el tipo de instalación de la aplicación "LORLEREL i Almacen Digital"
        /// </summary>
        /// <returns></returns>
        public string getInstallationType()
        {
            // Same native-then-Wow6432Node fallback as the server keys, but under the Almacen
            // Digital key; the result is the type value, not a folder, despite the variable name.
            string directorio = (string)Registry.GetValue(hklm_add, installationType, null);

            if (directorio == null || directorio.Equals(""))
            {
                directorio = (string)Registry.GetValue(hklmW_add, installationType, null);
            }

            return directorio;
        }

        /// <summary>
        /// Obtiene el directorio de la aplicación
        /// </summary>
        /// <param name="appName">nombre de la app</param>
        /// <returns>directorio de la aplicación</returns>
        public string getAppDirectory(string appName)
        {
            // Path.Combine throws on a null argument, so this fails when neither registry key
            // holds DIRECTORIOBASE.
            return Path.Combine(this.getInstallerDirectory(), appName);
        }

        /// <summary>
        /// Obtiene el directorio donde se guardan los datos
        /// </summary>
        /// <returns></returns>
        public string getCompaniesDirectory()
        {
            string directorio = (string)Registry.GetValue(hklm_serv, keyData, null);

            if (directorio == null || directorio.Equals(""))
            {
                directorio = (string)Registry.GetValue(hklmW_serv, keyData, null);
            }

            return directorio;
        }

        /// <summary>
        /// Obtiene el archivo de setup de la aplicacion
        /// </summary>
        /// <param name="appName">Nombre de la aplicación</param>
        /// <returns>archivo de seup</returns>
        public string getAppSetupFile(string appName, string fileName)
        {
            // Search order: the app subfolder, then the installer root, then app.config in the
            // root. For example, with root C:\S, app A and file F: C:\S\A\F, then C:\S\F, then
            // C:\S\app.config.
            string folderInstalador = this.getInstallerDirectory();
            string configFile;
            string nuevoFile = Path.Combine(Path.Combine(folderInstalador, appName), fileName);
            string configFileOldLocation = Path.Combine(folderInstalador, fileName);
            //localicazion a nivel raìz del servidor
            string configFileBase = Path.Combine(folderInstalador, "app.config");

            if (File.Exists(nuevoFile))
            {
                configFile = nuevoFile;
            }
            else if (File.Exists(configFileOldLocation))
            {
                configFile = configFileOldLocation;
            }
            else
            {
                // The fallback path is returned without checking that it exists, so callers may
                // get a path to a missing file.
                configFile = configFileBase;
            }

            return configFile;
        }
    }
}
