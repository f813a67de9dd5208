/*
 * Reads and rewrites XML configuration files with LINQ to XML, finding a section element by name
 * and then child elements by a key attribute. Each lookup or update loads the file again through
 * getDocument, and each update saves the whole document back straight away. So a caller that
 * chains calls always works against the file's current contents, not against a cached copy.
 * encriptUserData and keepingUserData build on these primitives: the first encrypts one keyed
 * value and then sets its flag. The second copies user-edited values from a backup file into a
 * freshly installed file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;
using System.IO;
using System.Security;


namespace ConfiguradorDalriren.Common
{
   public class ConfigUtil
    {
      

        #region Singleton Pattern
        private static object syncInst = new object();
        /// <summary>
        /// Marked volatile so that a thread reading the field outside the lock sees the instance
        /// only after it is fully constructed.
        /// </summary>
        private static volatile ConfigUtil instance;

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists. The
        /// inner test stops two threads that both saw null from each creating an instance.
        /// </summary>
        public static ConfigUtil Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncInst)
                    {
                        if (instance == null)
                        {
                            instance = new ConfigUtil();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// Encrypts the value attribute of the child whose key is keyName, then sets the child
        /// named by flagEncript to "true". Nothing is changed when the flag element is missing or
        /// already reads "true".
        /// </summary>
        public void encriptUserData(string filePath, string rootName, string childName, string keyName, string flagEncript)
        {
            XElement flagToEncript = getElementByKeyName(filePath, rootName, childName, flagEncript);
            if (flagToEncript == null)
            {
                LoggerMessage.loggerInfo(Path.GetDirectoryName(filePath), MethodBase.GetCurrentMethod().Name, "La bandera para encriptar no existe", nameof(ConfigUtil));
                return;
            }

            // Only the exact, case-sensitive string "true" counts as already encrypted.
            if (flagToEncript.Attribute("value").Value.Equals("true"))
            {
                LoggerMessage.loggerInfo(Path.GetDirectoryName(filePath), MethodBase.GetCurrentMethod().Name, "El dato ya se encuentra encriptado", nameof(ConfigUtil));
                return;
            }


            // The keyed element must exist and carry a value attribute, because both are read
            // without a null check.
            XElement toEncript = getElementByKeyName(filePath, rootName, childName, keyName);
            string newValue = Helpers.EncryptItemConfig.Instance.encryptValue(Path.GetDirectoryName(filePath), toEncript.Attribute("value").Value);
            // The value is saved before the flag. If this save fails the method returns with the
            // flag untouched.
            if (!updateElementByKeyName(filePath, rootName, childName, keyName, newValue))
            {
                LoggerMessage.loggerError(Path.GetDirectoryName(filePath), MethodBase.GetCurrentMethod().Name, "Ocurrio un error al guardar el valor encriptado para la etiqueta " + keyName + "en el archivo " + filePath, nameof(ConfigUtil));
                return;
            }

            // This is a separate load-and-save of the file. It only runs after the encrypted value
            // has been written.
            if (!updateElementByKeyName(filePath, rootName, childName, flagEncript, "true"))
            {
                LoggerMessage.loggerError(Path.GetDirectoryName(filePath), MethodBase.GetCurrentMethod().Name, "Ocurrio un error al guardar la bandera de encriptado para la etiqueta " + flagEncript +" en el archivo "+filePath, nameof(ConfigUtil));
                return;
            }

        }

        /// <summary>
        /// Copies user-changed values from filePathBackup into filePath for every childName element
        /// under rootName. It matches elements by their key attribute. If isByAttributes is true,
        /// every attribute that UserEditFields allows is copied. Otherwise only the value attribute
        /// of keys that UserEditFields allows is copied.
        /// </summary>
        public void keepingUserData(string filePath, string filePathBackup, string rootName, string childName, bool isByAttributes = false)
        {
            // null means rootName is absent from the backup (logged there by
            // getElementsByChildName). An empty list simply skips the loop.
            List<XElement> toKeepData = getElementsByChildName(filePathBackup, rootName, childName);
            if (toKeepData == null)
            {
                LoggerMessage.loggerInfo(Path.GetDirectoryName(filePath), MethodBase.GetCurrentMethod().Name, "La seccion " + rootName + " es nueva y no se encuentra en el archivo de respaldo", nameof(ConfigUtil));
                return;
            }

            foreach (XElement element in toKeepData)
            {

                var toKeepDataKeyName = element.Attribute("key").Value;
                var toKeepDataValue = element.Attribute("value").Value;

                // The target file is re-read on each pass, so the lookup sees saves made by
                // earlier passes.
                var overWriteValue = getElementByKeyName(filePath, rootName, childName, toKeepDataKeyName);

                // Keys found only in the backup are skipped; they are never added to the target
                // file.
                if (overWriteValue != null)
                {
                    //obtiene por todos los atributos
                     if (isByAttributes)
                    {
                        var toKeepDataAttr = element.Attributes();
                        // These attributes come from the snapshot loaded at the lookup above, not
                        // from the file after any saves in this loop.
                        var overWriteDataAttr = overWriteValue.Attributes();
                        foreach (var it in toKeepDataAttr)
                        {
                            var attrOW = overWriteDataAttr.Where(x => x.Name == it.Name).FirstOrDefault();

                            // The && chain short-circuits, so the save runs only when the
                            // attribute exists in both files, the values differ and
                            // checkEditAttribute allows it. The error is logged only when that
                            // save returns false.
                            if ((attrOW != null) && (!it.Value.Equals(attrOW.Value)) && UserEditFields.Instance.checkEditAttribute(it.Name.ToString()) && !updateElementByAttribute(filePath, rootName, childName, "key", toKeepDataKeyName, it.Name.ToString(), it.Value))
                            {
                                LoggerMessage.loggerError(Path.GetDirectoryName(filePath), MethodBase.GetCurrentMethod().Name, "Ocurrio un error al guardar los atributos en el archivo " + filePath, nameof(ConfigUtil));
                            }
                        }
                        // Skips the value-only branch below for this element.
                        continue;
                    }
                    else if (!overWriteValue.Attribute("value").Value.Equals(toKeepDataValue) && UserEditFields.Instance.checkEditField(toKeepDataKeyName) && !updateElementByKeyName(filePath, rootName, childName, toKeepDataKeyName, toKeepDataValue))
                    {
                        // Reached only when the value differs, checkEditField allows the key and
                        // the save returned false.
                        LoggerMessage.loggerError(Path.GetDirectoryName(filePath), MethodBase.GetCurrentMethod().Name, "Ocurrio un error al guardar los datos en el archivo " + filePath, nameof(ConfigUtil));
                    }
                                       

                    
                }

            }
        }

        /// <summary>
        /// Loads filePath, finds the first rootName element, then finds its first childName child
        /// whose key equals keyName. It sets that child's value attribute and saves. It returns
        /// false and logs when either element is missing.
        /// </summary>
        public bool updateElementByKeyName(string filePath, string rootName, string childName, string keyName, string  newValue)
        {
            XDocument doc = getDocument(filePath);

            XElement rootElement = getElement(doc, rootName);
            if (rootElement == null)
            {
                LoggerMessage.loggerError(Path.GetDirectoryName(filePath), MethodBase.GetCurrentMethod().Name, "No se encuentra el elemento " + rootName + " en el archivo " + filePath, nameof(ConfigUtil));
                return false;
            }

            // Every childName child checked before the match must carry a key attribute, since
            // .Value is read on it unconditionally.
            XElement currentElement  = rootElement.Elements(childName).Where(x => x.Attribute("key").Value == keyName).FirstOrDefault();
            if (currentElement == null)
            {
                LoggerMessage.loggerError(Path.GetDirectoryName(filePath), MethodBase.GetCurrentMethod().Name, "No se encuentra el elemento " + childName + " con el key " + keyName +" en el archivo " + filePath, nameof(ConfigUtil));
                return false;
            }

            // The value attribute must already exist; it is not created here.
            currentElement.Attribute("value").Value = newValue;

            // Rewrites the whole file. getDocument has already closed its read stream, so the same
            // path can be overwritten.
            doc.Save(filePath);

            return true;
        }

        /// <summary>
        /// Like updateElementByKeyName, but the match is on attrName equal to keyName and the
        /// attribute set is attrUpd. Failures return false without logging. For example,
        /// keepingUserData passes attrName "key" and the attribute's own name as attrUpd.
        /// </summary>
        public bool updateElementByAttribute(string filePath, string rootName, string childName, string attrName, string keyName, string attrUpd, string newValue)
        {
            XDocument doc = getDocument(filePath);

            XElement rootElement = getElement(doc, rootName);
            if (rootElement == null)
            {
                return false;
            }

            XElement currentElement = rootElement.Elements(childName).Where(x => x.Attribute(attrName).Value == keyName).FirstOrDefault();
            if (currentElement == null)
            {
                return false;
            }

            // attrUpd must already exist on the matched element.
            currentElement.Attribute(attrUpd).Value = newValue;

            doc.Save(filePath);

            return true;
        }

        /// <summary>
        /// Returns null both when rootName is missing (logged) and when no child has the key (not
        /// logged).
        /// </summary>
        public XElement getElementByKeyName(string filePath, string rootName, string childName, string keyName)
        {
            XDocument doc = getDocument(filePath);

            XElement rootElement = getElement(doc, rootName);
            if (rootElement == null)
            {
                LoggerMessage.loggerError(Path.GetDirectoryName(filePath), MethodBase.GetCurrentMethod().Name, "No se encuentra el elemento " + rootName + " en el archivo " + filePath, nameof(ConfigUtil));
                return null;
            }

            return rootElement.Elements(childName).Where(x => x.Attribute("key").Value == keyName).FirstOrDefault();
        }

        /// <summary>
        /// Same search as getElementByKeyName, but it matches on any attribute name. Each child
        /// checked must have attrName.
        /// </summary>
        public XElement getElementByAttribute(string filePath, string rootName, string childName, string attrName, string attrValue)
        {
            XDocument doc = getDocument(filePath);

            XElement rootElement = getElement(doc, rootName);
            if (rootElement == null)
            {
                LoggerMessage.loggerError(Path.GetDirectoryName(filePath), MethodBase.GetCurrentMethod().Name, "No se encuentra el elemento " + rootName + " en el archivo " + filePath, nameof(ConfigUtil));
                return null;
            }

            return rootElement.Elements(childName).Where(x => x.Attribute(attrName).Value == attrValue).FirstOrDefault();
        }

        /// <summary>
        /// Returns null when rootName is missing and an empty list when it has no childName
        /// children. Only direct children are returned.
        /// </summary>
        public List<XElement> getElementsByChildName(string filePath, string rootName, string childName)
        {
            XDocument doc = getDocument(filePath);

            XElement rootElement = getElement(doc, rootName);
            if (rootElement == null)
            {
                LoggerMessage.loggerError(Path.GetDirectoryName(filePath), MethodBase.GetCurrentMethod().Name, "No se encuentra el elemento " + rootName + " en el archivo " + filePath, nameof(ConfigUtil));
                return null;
            }

            return rootElement.Elements(childName).ToList();
        }

        /// <summary>
        /// Walks every node in document order at any depth and compares only the local name, so
        /// namespaces are ignored. The first match wins, so for nested elements of the same name
        /// the outer one is returned.
        /// </summary>
        public XElement getElement(XDocument doc, string elementName)
        {
            foreach (XNode node in doc.DescendantNodes())
            {
                if (node is XElement)
                {
                    XElement element = (XElement)node;
                    if (element.Name.LocalName.Equals(elementName)) return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Same walk as getElement, but it collects every match. The result is an empty list, not
        /// null, when nothing matches.
        /// </summary>
        public List<XElement> getElements(XDocument doc, string elementName)
        {
            List<XElement> listelements = new List<XElement>();
            foreach (XNode node in doc.DescendantNodes())
            {
                if (node is XElement)
                {
                    XElement element = (XElement)node;
                    if (element.Name.LocalName.Equals(elementName))
                        listelements.Add(element);
                }
            }
            return listelements;
        }
        
        /// <summary>
        /// Reads the whole file into memory and closes the stream before returning. A missing or
        /// unreadable file throws from File.OpenRead, and none of the callers here catch that.
        /// </summary>
        private XDocument getDocument(string filePath)
        {

            XDocument doc;

            using (FileStream fstream = File.OpenRead(filePath))
                doc = XDocument.Load(fstream);

            return doc;

        }
     


    }
}
