/*
 * Encrypts and decrypts configuration values through CryptoProvider. A companion flag setting
 * records whether a value is stored encrypted. encryptItem and decryptItem read and write app
 * settings through Util and consult the flag before doing anything. encryptValue and DecodeValue
 * work on plain strings for other callers, such as ConfigUtil. All crypto calls go through
 * tryEncrypt and tryDecrypt, which never throw. On failure they log, return their input and report
 * the outcome through an out flag.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security;
using UtilsCryptography;
using ConfiguradorDalriren.Common;

namespace ConfiguradorDalriren.Helpers
{
    public class EncryptItemConfig
    {
        #region Singleton Pattern
        private static object syncInst = new object();
        private static volatile EncryptItemConfig instance;
        /// <summary>
        /// Lazily created singleton, using the same double-checked locking as the other utilities.
        /// </summary>
        public static EncryptItemConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncInst)
                    {
                        if (instance == null)
                        {
                            instance = new EncryptItemConfig();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion

        
        /// <summary>
        /// Encripta la contraseña configurada en el app.Config ya sea de AutorizadorPAC, ServicioConsola
        /// </summary>
        /// <param name="pathApp"></param>
        /// <param name="componentName"></param>
        /// <param name="fieldEncrypt"></param>
        /// <param name="fieldCrypto"></param>
        public void encryptItem(string pathApp, string componentName, string fieldEncrypt, string fieldCrypto)
        {
            try
            {
                string flagValue = Util.getAppSettingValueFromProject(componentName, fieldCrypto, pathApp);
                // Any flag that is not clearly true triggers encryption: "false" in any case,
                // empty, any whitespace, or any text containing "false". A flag of "true" skips
                // the whole method.
                if (flagValue.ToLower().Equals("false") || flagValue.Equals("") || (flagValue.Any(x => char.IsWhiteSpace(x)) || flagValue.ToLower().Contains("false")))
                {
                    bool isEncrypt = true;
                    string toEncrypt = Util.getAppSettingValueFromProject(componentName, fieldEncrypt, pathApp);

                    //se valida si se encuentra encriptado por alguna anomalia para solo actualizar la bandera.
                    tryDecrypt(pathApp, toEncrypt, out isEncrypt);
                    // Here isEncrypt means decryption succeeded. A value that decrypts is taken as
                    // already encrypted, so only the flag is corrected and the value is left
                    // alone.
                    if (isEncrypt)
                    {
                        Util.setAppSettingValueFromProject(componentName, fieldCrypto, "true", pathApp);
                        LoggerMessage.loggerInfo(pathApp, MethodBase.GetCurrentMethod().Name, "El valor ya esta encriptado..", nameof(EncryptItemConfig));
                        return;
                    }

                    //se encripta el valor de la clave para ser guardado en el app.config
                    string encrypt = tryEncrypt(pathApp, toEncrypt, out isEncrypt);

                    // The flag is set to "true" only when the write reports success and encryption
                    // did not fail. Otherwise the flag keeps its old value and a later call tries
                    // again.
                    if (Util.setAppSettingValueFromProject(componentName, fieldEncrypt, encrypt, pathApp) && isEncrypt)
                    {
                        Util.setAppSettingValueFromProject(componentName, fieldCrypto, "true", pathApp);
                    }
                }
            }
            catch(Exception e)
            {
                LoggerMessage.loggerCritical(pathApp, MethodBase.GetCurrentMethod().Name, e.Message, nameof(EncryptItemConfig));
                // Logs and then rethrows, so failures in the Util calls reach the caller.
                throw e;
            }
            
        }

        /// <summary>
        /// Desencripta el valor desde su configurción a un valor que pueda utilizado por terceros
        /// </summary>
        /// <param name="pathApp"></param>
        /// <param name="componentName"></param>
        /// <param name="fieldCrypto"></param>
        public string decryptItem(string pathApp, string componentName, string toDecypt, string fieldCrypto)
        {
            // Stays empty unless the flag says true, so an unencrypted setting yields "" rather
            // than its plain value.
            string result = "";
            try
            {
                string flagValue = Util.getAppSettingValueFromProject(componentName, fieldCrypto, pathApp);
                // Case-insensitive. The Contains test also accepts values such as "True" or " true
                // ", which the Equals test alone would miss.
                if ((!string.IsNullOrEmpty(flagValue) && flagValue.ToLower().Equals("true")) || (!string.IsNullOrEmpty(flagValue) && flagValue.ToLower().Contains("true")))
                {
                    bool isDecrypt;
                    //Se busca encriptado 
                    string decodeValue = DecodeValue(toDecypt);
                    // On failure tryDecrypt returns its input, so the result is the decoded but
                    // still encrypted text, and an error is logged.
                    result = tryDecrypt(pathApp, decodeValue, out isDecrypt);
                    if (!isDecrypt)
                    {
                        LoggerMessage.loggerError(pathApp, MethodBase.GetCurrentMethod().Name, "Error al realizar el desencriptado del campo: DBPassword", nameof(EncryptItemConfig));
                    }
                }
            }
            catch (Exception e)
            {
                // Unlike encryptItem, exceptions are logged and swallowed, and the method returns
                // whatever result holds.
                LoggerMessage.loggerCritical(pathApp, MethodBase.GetCurrentMethod().Name, e.Message, nameof(EncryptItemConfig));
            }
            return result;
        }

        /// <summary>
        /// Encripta una cadena de texto
        /// </summary>
        /// <param name="pathApp"></param>
        /// <param name="toEncrypt"></param>
        /// <returns></returns>
        public string encryptValue(string pathApp, string toEncrypt)
        {
            // Decodes XML entities first, then encrypts. If encryption fails, it logs and returns
            // the decoded plain text instead of throwing.
            string result;

            string toEncriptVal = DecodeValue(toEncrypt);

            bool isEncrypt;
            //se encripta el valor de la clave para ser guardado en el app.config
            result = tryEncrypt(pathApp, toEncriptVal, out isEncrypt);

            if (!isEncrypt)
            {
                LoggerMessage.loggerError(pathApp, MethodBase.GetCurrentMethod().Name, "Error al realizar el encriptado de los datos", nameof(EncryptItemConfig));
                result = toEncriptVal;
            }

            return result;
        }

        /// <summary>
        /// Intenta encriptar un valor
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string tryEncrypt(string pathApp, string value, out bool isEncrypt)
        {
            // Never throws. On failure it returns value unchanged with isEncrypt false.
            string valueEncript = String.Empty;
            try
            {
                valueEncript = CryptoProvider.Encrypt(value);
                isEncrypt = true;
            }
            catch (Exception e)
            {
                LoggerMessage.loggerCritical(pathApp, MethodBase.GetCurrentMethod().Name, e.Message, nameof(EncryptItemConfig));
                valueEncript = value;
                isEncrypt = false;
            }
            return valueEncript;

        }

        /// <summary>
        /// Intenta desencriptar un valor
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string tryDecrypt(string pathApp, string value, out bool isEncrypt)
        {
            // Never throws. isEncrypt reports whether decryption succeeded, and on failure value
            // is returned unchanged.
            string valueDecript;
            try
            {
                valueDecript = CryptoProvider.Decrypt(value);
                isEncrypt = true;
            }
            catch (Exception e)
            {
                LoggerMessage.loggerCritical(pathApp, MethodBase.GetCurrentMethod().Name, e.Message, nameof(EncryptItemConfig));
                valueDecript = value;
                isEncrypt = false;
            }
            return valueDecript;
        }

        //Obtiene el valor deseado decodificado, para poder encriptarlo sin problemas.
        public string DecodeValue(string toDecode)
        {
            // null or empty input gives "".
            string Result = string.Empty;

            if (toDecode != null && toDecode != string.Empty)
            {
                // Escaping first keeps the SecurityElement constructor from rejecting text
                // containing '<' or '>'. Reading Text unescapes it, so entity references such as
                // "&amp;" come back as "&" and escaped raw characters return to their original
                // form.
                SecurityElement element = new SecurityElement("unescape", EscapeXML(toDecode));
                Result = element.Text;
            }
            return Result;
        }

        //Busqueda de carácteres inválidindos para convertir en unsafe.
        private string EscapeXML(string nodeText)
        {
            // Text that SecurityElement already accepts is returned as is; only invalid text is
            // escaped.
            if (!SecurityElement.IsValidText(nodeText))
            {
                return SecurityElement.Escape(nodeText);
            }
            return nodeText;
        }
    }
}
