/*
 * Wraps an XmlDocument loaded from a path or URL once, in the constructor, and offers XPath
 * helpers that return sections, nodes, attributes or attribute values. A failed load does not
 * throw. The message is stored in LoadError and written through m_Debug, and the document stays
 * empty, so later queries find nothing.
 */
using System;
using System.Xml;

namespace ConfiguradorDalriren
{
    class XmlManager
    {
        #region propiedades
        /// <summary>
        /// Remains an empty document when loading fails; SelectSingleNode then returns null and
        /// SelectNodes an empty list.
        /// </summary>
        private XmlDocument diccionario = new XmlDocument();
        /// <summary>
        /// Empty after a successful load; otherwise it holds the message from the failure.
        /// </summary>
        private String loadError = "";

        public XmlDocument Diccionario { get { return diccionario; } set { diccionario = value; } }
        public String LoadError { get { return loadError; } set { loadError = value; } }

        #endregion
        #region constructor
        public XmlManager(String diccURL)
        {
            // The more specific exception types are caught before their base types, as C#
            // requires. For example, FileNotFoundException comes before IOException, and
            // ArgumentNullException before ArgumentException.
            try
            {
                // With no resolver, external resources such as DTDs and external entities are not
                // fetched during Load.
                diccionario.XmlResolver = null;
                diccionario.Load(diccURL);
            }
            catch (XmlException e)
            {
                loadError = "Hay un error de carga o de análisis en el archivo XML. Excepción: " + e.Message;
                m_Debug("PACService", LoadError);
            }
            catch (ArgumentNullException e)
            {
                loadError = "El valor de filename es null. Excepción: " + e.Message;
                m_Debug("PACService", LoadError);
            }
            catch (ArgumentException e)
            {
                loadError = "filename es una cadena de longitud cero que solo contiene espacios en blanco o uno o varios caracteres no válidos definidos por InvalidPathChars. Excepción: " + e.Message;
                m_Debug("PACService", LoadError);
            }
            catch (System.IO.PathTooLongException e)
            {
                loadError = "La ruta de acceso especificada, el nombre de archivo o ambos superan la longitud máxima definida por el sistema.  Excepción: " + e.Message;
                m_Debug("PACService", LoadError);
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                loadError = "La ruta de acceso especificada no es válida. Excepción: " + e.Message;
                m_Debug("PACService", LoadError);
            }
            catch (System.IO.FileNotFoundException e)
            {
                loadError = "No se encontró el archivo especificado. Excepción: " + e.Message;
                m_Debug("PACService", LoadError);
            }
            catch (System.IO.IOException e)
            {
                loadError = "Se produjo un error de E/S al abrir el archivo. Excepción: " + e.Message;
                m_Debug("PACService", LoadError);
            }
            catch (UnauthorizedAccessException e)
            {
                loadError = "filename especificó un archivo que es de solo lectura. Excepción: " + e.Message;
                m_Debug("PACService", LoadError);
            }
            catch (NotSupportedException e)
            {
                loadError = "filename está en un formato no válido. Excepción: " + e.Message;
                m_Debug("PACService", LoadError);
            }
            catch (System.Security.SecurityException e)
            {
                loadError = "El llamador no dispone del permiso requerido. Excepción: " + e.Message;
                m_Debug("PACService", LoadError);
            }
        }
        #endregion

        #region metodos

        /// <summary>
        /// Selecciona toda la seccion
        /// </summary>
        /// <param name="sectionName"></param>
        /// <returns></returns>
        public XmlNode getSection(string sectionName)
        {

            // sectionName is placed into the XPath unescaped, so it can be a name or a longer
            // path. The first match in document order at any depth is returned.
            XmlNode node = diccionario.SelectSingleNode("//" + sectionName);

            if (node != null)
            {
                return node;
            }

            return null;
        }

        public XmlNodeList getSections(string sectionName)
        {
            // Returns every match at any depth; an empty list when there are none.
            XmlNodeList nodeList = diccionario.SelectNodes("//" + sectionName);

            return nodeList;

        }

        public XmlAttribute getXmlAttribute(string sectionName, string attributeName)
        {

            XmlNode node = diccionario.SelectSingleNode("//" + sectionName);
            if (node != null)
            {
                // "./@name" selects only an attribute node, so the cast holds; a missing attribute
                // gives null.
                XmlAttribute attribute = (XmlAttribute)node.SelectSingleNode("./@" + attributeName);
                if (attribute != null)
                {
                    return attribute;
                }

            }


            return null;
        }

        public String getXmlAttributeValue(string sectionName, string attributeName)
        {

            XmlNode node = diccionario.SelectSingleNode("//" + sectionName);
            if (node != null)
            {
                XmlAttribute attribute = (XmlAttribute)node.SelectSingleNode("./@" + attributeName);
                if (attribute != null)
                {
                    return attribute.Value;
                }

            }


            return null;
        }

        /// <summary>
        /// Throws NullReferenceException when the path matches nothing. Use getNode to test for
        /// existence first.
        /// </summary>
        public String getSpecificAttributeValue(string path)
        {
            // An element node's Value is null, so the path should select an attribute or text
            // node.
            return diccionario.SelectSingleNode(path).Value;
        }

        public XmlNode getNode(string path)
        {
            return diccionario.SelectSingleNode(path);
        }

        #endregion
        /// <summary>
        /// Writes b to \cac\CAC_&lt;a&gt;.txt, splitting it into lines at each U+2302 character.
        /// Any error is ignored.
        /// </summary>
        public void m_Debug(String a, String b)
        {
            try
            {
                // The path is rooted at the current drive. Nothing is written unless that folder
                // already exists.
                if (System.IO.Directory.Exists(@"\cac\"))
                {
                    // WriteAllLines replaces the file, so only the latest message for each name is
                    // kept.
                    System.IO.File.WriteAllLines(@"\cac\CAC_" + a + ".txt", b.Split('\u2302'));
                }
            }
            catch { }

        }
    }

    
}
