/*
 * Rewrites the installed configuration files of a multi-component application server and its
 * client tools after installation or reinstallation. Folder paths come from HKLM registry values,
 * read first under SOFTWARE and then under its Wow6432Node view. Files are edited in one of two
 * ways. One rewrites them line by line, rebuilding each `<add .../>` line whose text contains key
 * fragments. The other uses small XmlDocument helpers that load, change and save one file per
 * call. configura applies fresh-install settings: folder permissions, paths, loopback endpoints,
 * database defaults and mail providers. configuraReistalar restores component configs from their
 * "_Resp.config" copies and adds, removes or encrypts settings. configuraBDADD creates the
 * database from credentials held in Program.Globals, which setSQLConfiguration can fill from the
 * installed config.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Diagnostics;
using UtilsCryptography;
using ConfiguradorDalriren.Common;
using System.Collections.Generic;
using ConfiguradorDalriren;
using System.Xml.Linq;
using System.Net.NetworkInformation;
using System.Linq;
using System.Net.Sockets;
using ScriptApplier;
using ConfiguradorDalriren.Helpers;

namespace ConfiguradorDalriren
{
    /// <summary>
    /// Methods keep no state between calls except the static IPAddressSelected. Every XML helper
    /// below loads its file, changes it and saves it again within one call. Consecutive helper
    /// calls on the same file therefore each see the previous call's result on disk, and a sequence
    /// of N calls reads and writes that file N times.
    /// </summary>
    class dalrirenConfig
    {
        /// <summary>
        /// Creates or truncates the file at aRuta concatenated with aNombreArchivo, with no
        /// separator added, so aRuta must end in a backslash or be empty. configuraReistalar passes
        /// "", so its log lands in the process's current directory. Opening the StreamWriter
        /// creates the file with zero length, and closing it at once leaves it empty. Errors are
        /// not thrown: the method returns "" on success and the exception's full text otherwise, so
        /// callers must test the string.
        /// </summary>
        public string CreaArchivo(string aRuta, string aNombreArchivo)
        {
            try
            {
                StreamWriter sw = new StreamWriter(aRuta + aNombreArchivo);
                sw.Close();
                return "";
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// Writes aContenido to aRuta with append set to false, so existing content is replaced and
        /// a missing file is created. Like CreaArchivo, it reports errors by returning the
        /// exception text and returns "" on success. That lets the catch block in
        /// configuraReistalar call it without a nested try.
        /// </summary>
        public static string EscribirContenido(string aRuta, string aContenido)
        {
            try
            {
                StreamWriter sw = new StreamWriter(aRuta, false);
                sw.Write(aContenido);
                sw.Close();
                return "";
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        public static bool ExisteArchivo(string aRuta)
        {
            return File.Exists(aRuta);
        }

        /// <summary>
        /// Cuts a path back to its parent folder, keeping the trailing backslash (character code
        /// 92). A trailing backslash on the input is stepped over first, so "C:\A\B" and "C:\A\B\"
        /// both give "C:\A\". For "C:\A\B" the scan starts at index 5 ('B'), stops at the backslash
        /// at index 4 and returns the first five characters. When no earlier backslash exists, the
        /// loop ends at index 0 and only the first character is returned. The input must be
        /// non-empty, because its last index is read before any check.
        /// </summary>
        public string quitaUltimaCarpeta(string aRuta)
        {
            string ruta = "";
            int iNC = aRuta.Length - 1;
            ruta = aRuta;
            if (ruta[iNC] == 92)
            {
                iNC--;
            }
            while (iNC > 0)
            {
                if (ruta[iNC] == 92)
                {
                    break;
                }
                iNC--;
            }
            ruta = ruta.Substring(0, iNC + 1);
            return ruta;
        }

        #region methods
        /// <summary>
        /// configura fills this with the first candidate address before showing FrmSeleccionIP and
        /// reads it back after ShowDialog returns. Whatever address it holds when the dialog closes
        /// becomes the host written into temporallyUri. Being static, its value outlives any one
        /// instance or call.
        /// </summary>
        public static String IPAddressSelected = "";

        /// <summary>
        /// Returns the tail of a config line, starting at the closing quote of its value attribute,
        /// so a caller can rebuild key and value while keeping whatever followed.
        /// IndexOf("value=")+6 lands on the opening quote, and the loop increments before testing,
        /// so that quote is skipped and the scan stops at the next one. For `&lt;add key="a"
        /// value="x" lockItem="true"/&gt;` the result is `" lockItem="true"/&gt;`. Without
        /// "value=", lastPos stays 0 and the whole line comes back. The default `"/&gt;` is
        /// returned only for an empty line.
        /// </summary>
        public string getlaststr(string line)
        {
            string lastPart = "\"/>";
            int lastPos = 0;
            if (line.Contains("value="))
            {
                lastPos = line.IndexOf("value=") + 6;
                while (lastPos < line.Length)
                {
                    lastPos++;
                    if (line[lastPos] == '"')
                    {
                        break;
                    }
                }
            }
            if (lastPos < line.Length)
            {
                lastPart = line.Substring(lastPos);
            }
            return lastPart;
        }

        /// <summary>
        /// SecurityElement.Escape replaces &lt;, &gt;, &amp;, " and ' with their XML entities, so
        /// "a&amp;b" becomes "a&amp;amp;b" and the text can sit inside an attribute value. Null and
        /// empty input both yield String.Empty rather than null.
        /// </summary>
        public string encodeXMLCharacter(string line)
        {
            string encodedValue = String.Empty;

            if (line != null && line != String.Empty)
                encodedValue = SecurityElement.Escape(line);

            return encodedValue;
        }

        /// <summary>
        /// Reads attribute atr from the first node matched by the XPath in childItem, and returns
        /// "true" when nothing matches. The document is saved back to the file even though nothing
        /// changed, so XmlDocument re-serializes the file on every call.
        /// </summary>
        private string GetAtribNode(String file, String parentItem, String childItem, String element, String atr)
        {
            string valor;

            XmlDocument xmlDoc = new XmlDocument(); //* create an xml document object.
            xmlDoc.Load(file); //* load the xml document from the specified file.
            XmlNode rootNode = xmlDoc.SelectSingleNode(parentItem); //* select the root node..                
            XmlElement notifyNode = (XmlElement)xmlDoc.SelectSingleNode(childItem);
            valor = "true";

            if (notifyNode != null)
            {
                valor = notifyNode.Attributes[atr].Value;
            }

            xmlDoc.Save(file); //* save the xml document.

            return valor;
        }

        /// <summary>
        /// Removes the first node matched by childItem from its own parent; any further matches
        /// stay. With no match, the content is left as it is but the file is still re-saved. The
        /// result is true whenever no exception escapes, so it does not tell whether anything was
        /// removed.
        /// </summary>
        private bool DeleteNode(String file, String parentItem, String childItem, String element)
        {
            XmlDocument xmlDoc = new XmlDocument(); //* create an xml document object.
            xmlDoc.Load(file); //* load the xml document from the specified file.
            XmlNode rootNode = xmlDoc.SelectSingleNode(parentItem); //* select the root node..                
            XmlElement tempNode = (XmlElement)xmlDoc.SelectSingleNode(childItem);

            if (tempNode != null)
            {
                tempNode.ParentNode.RemoveChild(tempNode);
            }

            xmlDoc.Save(file); //* save the xml document.

            return true;
        }

        /// <summary>
        /// Appends each given attribute to the first node matched by childItem.
        /// XmlAttributeCollection.Append drops an existing attribute of the same name before adding
        /// the new one, so calling this again updates values instead of duplicating them. Returns
        /// true when the node was found; otherwise it returns false and adds nothing.
        /// </summary>
        private bool AddAttribute(String file, String childItem, List<Attribute> attributes)
        {
            XmlDocument xmlDoc = new XmlDocument(); //* create an xml document object.
            xmlDoc.Load(file); //* load the xml document from the specified file.

            XmlNode tempNode = xmlDoc.SelectSingleNode(childItem); //new attribute
            if (tempNode != null)
            {
                foreach (Attribute att in attributes)
                {
                    XmlAttribute xa1 = xmlDoc.CreateAttribute(att.name);
                    xa1.Value = att.value;
                    tempNode.Attributes.Append(xa1);
                }

                xmlDoc.Save(file); //* save the xml document.

                return true;
            }

            xmlDoc.Save(file); //* save the xml document.

            return false;
        }

        /// <summary>
        /// Creates element under the node matched by parentItem only when childItem matches
        /// nothing, so repeated calls add the node once. The return value reports that choice: true
        /// when the node was created, false when it already existed. configuraReistalar relies on
        /// this to encrypt a password only on the run that first adds its _Crypto flag. parentItem
        /// must match a node, because rootNode is dereferenced before the new element is built.
        /// </summary>
        private bool AddNode(String file, String parentItem, String childItem, String element, List<Attribute> attributes)
        {

            XmlDocument xmlDoc = new XmlDocument(); //* create an xml document object.
            xmlDoc.Load(file); //* load the xml document from the specified file.
            XmlNode rootNode = xmlDoc.SelectSingleNode(parentItem); //* select the root node..                
            XmlNode tempNode = xmlDoc.SelectSingleNode(childItem); //new node

            if (tempNode == null)
            {
                XmlElement newNode = rootNode.OwnerDocument.CreateElement(element);

                foreach (Attribute att in attributes)
                {
                    XmlAttribute xa1 = newNode.OwnerDocument.CreateAttribute(att.name);
                    xa1.Value = att.value;
                    newNode.Attributes.Append(xa1);
                }

                // The element was created by this same document, so its clone can be appended
                // directly without importing it.
                rootNode.AppendChild(newNode.Clone());

                xmlDoc.Save(file); //* save the xml document.

                return true;
            }
            xmlDoc.Save(file); //* save the xml document.

            return false;
        }

        /// <summary>
        /// Replaces the named attribute on the first node matched by element, but only when its
        /// current value is non-empty; an empty value stays empty. A matched node must carry that
        /// attribute, because its Value is read without a null check. The file is saved whether or
        /// not anything changed.
        /// </summary>
        private void ModifyAttribute(String file, String element, String attribute, String value)
        {
            XmlDocument xmlDoc = new XmlDocument(); //* create an xml document object.
            xmlDoc.Load(file); //* load the xml document from the specified file.
            XmlNode tempNode = xmlDoc.SelectSingleNode(element);

            if (tempNode != null)
            {
                if (tempNode.Attributes[attribute].Value != "")
                {
                    tempNode.Attributes[attribute].Value = value;
                }
            }
            xmlDoc.Save(file); //* save the xml document.
        }

        /// <summary>
        /// Encrypts the named attribute in place with CryptoProvider.Encrypt when encrypt is true
        /// and the current value is non-empty. configuraReistalar passes AddNode's result as
        /// encrypt. A value is therefore encrypted on the run that creates its _Crypto flag, and
        /// left alone on later runs, when the flag already exists and AddNode returns false.
        /// </summary>
        private void EncryptPassword(String file, String element, String attribute, bool encrypt)
        {
            XmlDocument xmlDoc = new XmlDocument(); //* create an xml document object.
            xmlDoc.Load(file); //* load the xml document from the specified file.
            XmlNode tempNode = xmlDoc.SelectSingleNode(element);

            if (tempNode != null)
            {
                if (tempNode.Attributes[attribute].Value != "")
                {
                    if (encrypt)
                    {
                        tempNode.Attributes[attribute].Value = UtilsCryptography.CryptoProvider.Encrypt(tempNode.Attributes[attribute].Value);
                    }
                }
            }
            xmlDoc.Save(file); //* save the xml document.
        }

        #endregion

        /// <summary>
        /// Runs cacls through cmd on the folder and its subfolders, editing the ACL instead of
        /// replacing it. Full control goes to the English group name first. Because of "&amp;", the
        /// Spanish group is tried even when the English name does not resolve. The
        /// process is started with the runas verb and is not waited for, so the grants may still be
        /// running when the following steps start.
        /// </summary>
        public static void SetPermissions(string appPath, string directoryName)
        {
            Process p = new Process();
            ProcessStartInfo info = new ProcessStartInfo();
            // getFromRegistryWorkingPath returns String.Empty when the key is missing, and
            // Path.Combine("", "ClienteADD") is just "ClienteADD". cacls then works on a folder
            // relative to the process's current directory.
            String addPath = Path.Combine(appPath, directoryName);
            info.FileName = "cmd.exe";
            info.Arguments = "/c cacls \"" + addPath + "\" /t /e /p Everyone:f &" + "cacls \"" + addPath + "\" /t /e /p Todos:f";
            info.Verb = "runas";
            p.StartInfo = info;
            p.Start();
        }

        /// <summary>
        /// On reinstall, restores each component config from its "_Resp.config" copy and applies
        /// setting changes to it. It then keeps user data and encrypts passwords in the
        /// ConfigurationClient and Dalriren.exe configs. Any exception stops the rest and is written to
        /// InstallConfig_fp.txt.
        /// </summary>
        public void configuraReistalar()
        {
            string dirBase = "DIRECTORIOBASE";
            string dirBaseDalriren;
            // The name is relative, so the log is created in the current working directory. It is
            // deleted up front so that, after a run, the file exists only if that run failed, and
            // it holds only that failure's message.
            string txtRegi = "InstallConfig_fp.txt";
            List<string> apps = new List<string>();

            try
            {
                if (ConfiguradorDalriren.dalrirenConfig.ExisteArchivo(txtRegi))
                {
                    try
                    {
                        File.Delete(txtRegi);
                    }
                    catch (System.Exception)
                    {
                    }
                }

                // DIRECTORIOBASE is looked up under the application-server key first, then under
                // the Wow6432Node view that 32-bit installs use on 64-bit Windows.
                // Registry.GetValue returns null when the key or value is missing, which is what
                // triggers each fallback.
                dirBaseDalriren = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);

                if (dirBaseDalriren == null)
                {
                    dirBaseDalriren = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);
                }

                String appDir = "";

                if (dirBaseDalriren != null && dirBaseDalriren != "")
                {
                    appDir = dirBaseDalriren;
                }
                else
                {
                    // When the application-server key gives nothing, the Formatos Digitales key is
                    // tried and its folder name is stripped to reach the shared parent. For
                    // "C:\Prog\Formatos Digitales\", upper-casing gives "C:\PROG\FORMATOS
                    // DIGITALES\" and the first Replace leaves "C:\PROG\". The second Replace
                    // covers a value stored without the trailing backslash. Upper-casing makes the
                    // match case-insensitive, and Windows paths are case-insensitive, so the
                    // combined paths still resolve.
                    dirBaseDalriren = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Formatos Digitales\", dirBase, null);

                    if (dirBaseDalriren == null)
                    {
                        dirBaseDalriren = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Formatos Digitales\", dirBase, null);
                    }

                    appDir = dirBaseDalriren;

                    if (appDir != null)
                    {
                        appDir = appDir.ToUpper();
                        appDir = appDir.Replace("FORMATOS DIGITALES\\", "");
                        appDir = appDir.Replace("FORMATOS DIGITALES", "");
                    }
                }

                // With neither key present, the method returns without creating
                // InstallConfig_fp.txt, so a missing log does not show that anything was
                // configured.
                if (appDir == null || appDir == "")
                {
                    return;
                }

                String aDirBase = Path.Combine(appDir, "Servidor de Aplicaciones");
                String aDirBaseAdd = Path.Combine(appDir, "ConfiguradorADD");


                // Each entry is a path without extension. The loop appends "_Resp.config" for the
                // saved copy and ".config" for the live file, for example "...\Servidor de
                // Aplicaciones\Fiscal_Resp.config".
                apps.Add(Path.Combine(aDirBase, "Dalriren"));
                apps.Add(Path.Combine(aDirBase, "Fiscal"));
                apps.Add(Path.Combine(aDirBase, "DigitalStorage"));
                apps.Add(Path.Combine(aDirBase, "AdminPAQ"));
                apps.Add(Path.Combine(aDirBase, "Delivery"));
                apps.Add(Path.Combine(aDirBase, "Reporting"));
                apps.Add(Path.Combine(aDirBase, "Security"));

                // For Dalriren.exe the _Resp copy is only decrypted, never copied over
                // Dalriren.exe.config. Its settings are carried over by keepingUserData in the
                // Dalriren.exe Config region.
                apps.Add(Path.Combine(aDirBase, "Dalriren.exe"));

                foreach (String app in apps)
                {
                    // A component whose saved copy does not exist is skipped without a log entry.
                    if (File.Exists(app + "_Resp.config"))
                    {
                        // A return of 1 is treated as success. Any other value is logged and then
                        // thrown, and the outer catch turns it into the InstallConfig_fp.txt
                        // message. Components later in the list, the ConfigurationClient step and
                        // the Dalriren.exe step are then not processed.
                        if (OldDecrypt.DecryptCompleteConfigurationFile(app + "_Resp.config") == 1)
                        {
                            //Leemos los datos y los copiamos!
                            string[] lines = File.ReadAllLines(app + "_Resp.config");

                            // The live config is overwritten with every line of the decrypted
                            // copy, and the per-component edits that follow run on that restored
                            // file.
                            if (!(Path.GetFileName(app).Equals("Dalriren.exe")))
                            {
                                File.WriteAllLines(app + ".config", lines);
                            }

                            // Both keys are added only when absent, so values already in the
                            // restored copy are kept. The fresh-install path in configura instead
                            // rewrites them to fixed values.
                            if (Path.GetFileName(app) == "DigitalStorage")
                            {
                                string parentItem = "//configuration/appSettings";
                                string childItem = "//configuration/appSettings/add[@key='Procesos']";

                                List<Attribute> list_att = new List<Attribute>();
                                list_att.Add(new Attribute("key", "Procesos"));
                                list_att.Add(new Attribute("value", "Compras|Gastos|Gastos fijos"));
                                list_att.Add(new Attribute("lockItem", "true"));

                                AddNode(app + ".config", parentItem, childItem, "add", list_att);

                                // The list is reused for the next node. Clearing it is enough,
                                // because AddNode has already copied the values into new XML
                                // attributes.
                                list_att.Clear();

                                childItem = "//configuration/appSettings/add[@key='DiasBusquedaResponsable']";
                                list_att.Add(new Attribute("key", "DiasBusquedaResponsable"));
                                list_att.Add(new Attribute("value", "90"));

                                AddNode(app + ".config", parentItem, childItem, "add", list_att);

                            }

                            // encriptar is true only when ProxyPassword_Crypto was just created,
                            // so ProxyPassword is encrypted only on the run that adds the flag. If
                            // the restored copy already carries the flag, its ProxyPassword value
                            // is left as it is.
                            if (Path.GetFileName(app) == "Dalriren")
                            {
                                #region nodos para crear
                                String parentItem = "//configuration/appSettings";
                                String childItem = "//configuration/appSettings/add[@key='ProxyPassword_Crypto']";
                                String element = "//configuration/appSettings/add[@key='ProxyPassword']";

                                List<Attribute> list_att = new List<Attribute>();

                                list_att.Add(new Attribute("key", "ProxyPassword_Crypto"));
                                list_att.Add(new Attribute("value", "true"));
                                list_att.Add(new Attribute("lockItem", "true"));

                                bool encriptar = AddNode(app + ".config", parentItem, childItem, "add", list_att);

                                EncryptPassword(app + ".config", element, "value", encriptar);

                                #endregion

                            }

                            // Fiscal gets the same flag-then-encrypt step for FtpSATPassword. A
                            // fixed set of keys and description entries is then removed, changed
                            // or added.
                            if (Path.GetFileName(app) == "Fiscal")//configuraciones de emitidos
                            {

                                #region agregando nodes

                                String parentAppDesc = "//configuration/appSettingsDescriptionManager/AppSettingsDescription";
                                String parentAppSetting = "//configuration/appSettings";
                                String childFTPPass = "//configuration/appSettings/add[@key='FtpSATPassword_Crypto']";
                                String elementFTPPass = "//configuration/appSettings/add[@key='FtpSATPassword']";


                                List<Attribute> list_att = new List<Attribute>();

                                list_att.Add(new Attribute("key", "FtpSATPassword_Crypto"));
                                list_att.Add(new Attribute("value", "true"));
                                list_att.Add(new Attribute("lockItem", "true"));

                                bool encriptar = AddNode(app + ".config", parentAppSetting, childFTPPass, "add", list_att);

                                AddNode(app + ".config", parentAppSetting, childFTPPass, "add", list_att);

                                EncryptPassword(app + ".config", elementFTPPass, "value", encriptar);
                                #endregion

                                #region borrar nodes
                                // Each DeleteNode call reloads and re-saves Fiscal.config. A key
                                // that is not present leaves the content unchanged, so this list
                                // also works on configs that never had some of these keys.
                                string childItem = "//configuration/appSettings/add[@key='URLCancelacionCFD']";

                                DeleteNode(app + ".config", parentAppSetting, childItem, "add");

                                childItem = "//configuration/appSettings/add[@key='URLCancelacionCFDAdminPAQ']";

                                DeleteNode(app + ".config", parentAppSetting, childItem, "add");

                                childItem = "//configuration/appSettings/add[@key='URLAdminPAQ']";

                                DeleteNode(app + ".config", parentAppSetting, childItem, "add");

                                childItem = "//configuration/appSettings/add[@key='URLNominas']";

                                DeleteNode(app + ".config", parentAppSetting, childItem, "add");

                                childItem = "//configuration/appSettings/add[@key='URLCancelacionCFDNominas']";

                                DeleteNode(app + ".config", parentAppSetting, childItem, "add");

                                childItem = "//configuration/appSettings/add[@key='URLRetenciones']";

                                DeleteNode(app + ".config", parentAppSetting, childItem, "add");

                                childItem = "//configuration/appSettings/add[@key='URLCancelacionRetenciones']";

                                DeleteNode(app + ".config", parentAppSetting, childItem, "add");

                                childItem = "//configuration/appSettings/add[@key='URLPACService']";

                                DeleteNode(app + ".config", parentAppSetting, childItem, "add");

                                childItem = "//configuration/appSettings/add[@key='URLPACService_Aditionals']";

                                DeleteNode(app + ".config", parentAppSetting, childItem, "add");

                                //borrar los nodes de descripciones

                                childItem = "//configuration/appSettingsDescriptionManager/AppSettingsDescription/add[@key='2.5']";

                                DeleteNode(app + ".config", parentAppDesc, childItem, "add");

                                childItem = "//configuration/appSettingsDescriptionManager/AppSettingsDescription/add[@key='2.6']";

                                DeleteNode(app + ".config", parentAppDesc, childItem, "add");

                                childItem = "//configuration/appSettingsDescriptionManager/AppSettingsDescription/add[@key='4.1']";

                                DeleteNode(app + ".config", parentAppDesc, childItem, "add");

                                childItem = "//configuration/appSettingsDescriptionManager/AppSettingsDescription/add[@key='4.2']";

                                DeleteNode(app + ".config", parentAppDesc, childItem, "add");

                                // modificar descripciones

                                childItem = "//configuration/appSettingsDescriptionManager/AppSettingsDescription/add[@key='2.4']";

                                // ModifyAttribute changes the description only if it is already
                                // non-empty. The trailing tab is stored as part of the value.
                                ModifyAttribute(app + ".config", childItem, "description", "El certificado del comprobante corresponde a un CSD o FIEL\t");

                                childItem = "//configuration/appSettingsDescriptionManager/AppSettingsDescription/add[@key='5.1']";

                                ModifyAttribute(app + ".config", childItem, "description", "En cargar Recibidos: El RFC del comprobante Recibido corresponde con el RFC del ADD\t");

                                #endregion

                                // The 6.1 and 7.1 description entries are added only when no entry
                                // with that key exists, so an entry already present keeps its own
                                // description and value.
                                childItem = "//configuration/appSettingsDescriptionManager/AppSettingsDescription/add[@key='6.1']";

                                List<Attribute> att_items = new List<Attribute>();
                                att_items.Add(new Attribute("key", "6.1"));
                                att_items.Add(new Attribute("description", "En cargar Emitidos: El RFC del comprobante Emitido corresponde con el RFC del ADD\t"));
                                att_items.Add(new Attribute("value", "true"));

                                AddNode(app + ".config", parentAppDesc, childItem, "add", att_items);

                                childItem = "//configuration/appSettingsDescriptionManager/AppSettingsDescription/add[@key='7.1']";

                                att_items = new List<Attribute>();
                                att_items.Add(new Attribute("key", "7.1"));
                                att_items.Add(new Attribute("description", "Validar estructura de XML timbrados por el SAT "));
                                att_items.Add(new Attribute("value", "false"));

                                AddNode(app + ".config", parentAppDesc, childItem, "add", att_items);

                                /****convertor***/
                                childItem = "//configuration/appSettings/add[@key='URLPSRDDBroker']";
                                // Deleting and then re-adding sets these two URLs to the fixed
                                // values on every run. AddNode alone would keep whatever value a
                                // restored entry already had.
                                DeleteNode(app + ".config", parentAppSetting, childItem, "add");

                                childItem = "//configuration/appSettings/add[@key='URLPSRDDFileSharing']";
                                DeleteNode(app + ".config", parentAppSetting, childItem, "add");

                                childItem = "//configuration/appSettings/add[@key='URLPSRDDBroker']";

                                List<Attribute> list_att2 = new List<Attribute>();
                                list_att2.Add(new Attribute("key", "URLPSRDDBroker"));
                                list_att2.Add(new Attribute("value", "https://servicios.sellarxml.com/Broker/BrokerService.svc/soap"));

                                AddNode(app + ".config", parentAppSetting, childItem, "add", list_att2);

                                childItem = "//configuration/appSettings/add[@key='URLPSRDDFileSharing']";

                                list_att2 = new List<Attribute>();
                                list_att2.Add(new Attribute("key", "URLPSRDDFileSharing"));
                                list_att2.Add(new Attribute("value", "https://recepcion.sellarxml.com/PublicFileSharing/FileSharingService.svc/soap"));

                                AddNode(app + ".config", parentAppSetting, childItem, "add", list_att2);

                                childItem = "//configuration/appSettings/add[@key='PathCatalogsDoctosDigitales']";

                                list_att2 = new List<Attribute>();
                                list_att2.Add(new Attribute("key", "PathCatalogsDoctosDigitales"));
                                // aDirBase comes from Path.Combine and has no trailing backslash,
                                // hence the explicit one before Extras.
                                list_att2.Add(new Attribute("value", aDirBase + "\\Extras\\CatalogsDoctosDigitales.xml"));

                                AddNode(app + ".config", parentAppSetting, childItem, "add", list_att2);

                                string childItemRetencionCancel = "//configuration/appSettings/add[@key='RetencionNameSpaceCancel']";

                                list_att2 = new List<Attribute>();
                                list_att2.Add(new Attribute("key", "RetencionNameSpaceCancel"));
                                list_att2.Add(new Attribute("value", "http://www.sat.gob.mx/esquemas/retencionpago/1"));
                                list_att2.Add(new Attribute("lockItem", "true"));

                                AddNode(app + ".config", parentAppSetting, childItemRetencionCancel, "add", list_att2);

                                childItem = "//configuration/appSettings/add[@key='FTPCerSAT']";
                                DeleteNode(app + ".config", parentAppSetting, childItem, "add");

                            }

                        }
                        else
                        {
                            // The failure is logged through LoggerMessage under aDirBase. The
                            // exception then stops the loop, and the outer catch records only its
                            // short message.
                            ConfiguradorDalriren.Common.LoggerMessage.loggerError(aDirBase, System.Reflection.MethodBase.GetCurrentMethod().Name, "No fué posible desencriptar los archivos de configuración de componentes. " + app, "dalrirenConfig");
                            throw new Exception("No fué posible desencriptar los archivos de configuración de componentes.");
                        }

                    }

                }

                #region ConfigurationClient

                if (File.Exists(Path.Combine(aDirBaseAdd, "ConfigurationClient.config")))
                {
                    String origFile = Path.Combine(aDirBaseAdd, "ConfigurationClient.config");
                    String saveFile = Path.Combine(aDirBaseAdd, "ConfigurationClient_Resp.config");

                    //BDD
                    Common.ConfigUtil.Instance.keepingUserData(origFile, saveFile, "ServidorBDDComercialSection", "add", true);
                    // encriptUserData runs after keepingUserData on the same section, so it acts
                    // on the values as they stand after that call. Each password field is paired
                    // with a matching _Crypto attribute name.
                    Common.ConfigUtil.Instance.encriptUserData(origFile, "ServidorBDDComercialSection", "add", "password", "password_Crypto");

                    //Config
                    Common.ConfigUtil.Instance.keepingUserData(origFile, saveFile, "DalrirenClientSection", "add", true);

                    //AddViewer
                    Common.ConfigUtil.Instance.keepingUserData(origFile, saveFile, "AddViewerSection", "add", true);
                    Common.ConfigUtil.Instance.encriptUserData(origFile, "AddViewerSection", "add", "AppUserPswd", "AppUserPswd_Crypto");
                    Common.ConfigUtil.Instance.encriptUserData(origFile, "AddViewerSection", "add", "AddAdminUserPswd", "AddAdminUserPswd_Crypto");

                    //ConfigIps
                    Common.ConfigUtil.Instance.keepingUserData(origFile, saveFile, "ConfigIpsSection", "add", true);
                }


                #endregion

                #region Dalriren.exe Config

                // Dalriren.exe.config gets its appSettings handled by keepingUserData against its
                // saved copy. It passes false where the ConfigurationClient sections pass true.
                string origFileConfig = Path.Combine(aDirBase, "Dalriren.exe.config");

                if (File.Exists(origFileConfig))
                {
                    String saveFile = Path.Combine(aDirBase, "Dalriren.exe_Resp.config");

                    Common.ConfigUtil.Instance.keepingUserData(origFileConfig, saveFile, "appSettings", "add", false);
                    // encryptItemByComponent combines "Servidor de Aplicaciones" with the
                    // installer directory, not with aDirBase, so it works on the config under the
                    // installer's folder.
                    encryptItemByComponent("Servidor de Aplicaciones", "Dalriren.exe", "DBPassword", "DBPassword_crypto");

                    // Aqui vamos a crear las sección para los binginds de los servicios de almacen digital

                    #region agregando bindings para el cliente fiscal docstyle

                    String parentItem = "//configuration/system.serviceModel/bindings/basicHttpBinding/binding[@name='BasicHttpBinding_IDigitalStorage']";
                    // 2147483647 is Int32.MaxValue. If the binding is missing, AddAttribute
                    // returns false and adds nothing; an existing attribute of the same name has
                    // its value replaced.
                    List<Attribute> list_att = new List<Attribute>();
                    list_att.Add(new Attribute("maxReceivedMessageSize", "2147483647"));

                    AddAttribute(origFileConfig, parentItem, list_att);

                    parentItem = "//configuration/system.serviceModel/bindings/basicHttpBinding/binding[@name='BasicHttpBinding_IDelivery']";
                    list_att.Clear();
                    // Streamed transfer with a 65536-byte buffer. Because Append replaces
                    // same-named attributes, rerunning this step updates these values instead of
                    // duplicating them.
                    list_att.Add(new Attribute("transferMode", "Streamed"));
                    list_att.Add(new Attribute("maxBufferSize", "65536"));
                    list_att.Add(new Attribute("maxReceivedMessageSize", "2147483647"));

                    AddAttribute(origFileConfig, parentItem, list_att);

                    parentItem = "//configuration/system.serviceModel/bindings/basicHttpBinding/binding[@name='BasicHttpBinding_IStampService']";
                    list_att.Clear();
                    list_att.Add(new Attribute("transferMode", "Streamed"));
                    list_att.Add(new Attribute("maxBufferSize", "65536"));
                    list_att.Add(new Attribute("maxReceivedMessageSize", "2147483647"));

                    AddAttribute(origFileConfig, parentItem, list_att);

                    list_att.Clear();
                    // Without a leading "//", the XPath is evaluated from the document node, so it
                    // matches only when configuration is the root element. The binding is added
                    // before the endpoint that names it in bindingConfiguration.
                    String bindingParent = "configuration/system.serviceModel/bindings/basicHttpBinding";
                    parentItem = "//configuration/system.serviceModel/bindings/basicHttpBinding/binding[@name='BasicHttpBinding_IStampServiceDocStyle']";
                    list_att.Add(new Attribute("name", "BasicHttpBinding_IStampServiceDocStyle"));
                    list_att.Add(new Attribute("sendTimeout", "00:05:00"));
                    list_att.Add(new Attribute("receiveTimeout", "00:05:00"));

                    // Created only if no binding with this name exists; an existing binding keeps
                    // its own timeouts.
                    AddNode(origFileConfig, bindingParent, parentItem, "binding", list_att);

                    list_att.Clear();
                    String clientParent = "configuration/system.serviceModel/client";
                    parentItem = "//configuration/system.serviceModel/client/endpoint[@name='BasicHttpBinding_IStampServiceDocStyle']";
                    // The endpoint points at the loopback address on port 9080, like the endpoints
                    // configura writes. It is added only when no endpoint with this name exists.
                    list_att.Add(new Attribute("address", "http://127.0.0.1:9080/dalriren/fiscalDocStyle"));
                    list_att.Add(new Attribute("binding", "basicHttpBinding"));
                    list_att.Add(new Attribute("bindingConfiguration", "BasicHttpBinding_IStampServiceDocStyle"));
                    list_att.Add(new Attribute("contract", "FiscalDocStyleService.IStampServiceDocStyle"));
                    list_att.Add(new Attribute("name", "BasicHttpBinding_IStampServiceDocStyle"));

                    AddNode(origFileConfig, clientParent, parentItem, "endpoint", list_att);

                    list_att.Clear();
                    // AddAttribute replaces the existing value attribute, so the schema version is
                    // set even where the key already has a value. Without the key, nothing is
                    // added.
                    parentItem = "//configuration/appSettings/add[@key='DalrirenSchemaVersion']";
                    list_att.Add(new Attribute("value", "1.1.4.0"));

                    AddAttribute(origFileConfig, parentItem, list_att);

                    #endregion
                }
                #endregion
            }
            catch (Exception r)
            {
                // CreaArchivo("", ...) creates an empty file in the current directory, and
                // EscribirContenido then writes only the exception's Message, without the stack
                // trace. Both report failure by return value, which is ignored here.
                CreaArchivo("", txtRegi);
                EscribirContenido(txtRegi, r.Message);
            }
        }

        /// <summary>
        /// Metodo para obtener las tarjetas de red activas
        /// </summary>
        /// <returns>List</returns>
        private List<IPAddressInformation> getValidIpList()
        {
            List<IPAddressInformation> addressList = new List<IPAddressInformation>();

            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    //filtramos por tipo de tarjeta
                    if (ni.NetworkInterfaceType != NetworkInterfaceType.Wireless80211)
                    {
                        UnicastIPAddressInformationCollection ipInfo = ni.GetIPProperties().UnicastAddresses;
                        addressList.AddRange(ipInfo.Where(interfaceIp => interfaceIp.Address.AddressFamily == AddressFamily.InterNetwork && interfaceIp.IsDnsEligible && interfaceIp.Address.ToString().Length > 7 && !interfaceIp.Address.ToString().Contains("ocal") && !interfaceIp.Address.ToString().Contains("127.0.0.1")));
                    }
                }
            }
            catch
            {
            }

            return addressList;
        }

        /// <summary>
        /// Este metodo sirve para obtener la ruta de trabajo del almacen en diferente nombres de registro.
        /// </summary>
        /// <param name="keyNameToTry1">llave principal.</param>
        /// <param name="keyNameToTry2">Intento de la llave principal en una BD 64 bits.</param>
        /// <param name="valueName">Valor de la llave</param>
        /// <returns></returns>
        private string getFromRegistryWorkingPath(string keyNameToTry1, string keyNameToTry2, string valueName)
        {
            string value = (string)Registry.GetValue(keyNameToTry1, valueName, null);

            if (value == null)
            {
                value = (string)Registry.GetValue(keyNameToTry2, valueName, null);
            }

            // Returning String.Empty instead of null keeps Path.Combine in SetPermissions from
            // throwing ArgumentNullException, though the paths it builds are then relative.
            if (value == null)
            {
                value = String.Empty;
            }

            return value;
        }

        /// <summary>
        /// Applies fresh-install settings to each component config in independent try blocks whose
        /// catches swallow everything. A missing registry value, a null path or a missing file
        /// therefore skips only its own block, and the rest still run. Each line-based block reads
        /// the whole file, replaces lines containing its markers with lines rebuilt from scratch,
        /// and copies the rest. The file is written once after the loop, so a failure mid-loop
        /// leaves it unchanged. Rebuilt lines lose other attributes unless getlaststr supplies the
        /// tail.
        /// </summary>
        public void configura()
        {
            string addFile = "ReportingCloud.Designer.exe.config";
            string fileJavaFD = "FormatosDigitales.exe.config";
            string fileViewerFormatos = "ReportingCloud.Viewer.exe.config";
            string fileViewerADD = "Visor.exe.config";
            string fileReportDesign = "ReportFromViewer.exe.config";
            //Servidor de aplicaciones
            string fileDalriren = "Dalriren.config";
            // Each component config name is paired below with a fallback: when neither the
            // subfolder copy nor the base-folder copy exists, app.config in the base folder is
            // edited instead.
            string fileReporting = "Reporting.config";
            string fileDigital = "DigitalStorage.config";
            string fileFiscal = "Fiscal.config";
            string fileDelivery = "Delivery.config";
            string fileSecurity = "Security.config";
            //9.0
            string fileImportadorADD = "Importador_Documentos.exe.config";

            string svrAppDir = "Servidor de Aplicaciones\\";
            string myDir = "ConvertidorADD\\";
            string dirBase = "DIRECTORIOBASE";
            string tipoInstalacion = "TIPOINSTALACION";
            // Every endpoint written by this method points at the loopback address on port 9080,
            // whatever the machine's real addresses are.
            string strAppIP = "127.0.0.1";
            // appDir comes from this value name, and baseDir or physicalDir from DIRECTORIOBASE.
            // Data paths are built from the former and program paths from the latter.
            string strValue = @"DIRECTORIODATOS";

            // appDir is read before the try. A null result fails only at the trailing-backslash
            // check inside the try, which then skips the whole section.
            String appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);

            if (appDir == null)
            {
                appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);
            }

            try
            {
                string baseDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);

                if (baseDir == null)
                {
                    baseDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);
                }
                string appFileChange = "";
                StringBuilder lineaNueva = new StringBuilder();

                //pefmisos para los archivos de add, DIRECTORIOBASE
                string workingDir = getFromRegistryWorkingPath(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Almacen Digital\", @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Almacen Digital\", dirBase);
                // Each call starts its own elevated cmd process and returns at once. The seven
                // permission changes may therefore overlap each other and the config rewriting
                // below.
                SetPermissions(workingDir, "ClienteADD");
                SetPermissions(workingDir, "ConfiguradorADD");
                SetPermissions(workingDir, "Formatos Digitales");
                SetPermissions(workingDir, "Hoja Electronica ADD");
                SetPermissions(workingDir, "Reconstruye Asociacion");
                SetPermissions(workingDir, "Servidor de Aplicaciones");
                SetPermissions(workingDir, "ConvertidorADD");

                //validamos cual componente existe
                if (File.Exists(Path.Combine(baseDir, svrAppDir + fileDalriren)))
                {
                    // The file is looked for in the Servidor de Aplicaciones subfolder, then
                    // directly in the base folder, and otherwise app.config is assumed. If that is
                    // missing too, ReadAllLines throws and the section is skipped.
                    appFileChange = Path.Combine(baseDir, svrAppDir + fileDalriren);
                }
                else if (File.Exists(Path.Combine(baseDir, fileDalriren)))
                {
                    appFileChange = Path.Combine(baseDir, fileDalriren);
                }
                else
                {
                    appFileChange = Path.Combine(baseDir, "app.config");
                }

                String line = "";
                string[] lines = File.ReadAllLines(appFileChange);

                // The trailing backslash lets later code append folder names by plain
                // concatenation: "E:\App" becomes "E:\App\", so "Reportes\..." does not run into
                // the folder name.
                if (appDir[appDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    appDir += "\\";
                }

                if (baseDir[baseDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    baseDir += "\\";
                }

                String strDirBase = baseDir;

                foreach (string l in lines)
                {
                    // Contains is case-sensitive, so a reportingPathTemp line fails the
                    // ReportingPath test and falls through to its own branch. The single &
                    // evaluates all three tests; since they have no side effects, the result is
                    // the same as with &&.
                    if (l.Contains("ReportingPath") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"ReportingPath\" value=\"" + strDirBase + "Reportes\\Formatos Digitales\\reportes_Servidor\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("reportingPathTemp") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"reportingPathTemp\" value=\"" + strDirBase + "Reportes\\Formatos Digitales\\reportes_Servidor\\Temp\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("rutadiccionario") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"rutadiccionario\" value=\"" + strDirBase + "Reportes\\Formatos Digitales\\reportes_Servidor\\Xml\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("rutaXMLdata") & l.Contains("<add") & l.Contains("/>"))
                    {
                        // baseDir already ends in a backslash, so Path.Combine gives the same text
                        // as concatenation here.
                        line = "    <add key=\"rutaXMLdata\" value=\"" + Path.Combine(strDirBase, "Reportes\\Formatos Digitales\\reportes_Servidor\\DATA") + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("ReportingEndPoint") & l.Contains("9080/dalriren") & l.Contains("<add"))
                    {
                        // Endpoint lines are recognized only when they already contain
                        // "9080/dalriren"; an endpoint on another port or path is copied
                        // unchanged.
                        line = "    <add key=\"ReportingEndPoint\" value=\"http://" + strAppIP + ":9080/dalriren/reporting\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("SessionsEndPoint") & l.Contains("9080/dalriren") & l.Contains("<add"))
                    {
                        line = "    <add key=\"SessionsEndPoint\" value=\"http://" + strAppIP + ":9080/dalriren/sessions\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("ServiceLoader") & l.Contains("ServiceLoader.xml") & l.Contains("<add"))
                    {
                        line = "    <add key=\"ServiceLoader\" value=\"" + strDirBase + "ServiceLoader.xml\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("AdminpaqEndPoint") & l.Contains("9080/dalriren") & l.Contains("<add"))
                    {
                        line = "    <add key=\"AdminpaqEndPoint\" value=\"http://" + strAppIP + ":9080/dalriren/adminpaq\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else
                    {
                        // Every output line gets "\r\n", so the rewritten file uses CRLF endings
                        // and ends with one, whatever the original had.
                        lineaNueva.Append(l + "\r\n");
                    }
                }

                File.WriteAllText(appFileChange, lineaNueva.ToString());
                lineaNueva.Clear();
            }
            catch
            {
            }

            // The client-side configs are resolved from the Formatos Digitales key, reusing the
            // same value names. appDir is overwritten, so nothing from the first section carries
            // over.
            appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Formatos Digitales\", strValue, null);

            if (appDir == null)
            {
                appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Formatos Digitales\", strValue, null);
            }


            try
            {
                string baseDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Formatos Digitales\", dirBase, null);

                if (baseDir == null)
                {
                    baseDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Formatos Digitales\", dirBase, null);
                }
                string appFileChange = "";
                StringBuilder lineaNueva = new StringBuilder();

                //validamos cual componente existe
                if (File.Exists(Path.Combine(baseDir, fileJavaFD)))
                {
                    // Only the first existing file among FormatosDigitales.exe.config and
                    // ReportingCloud.Designer.exe.config is rewritten, even if both exist.
                    appFileChange = Path.Combine(baseDir, fileJavaFD);
                }
                else if (File.Exists(Path.Combine(baseDir, addFile)))
                {
                    appFileChange = Path.Combine(baseDir, addFile);
                }
                else
                {
                    appFileChange = Path.Combine(baseDir, "app.config");
                }

                String line = "";
                string[] lines = File.ReadAllLines(appFileChange);

                if (appDir[appDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    appDir += "\\";
                }

                if (baseDir[baseDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    baseDir += "\\";
                }

                foreach (string l in lines)
                {
                    if (l.Contains("reportingPathTemp") & l.Contains("<add") & l.Contains("/>"))
                    {
                        // Client paths use Path.Combine on appDir, so the folder values here have
                        // no trailing backslash, unlike the server paths above.
                        line = "    <add key=\"reportingPathTemp\" value=\"" + Path.Combine(appDir, "REPORTES_Cliente") + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("rutaXMLdata") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"rutaXMLdata\" value=\"" + Path.Combine(appDir, "DATA_Cliente") + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("rutadiccionario") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"rutadiccionario\" value=\"" + Path.Combine(appDir, "diccionario_Cliente") + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("applicationServerUrl\"") & l.Contains("9080/dalriren") & l.Contains("<add key="))
                    {
                        // The marker includes the closing quote. Lines for
                        // applicationServerUrlSesion and applicationServerUrlAdminpaq, whose keys
                        // only start with the same text, fail this test and reach their own
                        // branches.
                        line = "     <add key=\"applicationServerUrl\" value=\"http://" + strAppIP + ":9080/dalriren/reporting\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("applicationServerUrlSesion") & l.Contains("9080/dalriren") & l.Contains("<add key="))
                    {
                        line = "     <add key=\"applicationServerUrlSesion\" value=\"http://" + strAppIP + ":9080/dalriren/sessions\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("applicationServerUrlAdminpaq") & l.Contains("9080/dalriren") & l.Contains("<add key="))
                    {
                        line = "     <add key=\"applicationServerUrlAdminpaq\" value=\"http://" + strAppIP + ":9080/dalriren/adminpaq\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else
                    {
                        lineaNueva.Append(l + "\r\n");
                    }
                }

                File.WriteAllText(appFileChange, lineaNueva.ToString());
                lineaNueva.Clear();

                //reportes de cliente java
                appFileChange = "";

                //validamos cual componente existe
                if (File.Exists(Path.Combine(baseDir, fileViewerFormatos)))
                {
                    // The viewer, Visor and ReportFromViewer configs get the same six replacements
                    // as the first client file, each with its own app.config fallback.
                    appFileChange = Path.Combine(baseDir, fileViewerFormatos);
                }
                else
                {
                    appFileChange = Path.Combine(baseDir, "app.config");
                }

                line = "";
                lines = File.ReadAllLines(appFileChange);

                // appDir already ends with a backslash from the earlier check, so this check and
                // the later identical ones leave it unchanged.
                if (appDir[appDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    appDir += "\\";
                }

                lineaNueva.Clear();
                foreach (string l in lines)
                {
                    if (l.Contains("reportingPathTemp") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"reportingPathTemp\" value=\"" + Path.Combine(appDir, "REPORTES_Cliente") + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("rutaXMLdata") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"rutaXMLdata\" value=\"" + Path.Combine(appDir, "DATA_Cliente") + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("rutadiccionario") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"rutadiccionario\" value=\"" + Path.Combine(appDir, "diccionario_Cliente") + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("applicationServerUrl\"") & l.Contains("9080/dalriren") & l.Contains("<add key="))
                    {
                        line = "     <add key=\"applicationServerUrl\" value=\"http://" + strAppIP + ":9080/dalriren/reporting\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("applicationServerUrlSesion") & l.Contains("9080/dalriren") & l.Contains("<add key="))
                    {
                        line = "     <add key=\"applicationServerUrlSesion\" value=\"http://" + strAppIP + ":9080/dalriren/sessions\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("applicationServerUrlAdminpaq") & l.Contains("9080/dalriren") & l.Contains("<add key="))
                    {
                        line = "     <add key=\"applicationServerUrlAdminpaq\" value=\"http://" + strAppIP + ":9080/dalriren/adminpaq\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else
                    {
                        lineaNueva.Append(l + "\r\n");
                    }
                }

                File.WriteAllText(appFileChange, lineaNueva.ToString());
                lineaNueva.Clear();

                //reportes design
                appFileChange = "";

                //validamos cual componente existe
                if (File.Exists(Path.Combine(baseDir, fileViewerADD)))
                {
                    appFileChange = Path.Combine(baseDir, fileViewerADD);
                }
                else
                {
                    appFileChange = Path.Combine(baseDir, "app.config");
                }

                line = "";
                lines = File.ReadAllLines(appFileChange);

                if (appDir[appDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    appDir += "\\";
                }

                lineaNueva.Clear();
                foreach (string l in lines)
                {
                    if (l.Contains("reportingPathTemp") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"reportingPathTemp\" value=\"" + Path.Combine(appDir, "REPORTES_Cliente") + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("rutaXMLdata") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"rutaXMLdata\" value=\"" + Path.Combine(appDir, "DATA_Cliente") + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("rutadiccionario") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"rutadiccionario\" value=\"" + Path.Combine(appDir, "diccionario_Cliente") + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("applicationServerUrl\"") & l.Contains("9080/dalriren") & l.Contains("<add key="))
                    {
                        line = "     <add key=\"applicationServerUrl\" value=\"http://" + strAppIP + ":9080/dalriren/reporting\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("applicationServerUrlSesion") & l.Contains("9080/dalriren") & l.Contains("<add key="))
                    {
                        line = "     <add key=\"applicationServerUrlSesion\" value=\"http://" + strAppIP + ":9080/dalriren/sessions\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("applicationServerUrlAdminpaq") & l.Contains("9080/dalriren") & l.Contains("<add key="))
                    {
                        line = "     <add key=\"applicationServerUrlAdminpaq\" value=\"http://" + strAppIP + ":9080/dalriren/adminpaq\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else
                    {
                        lineaNueva.Append(l + "\r\n");
                    }
                }

                File.WriteAllText(appFileChange, lineaNueva.ToString());
                lineaNueva.Clear();

                //reports design
                appFileChange = "";

                if (File.Exists(Path.Combine(baseDir, fileReportDesign)))
                {
                    appFileChange = Path.Combine(baseDir, fileReportDesign);
                }
                else
                {
                    appFileChange = Path.Combine(baseDir, "app.config");
                }

                line = "";
                lines = File.ReadAllLines(appFileChange);

                if (appDir[appDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    appDir += "\\";
                }

                lineaNueva.Clear();
                foreach (string l in lines)
                {
                    if (l.Contains("reportingPathTemp") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"reportingPathTemp\" value=\"" + Path.Combine(appDir, "REPORTES_Cliente") + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("rutaXMLdata") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"rutaXMLdata\" value=\"" + Path.Combine(appDir, "DATA_Cliente") + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("rutadiccionario") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"rutadiccionario\" value=\"" + Path.Combine(appDir, "diccionario_Cliente") + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("applicationServerUrl\"") & l.Contains("9080/dalriren") & l.Contains("<add key="))
                    {
                        line = "     <add key=\"applicationServerUrl\" value=\"http://" + strAppIP + ":9080/dalriren/reporting\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("applicationServerUrlSesion") & l.Contains("9080/dalriren") & l.Contains("<add key="))
                    {
                        line = "     <add key=\"applicationServerUrlSesion\" value=\"http://" + strAppIP + ":9080/dalriren/sessions\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("applicationServerUrlAdminpaq") & l.Contains("9080/dalriren") & l.Contains("<add key="))
                    {
                        line = "     <add key=\"applicationServerUrlAdminpaq\" value=\"http://" + strAppIP + ":9080/dalriren/adminpaq\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else
                    {
                        lineaNueva.Append(l + "\r\n");
                    }
                }

                File.WriteAllText(appFileChange, lineaNueva.ToString());
                lineaNueva.Clear();
            }
            catch
            {
            }

            //Si es HTTP o UNO
            if (!ConfiguradorDalriren.Common.DirectoryUtil.Instance.getInstallationType().Equals("303"))
            {
                // Runs whenever getInstallationType returns anything other than "303".
                try
                {
                    // validaciones para la BD LORLERELi Comercial
                    string instanceName = Program.Globals.instanciaBDADD;
                    // The credentials come from Program.Globals. An exception in this block is
                    // logged as critical, and the remaining sections still run.
                    string userName = Program.Globals.usuarioBDADD;
                    string password = Program.Globals.passBDADD;

                    // Only the instance name is XML-escaped. User and password are passed as they
                    // are to setDalrirenExeDefaultSettings.
                    setDalrirenExeDefaultSettings(svrAppDir, encodeXMLCharacter(instanceName), userName, password);

                    //removing protector DS password when update config file
                    if (!Program.Globals.Reinstalacion.Equals("1"))
                    {
                        // On a reinstall (Reinstalacion "1") this step is skipped, and
                        // configuraReistalar encrypts DBPassword in its own Dalriren.exe step.
                        encryptItemByComponent(svrAppDir, "Dalriren.exe", "DBPassword", "DBPassword_crypto");
                    }
                }
                catch (Exception ex)
                {
                    ConfiguradorDalriren.Common.LoggerMessage.loggerCritical(ConfiguradorDalriren.Common.DirectoryUtil.Instance.getAppDirectory("Servidor de Aplicaciones"), System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, "dalrirenConfig");
                }
            }

            try
            {
                #region Reporting

                // Reporting.config is rewritten from appDir (DIRECTORIODATOS), while the first
                // section built the same keys from DIRECTORIOBASE, so the two files can point at
                // different roots. The TEMP and XML folder names here are upper-case.
                string physicalDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);

                if (physicalDir == null)
                {
                    physicalDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);
                }

                appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);

                if (appDir == null)
                {
                    appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);
                }

                string appFileChange = "";
                StringBuilder lineaNueva = new StringBuilder();

                //validamos cual componente existe
                if (File.Exists(Path.Combine(physicalDir, svrAppDir + fileReporting)))
                {
                    appFileChange = Path.Combine(physicalDir, svrAppDir + fileReporting);
                }
                else if (File.Exists(Path.Combine(physicalDir, fileReporting)))
                {
                    appFileChange = Path.Combine(physicalDir, fileReporting);
                }
                else
                {
                    appFileChange = Path.Combine(physicalDir, "app.config");
                }

                String line = "";
                string[] lines = File.ReadAllLines(appFileChange);

                if (appDir[appDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    appDir += "\\";
                }

                if (physicalDir[physicalDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    physicalDir += "\\";
                }

                lineaNueva.Clear();
                foreach (string l in lines)
                {
                    if (l.Contains("ReportingPath") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"ReportingPath\" value=\"" + appDir + "Reportes\\Formatos Digitales\\reportes_Servidor\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("reportingPathTemp") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"reportingPathTemp\" value=\"" + appDir + "Reportes\\Formatos Digitales\\reportes_Servidor\\TEMP\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("rutadiccionario") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"rutadiccionario\" value=\"" + appDir + "Reportes\\Formatos Digitales\\reportes_Servidor\\XML\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("rutaXMLdata") & l.Contains("<add") & l.Contains("/>"))
                    {
                        line = "    <add key=\"rutaXMLdata\" value=\"" + Path.Combine(appDir, "Reportes\\Formatos Digitales\\reportes_Servidor\\DATA") + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else
                    {
                        lineaNueva.Append(l + "\r\n");
                    }
                }

                File.WriteAllText(appFileChange, lineaNueva.ToString());
                lineaNueva.Clear();
                #endregion
            }
            catch
            {
            }

            try
            {

                #region Dalriren

                string physicalDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);

                if (physicalDir == null)
                {
                    physicalDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);
                }

                appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);

                if (appDir == null)
                {
                    appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);
                }

                string appFileChange = "";
                StringBuilder lineaNueva = new StringBuilder();

                //validamos cual componente existe
                if (File.Exists(Path.Combine(physicalDir, svrAppDir + fileDalriren)))
                {
                    // Dalriren.config is located as in the first section and rewritten a second
                    // time; this pass reads the lines the first pass wrote.
                    appFileChange = Path.Combine(physicalDir, svrAppDir + fileDalriren);
                }
                else if (File.Exists(Path.Combine(physicalDir, fileDalriren)))
                {
                    appFileChange = Path.Combine(physicalDir, fileDalriren);
                }
                else
                {
                    appFileChange = Path.Combine(physicalDir, "app.config");
                }

                String line = "";
                string[] lines = File.ReadAllLines(appFileChange);

                if (appDir[appDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    appDir += "\\";
                }

                if (physicalDir[physicalDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    physicalDir += "\\";
                }

                // strDirBase is the base folder plus "Servidor de Aplicaciones\", so "C:\Base\"
                // gives "C:\Base\Servidor de Aplicaciones\".
                String strDirBase = physicalDir;
                strDirBase += svrAppDir;

                lineaNueva.Clear();
                foreach (string l in lines)
                {
                    if (l.Contains("DalrirenEndPoint") & l.Contains("9080/dalriren") & l.Contains("<add"))
                    {
                        line = "    <add key=\"DalrirenEndPoint\" value=\"http://" + strAppIP + ":9080/dalriren" + getlaststr(l);
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("ServiceLoader") & l.Contains("ServiceLoader.xml") & l.Contains("<add"))
                    {
                        line = "    <add key=\"ServiceLoader\" value=\"" + strDirBase + "ServiceLoader.xml" + getlaststr(l);
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("temporally") & l.Contains("HttpDefault") & l.Contains("<add"))
                    {
                        // A temporallyUri line also contains "temporally". It is caught here only
                        // if it also contains "HttpDefault"; otherwise it falls through to the
                        // temporallyUri branch below.
                        line = "    <add key=\"temporally\" value=\"" + strDirBase + "HttpDefault\\temporally" + getlaststr(l);
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("temporallyUri") & l.Contains("temporally") & l.Contains("<add"))
                    {
                        // ipAddress stays empty if the lookup below throws, and the line is then
                        // written with an empty host.
                        string ipAddress = String.Empty;

                        //Si es UNO no se necesita que sea una IP valida
                        string installType = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Almacen Digital\", tipoInstalacion, null);

                        // TIPOINSTALACION is read from the Almacen Digital key, with the same
                        // Wow6432Node fallback.
                        if (installType == null)
                        {
                            installType = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Almacen Digital\", tipoInstalacion, null);
                        }

                        // Install type "301" gets the loopback address without any network lookup
                        // or dialog.
                        if (installType == "301")
                        {
                            ipAddress = "127.0.0.1";
                        }
                        else
                        {
                            //Obtenemos la IP
                            try
                            {
                                //Lista donde almacenaremos las direcciones IP disponibles.
                                List<IPAddressInformation> addressList = new List<IPAddressInformation>();

                                // Same filter as getValidIpList; the inline copy sits inside this
                                // try, so a failure here does not stop the line from being
                                // written.
                                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                                {
                                    //filtramos por tipo de tarjeta
                                    if (ni.NetworkInterfaceType != NetworkInterfaceType.Wireless80211)
                                    {
                                        UnicastIPAddressInformationCollection ipInfo = ni.GetIPProperties().UnicastAddresses;
                                        addressList.AddRange(ipInfo.Where(interfaceIp => interfaceIp.Address.AddressFamily == AddressFamily.InterNetwork && interfaceIp.IsDnsEligible && interfaceIp.Address.ToString().Length > 7 && !interfaceIp.Address.ToString().Contains("ocal") && !interfaceIp.Address.ToString().Contains("127.0.0.1")));
                                    }
                                }

                                //si solo se encontro 1 IP la obtenemos
                                if (addressList.Count == 1)
                                {
                                    ipAddress = addressList[0].Address.ToString();
                                }
                                else
                                {
                                    //Si no abrimos el formulario de seleccion automatica
                                    using (FrmSeleccionIP ipConfig = new FrmSeleccionIP())
                                    {
                                        // The form's list is cleared, filled with each candidate's
                                        // text, and given the first one as its current text before
                                        // it is shown modally.
                                        ipConfig.mIPClear();
                                        foreach (IPAddressInformation ipAddrr in addressList)
                                        {
                                            ipConfig.mIPADDItem(ipAddrr.Address.ToString());
                                        }
                                        IPAddressSelected = addressList[0].Address.ToString();
                                        ipConfig.mIPADDtext(IPAddressSelected);
                                        ipConfig.ShowDialog();
                                        ipAddress = IPAddressSelected;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }

                        // "[port]" is written literally; no port is filled in here.
                        line = "    <add key=\"temporallyUri\" value=\"http://" + ipAddress + ":[port]/temporally/" + getlaststr(l);
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("ApplicationPath") & l.Contains(" ") & l.Contains("<add"))
                    {
                        // The space test holds for any normal add line, so this matches each
                        // remaining add line that contains "ApplicationPath".
                        line = "    <add key=\"ApplicationPath\" value=\"" + strDirBase + "HttpDefault" + getlaststr(l);
                        lineaNueva.Append(line + "\r\n");
                    }
                    else
                    {
                        lineaNueva.Append(l + "\r\n");
                    }
                }

                File.WriteAllText(appFileChange, lineaNueva.ToString());
                lineaNueva.Clear();
                #endregion
            }
            catch
            {
            }

            try
            {

                #region DigitalStorage.config
                string[] fileData;

                string physicalDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);

                if (physicalDir == null)
                {
                    physicalDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);
                }

                appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);

                if (appDir == null)
                {
                    appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);
                }

                string appFileChange = "";
                StringBuilder lineaNueva = new StringBuilder();

                //validamos cual componente existe
                if (File.Exists(Path.Combine(physicalDir, svrAppDir + fileDigital)))
                {
                    // DigitalStorage.config is located with the same three-step search as the
                    // other server configs.
                    appFileChange = Path.Combine(physicalDir, svrAppDir + fileDigital);
                }
                else if (File.Exists(Path.Combine(physicalDir, fileDigital)))
                {
                    appFileChange = Path.Combine(physicalDir, fileDigital);
                }
                else
                {
                    appFileChange = Path.Combine(physicalDir, "app.config");
                }

                String line = "";

                fileData = File.ReadAllLines(appFileChange);

                if (appDir[appDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    appDir += "\\";
                }

                if (physicalDir[physicalDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    physicalDir += "\\";
                }

                String strDirBase = physicalDir;
                strDirBase += svrAppDir;

                lineaNueva.Clear();
                bool procesosAdd = false;
                bool diasDefecto = false;

                // The two flags record whether Procesos and DiasBusquedaResponsable were seen, so
                // that missing ones can be inserted at the closing appSettings tag.
                foreach (string l in fileData)
                {
                    if (l.Contains("indexLocationPath") & l.Contains("index") & l.Contains("<add"))
                    {
                        // quitaUltimaCarpeta drops the last folder of appDir, so the index folder
                        // sits beside the data folder, not inside it. For example "D:\Datos\Dalriren\"
                        // becomes "D:\Datos\", and the value is "D:\Datos\index".
                        line = "    <add key=\"indexLocationPath\" value=\"" + quitaUltimaCarpeta(appDir) + "index\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("pathLocalDS") & l.Contains("value") & l.Contains("<add"))
                    {
                        // Folder values here end in a backslash. In the literal it is written as
                        // "\\\"": the doubled backslash, then the escaped closing quote.
                        line = "    <add key=\"pathLocalDS\" value=\"" + strDirBase + "Extras\\dsl\\\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("PathErrorDictionary") & l.Contains("Error") & l.Contains("<add"))
                    {
                        line = "    <add key=\"PathErrorDictionary\" value=\"" + strDirBase + "ErrorDictionary.xml\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("PathXSD") & l.Contains("localxsd") & l.Contains("<add"))
                    {
                        line = "    <add key=\"PathXSD\" value=\"" + strDirBase + "Extras\\schemas\\localxsd\\\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("UrlLocalHttp") & l.Contains("localxsd") & l.Contains("<add"))
                    {
                        line = "    <add key=\"UrlLocalHttp\" value=\"" + strDirBase + "Extras\\schemas\\localxsd\\\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("pathCerSAT") & l.Contains("CertificadoSAT") & l.Contains("<add"))
                    {
                        line = "    <add key=\"pathCerSAT\" value=\"" + strDirBase + "Extras\\CertificadoSAT\\\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("Procesos") & l.Contains("<add"))
                    {
                        // Any add line containing "Procesos" is replaced by the fixed value with
                        // lockItem, and the flag records that the key exists.
                        line = "    <add key=\"Procesos\" value=\"Compras|Gastos|Gastos fijos\" lockItem=\"true\" />";
                        lineaNueva.Append(line + "\r\n");

                        procesosAdd = true;
                    }
                    else if (l.Contains("DiasBusquedaResponsable") & l.Contains("<add"))
                    {
                        line = "    <add key=\"DiasBusquedaResponsable\" value=\"90\" />";
                        lineaNueva.Append(line + "\r\n");

                        diasDefecto = true;
                    }
                    else
                    {
                        // When the closing appSettings tag is reached, each of the two keys not
                        // yet seen is inserted just before it, DiasBusquedaResponsable first. The
                        // flags then stay true, so each key is inserted at most once. Without a
                        // </appSettings> line, missing keys are not added.
                        if (l.Contains("</appSettings>") && !diasDefecto)
                        {
                            line = "    <add key=\"DiasBusquedaResponsable\" value=\"90\" />";
                            lineaNueva.Append(line + "\r\n");

                            diasDefecto = true;
                        }

                        if (l.Contains("</appSettings>") && !procesosAdd)
                        {
                            line = "    <add key=\"Procesos\" value=\"Compras|Gastos|Gastos fijos\" lockItem=\"true\" />";
                            lineaNueva.Append(line + "\r\n");

                            procesosAdd = true;
                        }

                        lineaNueva.Append(l + "\r\n");
                    }
                }

                File.WriteAllText(appFileChange, lineaNueva.ToString());
                lineaNueva.Clear();
                #endregion
            }
            catch
            {
            }

            try
            {

                #region Fiscal.config

                string physicalDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);

                if (physicalDir == null)
                {
                    physicalDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);
                }

                appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);

                if (appDir == null)
                {
                    appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);
                }


                string appFileChange = "";
                StringBuilder lineaNueva = new StringBuilder();

                //validamos cual componente existe
                if (File.Exists(Path.Combine(physicalDir, svrAppDir + fileFiscal)))
                {
                    appFileChange = Path.Combine(physicalDir, svrAppDir + fileFiscal);
                }
                else if (File.Exists(Path.Combine(physicalDir, fileFiscal)))
                {
                    appFileChange = Path.Combine(physicalDir, fileFiscal);
                }
                else
                {
                    appFileChange = Path.Combine(physicalDir, "app.config");
                }


                String line = "";

                string[] lines = File.ReadAllLines(appFileChange);

                if (appDir[appDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    appDir += "\\";
                }

                if (physicalDir[physicalDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    physicalDir += "\\";
                }

                String strDirBase = physicalDir;
                strDirBase += svrAppDir;
                lineaNueva.Clear();
                foreach (string l in lines)
                {
                    // Lines containing "URLPACService" are not copied at all, which removes both
                    // URLPACService and URLPACService_Aditionals from Fiscal.config.
                    if (!l.Contains("URLPACService"))//si no trae tacos, la url está vacía en el archivo original
                    {
                        if (l.Contains("FullPathCSDUpload") & l.Contains(" ") & l.Contains("<add"))
                        {
                            // quitaUltimaCarpeta puts the index folder beside the data folder:
                            // with appDir "E:\Data\App\", the value becomes
                            // "E:\Data\index\CSD.txt".
                            line = "    <add key =\"FullPathCSDUpload\" value=\"" + quitaUltimaCarpeta(appDir) + "index\\CSD.txt\"/>";
                            lineaNueva.Append(line + "\r\n");
                        }
                        else if (l.Contains("FullPathFoliosCFDUpload") & l.Contains(" ") & l.Contains("<add"))
                        {
                            line = "    <add key =\"FullPathFoliosCFDUpload\" value=\"" + quitaUltimaCarpeta(appDir) + "index\\FoliosCFD.txt\"/>";
                            lineaNueva.Append(line + "\r\n");
                        }
                        else if (l.Contains("PathXSLT") & l.Contains("localxslt") & l.Contains("<add"))
                        {
                            line = "    <add key =\"PathXSLT\" value=\"" + strDirBase + "Extras\\schemas\\localxslt\\\"/>";
                            lineaNueva.Append(line + "\r\n");
                        }
                        else if (l.Contains("PathCatalogsDoctosDigitales") & l.Contains("<add"))
                        {
                            line = "    <add key =\"PathCatalogsDoctosDigitales\" value=\"" + strDirBase + "Extras\\CatalogsDoctosDigitales.xml\"/>";
                            lineaNueva.Append(line + "\r\n");
                        }
                        else
                        {
                            lineaNueva.Append(l + "\r\n");
                        }
                    }
                }

                File.WriteAllText(appFileChange, lineaNueva.ToString());
                lineaNueva.Clear();

                #endregion
            }
            catch
            {
            }
            #region Delivery

            try
            {
                string physicalDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);

                if (physicalDir == null)
                {
                    physicalDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);
                }

                appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);

                if (appDir == null)
                {
                    appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);
                }

                string appFileChange = "";
                StringBuilder lineaNueva = new StringBuilder();

                //validamos cual componente existe
                if (File.Exists(Path.Combine(physicalDir, svrAppDir + fileDelivery)))
                {
                    appFileChange = Path.Combine(physicalDir, svrAppDir + fileDelivery);
                }
                else if (File.Exists(Path.Combine(physicalDir, fileDelivery)))
                {
                    appFileChange = Path.Combine(physicalDir, fileDelivery);
                }
                else
                {
                    appFileChange = Path.Combine(physicalDir, "app.config");
                }

                String line = "";

                string[] lines = File.ReadAllLines(appFileChange);

                if (appDir[appDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    appDir += "\\";
                }

                if (physicalDir[physicalDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    physicalDir += "\\";
                }

                String strDirBase = physicalDir;
                strDirBase += svrAppDir;
                lineaNueva.Clear();
                foreach (string l in lines)
                {
                    // pathDictionaryFix is set to the Servidor de Aplicaciones folder itself, with
                    // its trailing backslash.
                    if (l.Contains("pathDictionaryFix") & l.Contains(" ") & l.Contains("<add"))
                    {
                        line = "    <add key=\"pathDictionaryFix\" value=\"" + strDirBase + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("EmailProvidersConfiguration") & l.Contains("EmailProvidersConfiguration.xml") & l.Contains("<add"))
                    {
                        line = "    <add key=\"EmailProvidersConfiguration\" value=\"" + strDirBase + "EmailProvidersConfiguration.xml\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else
                    {
                        lineaNueva.Append(l + "\r\n");
                    }
                }

                File.WriteAllText(appFileChange, lineaNueva.ToString());
                lineaNueva.Clear();
            }
            catch
            {
            }
            #endregion

            #region Security

            try
            {
                string physicalDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);

                if (physicalDir == null)
                {
                    physicalDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);
                }

                appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);

                if (appDir == null)
                {
                    appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);
                }

                string appFileChange = "";
                StringBuilder lineaNueva = new StringBuilder();

                //validamos cual componente existe
                if (File.Exists(Path.Combine(physicalDir, svrAppDir + fileSecurity)))
                {
                    appFileChange = Path.Combine(physicalDir, svrAppDir + fileSecurity);
                }
                else if (File.Exists(Path.Combine(physicalDir, fileSecurity)))
                {
                    appFileChange = Path.Combine(physicalDir, fileSecurity);
                }
                else
                {
                    appFileChange = Path.Combine(physicalDir, "app.config");
                }

                String line = "";

                string[] lines = File.ReadAllLines(appFileChange);

                if (appDir[appDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    appDir += "\\";
                }

                if (physicalDir[physicalDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    physicalDir += "\\";
                }

                String strDirBase = physicalDir;
                strDirBase += svrAppDir;
                lineaNueva.Clear();
                foreach (string l in lines)
                {
                    if (l.Contains("RelationshipFeaturesList") & l.Contains(" ") & l.Contains("<add"))
                    {
                        // The rebuilt line always carries lockItem="true", whatever the original
                        // line had.
                        line = "    <add key=\"RelationshipFeaturesList\" value=\"" + strDirBase + "RelationshipFeaturesList.xml\" lockItem=\"true\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else
                    {
                        lineaNueva.Append(l + "\r\n");
                    }
                }

                File.WriteAllText(appFileChange, lineaNueva.ToString());

                lineaNueva.Clear();
            }
            catch
            {
            }
            #endregion 

            #region ConfiguracionAgent

            try
            {
                string physicalDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);

                if (physicalDir == null)
                {
                    physicalDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase, null);
                }

                appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);

                if (appDir == null)
                {
                    appDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", strValue, null);
                }

                // Here the backslashes are added before the file search. The importer config is
                // looked for under ConvertidorADD below the base folder, not under Servidor de
                // Aplicaciones.
                if (appDir[appDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    appDir += "\\";
                }

                if (physicalDir[physicalDir.Length - 1] != '\\')//que termine con diagonal invertida.
                {
                    physicalDir += "\\";
                }

                string appFileChange = "";
                StringBuilder lineaNueva = new StringBuilder();

                //validamos cual componente existe
                if (File.Exists(Path.Combine(physicalDir, myDir + fileImportadorADD)))
                {
                    appFileChange = Path.Combine(physicalDir, myDir + fileImportadorADD);
                }
                else if (File.Exists(Path.Combine(physicalDir, fileImportadorADD)))
                {
                    appFileChange = Path.Combine(physicalDir, fileImportadorADD);
                }
                else
                {
                    appFileChange = Path.Combine(physicalDir, "app.config");
                }

                String line = "";
                string[] lines = File.ReadAllLines(appFileChange);

                lineaNueva.Clear();
                foreach (string l in lines)
                {
                    if (l.Contains("rutaCarpetaCargado") & l.Contains(" ") & l.Contains("<add"))
                    {
                        // The importer paths hang off the index folder beside the data folder:
                        // with appDir "E:\Data\App\", this value is
                        // "E:\Data\index\Doctos_Para_Cargado\".
                        line = "    <add key=\"rutaCarpetaCargado\" value=\"" + quitaUltimaCarpeta(appDir) + "index\\Doctos_Para_Cargado\\\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("rutaCarpetaIndexada") & l.Contains(" ") & l.Contains("<add"))
                    {
                        line = "    <add key=\"rutaCarpetaIndexada\" value=\"" + quitaUltimaCarpeta(appDir) + "index\\Doctos_Para_Cargado\\docs\\\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("rutaIndices") & l.Contains(" ") & l.Contains("<add"))
                    {
                        line = "    <add key=\"rutaIndices\" value=\"" + quitaUltimaCarpeta(appDir) + "index\\\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else if (l.Contains("rutaEmpresas") & l.Contains(" ") & l.Contains("<add"))
                    {

                        // rutaEmpresas takes DIRECTORIODATOS from a separate registry key, with
                        // its own Wow6432Node fallback. If both reads give null, the index check
                        // throws and the section ends. Because the file is written only after the
                        // loop, none of this section's changes are then saved.
                        string rutaAdmin;

                        rutaAdmin = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\AdminPAQ\", strValue, null);

                        if (rutaAdmin == null)
                        {
                            rutaAdmin = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Computación en Acción, SA CV\AdminPAQ\", strValue, null);
                        }

                        if (rutaAdmin[rutaAdmin.Length - 1] != '\\')//que termine con diagonal invertida.
                        {
                            rutaAdmin += "\\";
                        }

                        line = "    <add key=\"rutaEmpresas\" value=\"" + rutaAdmin + "\"/>";
                        lineaNueva.Append(line + "\r\n");
                    }
                    else
                    {
                        lineaNueva.Append(l + "\r\n");
                    }
                }

                File.WriteAllText(appFileChange, lineaNueva.ToString());
                lineaNueva.Clear();
            }
            catch
            {
            }

            #endregion

            // Only the native registry path is passed; setEmailDefaultConfig builds the
            // Wow6432Node path itself.
            setEmailDefaultConfig(@"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones\", dirBase);
        }

        /// <summary>
        /// Creates the database through ScriptApplier, connected to "master". Credentials come from
        /// the reinstall data in the globals. Only when all three are empty are they read from the
        /// installed Dalriren.exe.config. If any of the three is still empty afterwards, nothing is
        /// created.
        /// </summary>
        public void configuraBDADD()
        {
            // instancePath starts empty so the outer catch can still log when getAppDirectory
            // itself throws.
            string instancePath = "";
            string appName = "Servidor de Aplicaciones";

            try
            {
                instancePath = ConfiguradorDalriren.Common.DirectoryUtil.Instance.getAppDirectory(appName);

                string addInstanceName, addUser, addPass;

                //no se cargo la informacion desde un archivo de configuracion para la reinstalacion.
                if (Program.Globals.instanciaBDADD.Length == 0 && Program.Globals.usuarioBDADD.Length == 0 && Program.Globals.passBDADD.Length == 0)
                {
                    // The installed config is read only when all three globals are empty. If
                    // reinstall data set any one of them, the others are not filled from the file.
                    string fileConfig = ConfiguradorDalriren.Common.DirectoryUtil.Instance.getAppSetupFile(appName, "Dalriren.exe.config");

                    //Buscamos la informacion de instalacion previa para el servidor de almacén.
                    this.setSQLConfiguration(instancePath, fileConfig);
                }

                addInstanceName = Program.Globals.instanciaBDADD;
                addUser = Program.Globals.usuarioBDADD;
                addPass = Program.Globals.passBDADD;

                // If any value is still empty, nothing is created and nothing is logged.
                if (addInstanceName != "" && addUser != "" && addPass != "")
                {


                    // The Dalriren.exe path is passed so the applier can work with that component's
                    // settings.
                    ScriptApplier.ScriptApplier applier = new ScriptApplier.ScriptApplier(addInstanceName, addUser, addPass, "master", Path.Combine(instancePath, "Dalriren.exe"));

                    try
                    {
                        // A false result from initInstallDB is logged twice: appended with a
                        // timestamp to installConfig_FP.log in instancePath, and through
                        // loggerCritical. An exception from it is logged only through
                        // loggerCritical.
                        if (!applier.initInstallDB())
                        {
                            System.IO.File.AppendAllText(Path.Combine(instancePath, "installConfig_FP.log"), System.DateTime.Now + ". Ocurrio un error al crear la BD: " + applier.ErrorDescripcion + System.Environment.NewLine);
                            ConfiguradorDalriren.Common.LoggerMessage.loggerCritical(instancePath, System.Reflection.MethodBase.GetCurrentMethod().Name, "Ocurrio un error al crear la BD: " + applier.ErrorDescripcion, "dalrirenConfig");
                        }
                    }
                    catch (Exception ex)
                    {
                        ConfiguradorDalriren.Common.LoggerMessage.loggerCritical(instancePath, System.Reflection.MethodBase.GetCurrentMethod().Name, "Ocurrio un error al crear la BD: " + applier.ErrorDescripcion + System.Environment.NewLine + ex.Message, "dalrirenConfig");
                    }

                }

            }
            catch(Exception ex)
            {
                ConfiguradorDalriren.Common.LoggerMessage.loggerCritical(instancePath, System.Reflection.MethodBase.GetCurrentMethod().Name, "Ocurrio un error al crear la BD: " + ex.Message, "dalrirenConfig");
            }
        }

        /// <summary>
        /// Reads the three DB settings from the config into the globals. local-name() matching
        /// finds them even if the elements carry a namespace. A missing key leaves its global
        /// unchanged. The password is decrypted with the Dalriren.exe crypto field before it is stored.
        /// </summary>
        private void setSQLConfiguration(String pathApp, String configPath){

            XmlManager clsManageXML = new XmlManager(configPath);

            // Each XPath ends in /@value, so the node found is the attribute itself and its Value
            // is the setting's text.
            XmlNode nodeFound = clsManageXML.getNode("/*[local-name()='configuration']/*[local-name()='appSettings']/*[local-name()='add'][@key='DBServerName']/@value");

            if (nodeFound != null)
                Program.Globals.instanciaBDADD = nodeFound.Value;

            nodeFound = clsManageXML.getNode("/*[local-name()='configuration']/*[local-name()='appSettings']/*[local-name()='add'][@key='DBUserName']/@value");
            if (nodeFound != null)
                Program.Globals.usuarioBDADD = nodeFound.Value;

            nodeFound = clsManageXML.getNode("/*[local-name()='configuration']/*[local-name()='appSettings']/*[local-name()='add'][@key='DBPassword']/@value");
            if (nodeFound != null)
                Program.Globals.passBDADD = ConfiguradorDalriren.Helpers.EncryptItemConfig.Instance.decryptItem(pathApp, "Dalriren.exe", nodeFound.Value, "DBPassword_crypto");

        }

        /// <summary>
        /// Metodo encargado de cambiar los valores de configuraciones por default cuando se detectan WL, Hotmail u Outlook
        /// </summary>
        /// <param name="pathBinaryServer">string con el valor de la llave principal de acceso a la direccion del Servidor de Aplicaciones</param>
        /// <param name="binaryKey">string con el valor de la llave DIRECTORIOBASE</param>
        private void setEmailDefaultConfig(string pathBinaryServer, string binaryKey) {


            // The mail provider file is searched like the component configs: in the Servidor de
            // Aplicaciones subfolder, then in the base folder, then app.config.
            String fileEmailConfig = "EmailProvidersConfiguration.xml";
            string fileConfig;
            string physicalDir;
            String svrAppDir = "Servidor de Aplicaciones\\";

            try {
                physicalDir = (string)Microsoft.Win32.Registry.GetValue(pathBinaryServer, binaryKey, null);

                if (physicalDir == null){
                    // The fallback key inserts Wow6432Node after \SOFTWARE\, so
                    // "HKEY_LOCAL_MACHINE\SOFTWARE\Vendor\App\" becomes
                    // "HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Vendor\App\". If both reads are
                    // null, Path.Combine throws and the catch ends the method silently.
                    physicalDir = (string)Microsoft.Win32.Registry.GetValue(pathBinaryServer.Replace(@"\SOFTWARE\", @"\SOFTWARE\Wow6432Node\"), binaryKey, null);
                }

                StringBuilder lineaNueva = new StringBuilder();

                if (File.Exists(Path.Combine(physicalDir, svrAppDir + fileEmailConfig)))
                {
                    fileConfig = Path.Combine(physicalDir, svrAppDir + fileEmailConfig);
                }
                else if (File.Exists(Path.Combine(physicalDir, fileEmailConfig)))
                {
                    fileConfig= Path.Combine(physicalDir, fileEmailConfig);
                }
                else {
                    //Version 8.0
                    fileConfig = Path.Combine(physicalDir, "app.config");
                }

                XDocument xDoc = XDocument.Load(fileConfig);
                
                // Each MailConfig element without a namespace whose servername is one of the three
                // listed names gets its smtp attribute set to the fixed host. SetAttributeValue
                // adds the attribute if it is missing. A MailConfig without servername makes
                // Attribute return null, the lambda throws, and the catch skips the save, so the
                // file stays unchanged.
                xDoc.Descendants("MailConfig")
                    .Where(item =>
                            item.Attribute("servername").Value == "Hotmail" ||
                            item.Attribute("servername").Value == "Outlook" ||
                            item.Attribute("servername").Value == "Live"
                        ).ToList()
                        .ForEach(item => item.SetAttributeValue("smtp", "smtp.outlook.com"));

                // Saved only after the whole query has run, so all changes go out in one write.
                xDoc.Save(fileConfig);
            }
            catch{}
        }

        /// <summary>
        /// Encrypts one field of a component's config through EncryptItemConfig, in the folder
        /// formed by the installer directory combined with application. Callers pass both "Servidor
        /// de Aplicaciones" and "Servidor de Aplicaciones\", and Path.Combine handles either form.
        /// Failures are appended to installConfig_FP.log and logged as critical, not rethrown. The
        /// installer directory is read before the try, so an exception there reaches the caller.
        /// </summary>
        private void encryptItemByComponent(string application, string componentName, string fieldEncrypt, string fieldCrypto ){

            string pathInstaller = ConfiguradorDalriren.Common.DirectoryUtil.Instance.getInstallerDirectory();

            try
            {
                string path = Path.Combine(pathInstaller, application);
                EncryptItemConfig.Instance.encryptItem(path, componentName, fieldEncrypt, fieldCrypto);
            }
            catch(Exception ex)
            {
                // The error log goes to the installer's Servidor de Aplicaciones folder, whatever
                // application was passed.
                string path = Path.Combine(pathInstaller, "Servidor de Aplicaciones");
                System.IO.File.AppendAllText(Path.Combine(pathInstaller+ "\\Servidor de Aplicaciones", "installConfig_FP.log"), System.DateTime.Now + ".Ocurrio un error en el archiov config de " + componentName + " al encryptar los datos del campo: " + fieldEncrypt + System.Environment.NewLine + ex.Message);
                ConfiguradorDalriren.Common.LoggerMessage.loggerCritical(path, System.Reflection.MethodBase.GetCurrentMethod().Name, ".Ocurrio un error en el archiov config de " + componentName + " al encryptar los datos del campo: " + fieldEncrypt + System.Environment.NewLine + ex.Message, "dalrirenConfig");
            }
        }

        /// <summary>
        /// Applies the defaults from DefaultSettingsUtil to Dalriren.exe.config. Each key is first
        /// looked up as an appSettings add key and updated there; failing that, it is looked up as
        /// a connectionStrings add name and its connectionString updated. Keys found in neither
        /// section are skipped, not added. A failed update is logged, and the loop continues with
        /// the next key.
        /// </summary>
        private void setDalrirenExeDefaultSettings(String app, String dbServerName, String dbUserName, String dbPassword)
        {
            //obtenemos las configuraciones predefinidas
            Dictionary<String, String> defaults = ConfiguradorDalriren.Common.DefaultSettingsUtil.Instance.getDalrirenExeDefaultSettings(app, dbServerName, dbUserName, dbPassword);
           
            // The file is resolved from app, which configura passes as "Servidor de
            // Aplicaciones\".
            string fileConfig = ConfiguradorDalriren.Common.DirectoryUtil.Instance.getAppSetupFile(app, "Dalriren.exe.config");

            //iteramos las configuraciones pre-definidas para actualizar el archivo de configuración
            foreach (KeyValuePair<String, String> config in defaults)
            {
                //si existe el key lo actualizamos
                if (ConfiguradorDalriren.Common.ConfigUtil.Instance.getElementByKeyName(fileConfig, "appSettings", "add", config.Key) != null)
                {
                    if(!ConfiguradorDalriren.Common.ConfigUtil.Instance.updateElementByKeyName(fileConfig, "appSettings", "add", config.Key, config.Value))
                        ConfiguradorDalriren.Common.LoggerMessage.loggerError(Path.GetDirectoryName(fileConfig), System.Reflection.MethodBase.GetCurrentMethod().Name, "No fue posible actualizar el valor del atributo " + config.Key , "dalrirenConfig");
                // si existe el key en cadena de conexión lo actualizamos
                }else if(ConfiguradorDalriren.Common.ConfigUtil.Instance.getElementByAttribute(fileConfig, "connectionStrings", "add", "name", config.Key) != null)
                {
                    if(!ConfiguradorDalriren.Common.ConfigUtil.Instance.updateElementByAttribute(fileConfig, "connectionStrings", "add", "name", config.Key, "connectionString", config.Value))
                        ConfiguradorDalriren.Common.LoggerMessage.loggerError(Path.GetDirectoryName(fileConfig), System.Reflection.MethodBase.GetCurrentMethod().Name, "No fue posible actualizar el valor del atributo " + config.Key, "dalrirenConfig");
                }
            }
        }
    }
}
