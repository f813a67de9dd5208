/*
 * Builds the dictionary of default app settings for the DALRIREN executable. It pairs each setting
 * key with a relative path joined onto a company or application directory from DirectoryUtil, or
 * with a value supplied by the caller. Connection strings are produced by placing the database
 * server name into fixed templates. Database-related entries are added only when server, user and
 * password are all supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConfiguradorDalriren.Common
{
    /// <summary>
    /// Singleton that builds the default app-setting values for the DALRIREN executable from fixed
    /// relative paths and connection-string templates.
    /// </summary>
    public class DefaultSettingsUtil
    {
        #region Singleton Pattern
        private static object syncInst = new object();
        private static volatile DefaultSettingsUtil instance;

        public static DefaultSettingsUtil Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncInst)
                    {
                        if (instance == null)
                        {
                            instance = new DefaultSettingsUtil();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// Keys are setting names. The first four paths are joined onto the companies directory and
        /// PathErrorDictionary onto the application directory. DB_Directory and MASTER are format
        /// templates whose {0} receives the server name.
        /// </summary>
        private Dictionary<string, string> dalrirenExe = new Dictionary<string, string>() {
            { "ReportingPath", "Reportes\\Formatos Digitales\\reportes_Servidor" },
            { "reportingPathTemp", "Reportes\\Formatos Digitales\\reportes_Servidor\\TEMP" },
            { "rutadiccionario", "Reportes\\Formatos Digitales\\reportes_Servidor\\XML" },
            { "rutaXMLdata", "Reportes\\Formatos Digitales\\reportes_Servidor\\DATA" },
            { "PathErrorDictionary", "ErrorDictionary.xml" },
            { "DBServerName", "" },
            { "DBUserName", "" },
            { "DBPassword", "" },
            { "DBPassword_crypto", "false" },
            { "DB_Directory", "Data Source={0};Initial Catalog=DB_Directory;Integrated Security=true;" },
            { "MASTER", "Data Source={0};Initial Catalog=master;Integrated Security=true;" }
        };

        /// <summary>
        /// Always returns the six path and flag entries. It returns eleven when dbServer, dbUser
        /// and dbPwd are all non-null and non-empty. DBPassword_crypto is always "false", so the
        /// password added here is plain text.
        /// </summary>
        public Dictionary<string, string> getDalrirenExeDefaultSettings( string app, string dbServer, string dbUser, string dbPwd)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            string keepReportingPath = getDefaultPath("ReportingPath");
            string keepReportingPathTemp = getDefaultPath("reportingPathTemp");
            string keepRutaDiccionario = getDefaultPath("rutadiccionario");
            string keepRutaXMLdata = getDefaultPath("rutaXMLdata");
            string keepErrorDictionary = getDefaultPath("PathErrorDictionary", app);
            string keepCrypto = getDefaultItem("DBPassword_crypto", "false");


            result.Add("ReportingPath", keepReportingPath);
            result.Add("reportingPathTemp", keepReportingPathTemp);
            result.Add("rutadiccionario", keepRutaDiccionario);
            result.Add("rutaXMLdata", keepRutaXMLdata);
            result.Add("PathErrorDictionary", keepErrorDictionary);
            result.Add("DBPassword_crypto", keepCrypto);

            // For example, dbServer "SRV01" gives MASTER = "Data Source=SRV01;Initial
            // Catalog=master;Integrated Security=true;". The connection strings use only the
            // server, with integrated security, not the user or password.
            if (dbServer != null && !dbServer.Equals("") && dbUser != null && !dbUser.Equals("") && dbPwd != null && !dbPwd.Equals(""))
            {
                string keepDBServer = getDefaultItem("DBServerName", dbServer);
                string keepDBUser = getDefaultItem("DBUserName", dbUser);
                string keepDBPass = getDefaultItem("DBPassword", dbPwd);
                string keepDBDirectory = getDefaultItem("DB_Directory", dbServer, true);
                string keepMASTER = getDefaultItem("MASTER", dbServer, true);

                result.Add("DBServerName", keepDBServer);
                result.Add("DBUserName", keepDBUser);
                result.Add("DBPassword", keepDBPass);
                result.Add("DB_Directory", keepDBDirectory);
                result.Add("MASTER", keepMASTER);
            }

            return result;
        }

        private string getDefaultPath(string keyName, string appName = "")
        {
            // An empty appName selects the companies directory; any other name selects that
            // application's directory.
            string path = (appName.Equals("")) ? DirectoryUtil.Instance.getCompaniesDirectory() : DirectoryUtil.Instance.getAppDirectory(appName);
            // Finds the relative path for keyName and joins it. For example, "rutaXMLdata" gives
            // companiesDir\Reportes\Formatos Digitales\reportes_Servidor\XML.
            var fileName = dalrirenExe.Where(x => x.Key.Equals(keyName)).FirstOrDefault().Value;
            return System.IO.Path.Combine(path, fileName);
        }

        /// <summary>
        /// With isFormat, value is placed into the template stored for keyName. Without it, value
        /// is returned unchanged and the table entry is not used.
        /// </summary>
        private string getDefaultItem(string keyName, string value, bool isFormat = false)
        {
            string actitem = dalrirenExe.Where(x => x.Key.Equals(keyName)).FirstOrDefault().Value;
            if (isFormat)
            {
                return string.Format(actitem, value);
            }
            else
            {
                return value;
            }
        }


       
    }
}
