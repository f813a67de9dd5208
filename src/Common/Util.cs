/*
 * Reads and writes appSettings keys in another program's configuration, which is found by joining
 * a folder with a component name. Both methods open the configuration through ConfigurationManager
 * from that combined path. The getter passes errors on to its caller, while the setter turns any
 * error into a false result.
 */
using System;
using System.Configuration;
using System.IO;

namespace ConfiguradorDalriren.Common
{
    public class Util
    {
        /// <summary>
        /// Obtiene un valor de un componente
        /// </summary>
        /// <param name="componentName"> componente a obtener</param>
        /// <param name="keyName">llave</param>
        /// <returns></returns>
        public static string getAppSettingValueFromProject(string componentName, string keyName, string path)
        {
            try
            {
                ExeConfigurationFileMap configMap = new ExeConfigurationFileMap();
                configMap.ExeConfigFilename = Path.Combine(path, componentName);

                Configuration config = ConfigurationManager.OpenExeConfiguration(configMap.ExeConfigFilename);
                // A missing key makes the indexer return null, so reading Value throws, and the
                // rethrow passes that exception on unchanged.
                return config.AppSettings.Settings[keyName].Value;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Actualiza el valor e una llave
        /// </summary>
        /// <param name="componentName">Componente a actualizar</param>
        /// <param name="keyName">Llave a actualizar</param>
        /// <param name="value">nuevo valor</param>
        /// <returns></returns>
        public static bool setAppSettingValueFromProject(string componentName, string keyName, string value, string path)
        {
            bool resultado = true;

            try
            {
                ExeConfigurationFileMap configMap = new ExeConfigurationFileMap();
                configMap.ExeConfigFilename = Path.Combine(path, componentName);

                Configuration config = ConfigurationManager.OpenExeConfiguration(configMap.ExeConfigFilename);
                config.AppSettings.Settings[keyName].Value = value;
                // Modified mode saves only the changed settings, and refreshing appSettings makes
                // later reads in this process load the section again from disk.
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
            catch (Exception)
            {
                // Any failure, such as a missing key, a file that cannot be opened or a failed
                // save, yields false with no detail.
                resultado = false;
            }

            return resultado;
        }
    }
}
