/*
 * Checks single rules of the configuration helpers on small XML files and on the sample
 * installation. The rules covered are: which values survive a merge with a backup, when encryption
 * flags stop a change, what failed lookups return and log, default settings, the search order for
 * configuration files, two string helpers, the reinstallation merge of Fiscal.config, and the log
 * format. xUnit builds a new instance per test, so the field initializer gives each test a fresh
 * Instalacion. Tests that check a failing branch read the log back through Instalacion.LeerLog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ConfiguradorDalriren;
using ConfiguradorDalriren.Common;
using ConfiguradorDalriren.Helpers;
using UtilsCryptography;
using Xunit;

namespace ConfiguradorDalriren.Tests
{
    /// <summary>
    /// Las reglas, ramas y caminos de error en los que descansan los trabajos.
    /// </summary>
    public class ReglasTests
    {
        private readonly Instalacion instalacion = new Instalacion();

        /// <summary>
        /// Wraps the body in an XML declaration and a configuration root, writes it under Raiz and
        /// returns the full path. Writing the same name again replaces the file.
        /// </summary>
        private string escribir(string nombre, string contenido)
        {
            string ruta = Path.Combine(instalacion.Raiz, nombre);
            File.WriteAllText(ruta, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n" + contenido + "\n</configuration>\n");
            return ruta;
        }

        /// <summary>
        /// The null-conditional operators turn a missing section, key or attribute into null, so
        /// absence can be asserted with Assert.Null.
        /// </summary>
        private static string valor(string ruta, string llave, string atributo = "value")
        {
            return ConfigUtil.Instance.getElementByKeyName(ruta, "appSettings", "add", llave)?.Attribute(atributo)?.Value;
        }

        [Fact]
        public void keepingUserDataCopiaSoloCamposEditablesPresentesEnAmbosArchivos()
        {
            string nuevo = escribir("nuevo.config", "<appSettings><add key=\"DBServerName\" value=\"\"/><add key=\"ReportingPath\" value=\"nueva\"/><add key=\"DBUserName\" value=\"usuario\"/></appSettings>");
            string respaldo = escribir("respaldo.config", "<appSettings><add key=\"DBServerName\" value=\"servidor\"/><add key=\"ReportingPath\" value=\"vieja\"/><add key=\"DBPassword\" value=\"clave\"/></appSettings>");

            // Expected result: DBServerName takes the backup value. ReportingPath keeps the new
            // value although both files hold it, so it is not a copied key. DBUserName stays
            // because the backup lacks it. DBPassword is not added because the new file lacks it.
            ConfigUtil.Instance.keepingUserData(nuevo, respaldo, "appSettings", "add");

            Assert.Equal("servidor", valor(nuevo, "DBServerName"));
            Assert.Equal("nueva", valor(nuevo, "ReportingPath"));
            Assert.Equal("usuario", valor(nuevo, "DBUserName"));
            Assert.Null(valor(nuevo, "DBPassword"));
        }

        [Fact]
        public void keepingUserDataPorAtributosCopiaSoloLosAtributosEditables()
        {
            string nuevo = escribir("nuevo.config", "<appSettings><add key=\"puerto\" value=\"9080\" lockItem=\"false\"/></appSettings>");
            string respaldo = escribir("respaldo.config", "<appSettings><add key=\"puerto\" value=\"9090\" lockItem=\"true\" extra=\"x\"/></appSettings>");

            // With the attribute flag set, value 9090 comes from the backup. lockItem keeps the
            // new false, and the extra attribute, found only in the backup, is not added.
            ConfigUtil.Instance.keepingUserData(nuevo, respaldo, "appSettings", "add", true);
            // A section absent from the backup changes nothing and only writes the log line
            // checked below.
            ConfigUtil.Instance.keepingUserData(nuevo, respaldo, "SeccionNueva", "add", true);

            Assert.Equal("9090", valor(nuevo, "puerto"));
            Assert.Equal("false", valor(nuevo, "puerto", "lockItem"));
            Assert.Null(valor(nuevo, "puerto", "extra"));
            Assert.Contains("La seccion SeccionNueva es nueva y no se encuentra en el archivo de respaldo", Instalacion.LeerLog(instalacion.Raiz));
        }

        [Fact]
        public void encriptUserDataSeDetieneSinBanderaOConBanderaTrue()
        {
            string ruta = escribir("cliente.config", "<Seccion><add key=\"password\" value=\"uno\"/><add key=\"otra\" value=\"dos\"/><add key=\"otra_Crypto\" value=\"true\"/></Seccion>");

            // password has no password_Crypto entry, and otra's flag already says true. Both
            // values therefore stay plain, and each call logs its own reason.
            ConfigUtil.Instance.encriptUserData(ruta, "Seccion", "add", "password", "password_Crypto");
            ConfigUtil.Instance.encriptUserData(ruta, "Seccion", "add", "otra", "otra_Crypto");

            Assert.Equal("uno", ConfigUtil.Instance.getElementByKeyName(ruta, "Seccion", "add", "password").Attribute("value").Value);
            Assert.Equal("dos", ConfigUtil.Instance.getElementByKeyName(ruta, "Seccion", "add", "otra").Attribute("value").Value);
            string log = Instalacion.LeerLog(instalacion.Raiz);
            Assert.Contains("La bandera para encriptar no existe", log);
            Assert.Contains("El dato ya se encuentra encriptado", log);
        }

        [Fact]
        public void updateYGetFallanSinRaizOSinLlave()
        {
            string ruta = escribir("app.config", "<appSettings><add key=\"A\" value=\"1\"/></appSettings>");
            string antes = File.ReadAllText(ruta);

            // A missing root section and a missing key both make update return false and get
            // return null. The file stays byte for byte the same, and each log message ends with
            // the file path.
            Assert.False(ConfigUtil.Instance.updateElementByKeyName(ruta, "connectionStrings", "add", "A", "2"));
            Assert.False(ConfigUtil.Instance.updateElementByKeyName(ruta, "appSettings", "add", "B", "2"));
            Assert.Null(ConfigUtil.Instance.getElementByKeyName(ruta, "connectionStrings", "add", "A"));
            Assert.Null(ConfigUtil.Instance.getElementByKeyName(ruta, "appSettings", "add", "B"));

            Assert.Equal(antes, File.ReadAllText(ruta));
            string log = Instalacion.LeerLog(instalacion.Raiz);
            Assert.Contains("No se encuentra el elemento connectionStrings en el archivo " + ruta, log);
            Assert.Contains("No se encuentra el elemento add con el key B en el archivo " + ruta, log);
        }

        [Fact]
        public void encryptItemSoloTrabajaConBanderaFalsaYSoloMarcaLoYaEncriptado()
        {
            string cifrado = CryptoProvider.Encrypt("secreto");
            // Each config is named after an empty executable beside it; that executable name is
            // what the calls below receive.
            File.WriteAllText(Path.Combine(instalacion.Raiz, "Limpio.exe"), "");
            File.WriteAllText(Path.Combine(instalacion.Raiz, "Cifrado.exe"), "");
            escribir("Limpio.exe.config", "<appSettings><add key=\"Clave\" value=\"plana\"/><add key=\"Clave_crypto\" value=\"si\"/></appSettings>");
            string yaCifrado = escribir("Cifrado.exe.config", "<appSettings><add key=\"Clave\" value=\"" + cifrado + "\"/><add key=\"Clave_crypto\" value=\"false\"/></appSettings>");

            // Limpio's flag is si, not false, so nothing changes. Cifrado's flag is false but its
            // value is already an Encrypt output, so the value stays and only the flag becomes
            // true.
            EncryptItemConfig.Instance.encryptItem(instalacion.Raiz, "Limpio.exe", "Clave", "Clave_crypto");
            EncryptItemConfig.Instance.encryptItem(instalacion.Raiz, "Cifrado.exe", "Clave", "Clave_crypto");

            Assert.Equal("plana", Util.getAppSettingValueFromProject("Limpio.exe", "Clave", instalacion.Raiz));
            Assert.Equal("si", Util.getAppSettingValueFromProject("Limpio.exe", "Clave_crypto", instalacion.Raiz));
            Assert.Equal(cifrado, valor(yaCifrado, "Clave"));
            Assert.Equal("true", valor(yaCifrado, "Clave_crypto"));
        }

        [Fact]
        public void decryptItemDaVacioSinBanderaTrue()
        {
            File.WriteAllText(Path.Combine(instalacion.Raiz, "Comp.exe"), "");
            escribir("Comp.exe.config", "<appSettings><add key=\"Clave_crypto\" value=\"false\"/></appSettings>");

            // A flag other than true yields an empty string, even though the input is a valid
            // Encrypt output.
            Assert.Equal("", EncryptItemConfig.Instance.decryptItem(instalacion.Raiz, "Comp.exe", CryptoProvider.Encrypt("secreto"), "Clave_crypto"));
        }

        [Fact]
        public void lasLlavesDeLaBaseSoloVanConServidorUsuarioYClave()
        {
            Dictionary<string, string> incompletos = DefaultSettingsUtil.Instance.getDalrirenExeDefaultSettings("Servidor de Aplicaciones", "localhost", "", "clave");
            Dictionary<string, string> completos = DefaultSettingsUtil.Instance.getDalrirenExeDefaultSettings("Servidor de Aplicaciones", "localhost", "usuario", "clave");

            // With an empty user, only the six path and flag keys come back, in this order, since
            // Assert.Equal compares the key sequence. With server, user and password there are
            // eleven keys, including a MASTER connection string on the master catalog.
            Assert.Equal(new[] { "ReportingPath", "reportingPathTemp", "rutadiccionario", "rutaXMLdata", "PathErrorDictionary", "DBPassword_crypto" }, incompletos.Keys);
            Assert.Equal("false", incompletos["DBPassword_crypto"]);
            Assert.Equal(11, completos.Count);
            Assert.Equal("Data Source=localhost;Initial Catalog=master;Integrated Security=true;", completos["MASTER"]);
        }

        [Fact]
        public void getAppSetupFileBuscaEnLaAplicacionLuegoEnLaRaizYAlFinalAppConfig()
        {
            string enAplicacion = DirectoryUtil.Instance.getAppSetupFile("Servidor de Aplicaciones", "Dalriren.exe.config");
            // Moving the file from the application folder to Programas makes the second lookup
            // find it in the root. After the file is deleted, the third lookup falls back to
            // app.config in the root.
            File.Move(instalacion.Ruta("Servidor de Aplicaciones/Dalriren.exe.config"), instalacion.Ruta("Dalriren.exe.config"));
            string enRaiz = DirectoryUtil.Instance.getAppSetupFile("Servidor de Aplicaciones", "Dalriren.exe.config");
            File.Delete(instalacion.Ruta("Dalriren.exe.config"));
            string porOmision = DirectoryUtil.Instance.getAppSetupFile("Servidor de Aplicaciones", "Dalriren.exe.config");

            // The base path comes from the registry in Windows form, and Path.Combine adds the
            // platform separator, so on Unix the expected paths mix backslashes and slashes.
            string raiz = instalacion.Programas.Replace('/', '\\');
            Assert.Equal(Path.Combine(Path.Combine(raiz, "Servidor de Aplicaciones"), "Dalriren.exe.config"), enAplicacion);
            Assert.Equal(Path.Combine(raiz, "Dalriren.exe.config"), enRaiz);
            Assert.Equal(Path.Combine(raiz, "app.config"), porOmision);
        }

        [Fact]
        public void getlaststrDevuelveLoQueSigueAlValor()
        {
            dalrirenConfig config = new dalrirenConfig();

            // getlaststr returns the text from the quote that closes the value attribute onward;
            // here that is the quote, lockItem and the tag end. Input without a value attribute
            // comes back unchanged, and an empty string yields a closing quote and tag end.
            Assert.Equal("\" lockItem=\"true\"/>", config.getlaststr("<add key=\"A\" value=\"x/y\" lockItem=\"true\"/>"));
            Assert.Equal("<add key=\"A\"/>", config.getlaststr("<add key=\"A\"/>"));
            Assert.Equal("\"/>", config.getlaststr(""));
        }

        [Fact]
        public void quitaUltimaCarpetaDejaLaCarpetaPadre()
        {
            dalrirenConfig config = new dalrirenConfig();

            // The last folder is dropped with or without a trailing backslash. A string with no
            // backslash only loses its last character, so AB gives A.
            Assert.Equal(@"C:\A\", config.quitaUltimaCarpeta(@"C:\A\B\"));
            Assert.Equal(@"C:\A\", config.quitaUltimaCarpeta(@"C:\A\B"));
            Assert.Equal("A", config.quitaUltimaCarpeta("AB"));
        }

        [Fact]
        public void configuraReistalarAgregaBorraYModificaNodosDeFiscal()
        {
            string respaldo = instalacion.Ruta("Servidor de Aplicaciones/Fiscal_Resp.config");
            // The backup gains a password with a true _Crypto flag and a URLCancelacionCFD entry.
            // Its 2.5 description node is replaced by 5.1 with an empty description and by 6.1
            // with its own text.
            File.WriteAllText(respaldo, File.ReadAllText(respaldo)
                .Replace("<add key=\"FtpSATPassword\" value=\"ClaveFtp\"/>", "<add key=\"FtpSATPassword\" value=\"ClaveFtp\"/><add key=\"FtpSATPassword_Crypto\" value=\"true\"/><add key=\"URLCancelacionCFD\" value=\"https://pac.example/cancelar\"/>")
                .Replace("<add key=\"2.5\" description=\"Obsoleta\" value=\"true\"/>", "<add key=\"5.1\" description=\"\" value=\"true\"/><add key=\"6.1\" description=\"Propia\" value=\"false\"/>"));

            new dalrirenConfig().configuraReistalar();

            string fiscal = instalacion.Ruta("Servidor de Aplicaciones/Fiscal.config");
            // Expected merge: the flagged password is copied as written, and URLCancelacionCFD and
            // FTPCerSAT are absent. 2.4 and 7.1 carry fixed texts, with 7.1 ending in a space,
            // while 5.1 and 6.1 keep the backup's descriptions, empty or not.
            Assert.Equal("ClaveFtp", valor(fiscal, "FtpSATPassword"));
            Assert.Null(valor(fiscal, "URLCancelacionCFD"));
            Assert.Null(valor(fiscal, "FTPCerSAT"));
            Func<string, string> descripcion = llave => ConfigUtil.Instance.getElementByKeyName(fiscal, "AppSettingsDescription", "add", llave).Attribute("description").Value;
            Assert.StartsWith("El certificado del comprobante corresponde a un CSD o FIEL", descripcion("2.4"));
            Assert.Equal("", descripcion("5.1"));
            Assert.Equal("Propia", descripcion("6.1"));
            Assert.Equal("Validar estructura de XML timbrados por el SAT ", descripcion("7.1"));
        }

        [Fact]
        public void oldDecryptAceptaUnArchivoLegibleYConfiguraReistalarAnotaLaFalla()
        {
            Assert.Equal(1, OldDecrypt.DecryptCompleteConfigurationFile(instalacion.Ruta("Servidor de Aplicaciones/Fiscal_Resp.config")));

            string respaldo = instalacion.Ruta("Servidor de Aplicaciones/DigitalStorage_Resp.config");
            // Declaring a section whose type cannot be loaded spoils this backup. The test then
            // expects configuraReistalar to write the failure message as the whole content of
            // InstallConfig_fp.txt in Raiz.
            File.WriteAllText(respaldo, File.ReadAllText(respaldo).Replace("<appSettings>", "<configSections><section name=\"Rota\" type=\"Tipo.Inexistente, Inexistente\"/></configSections><Rota/><appSettings>"));
            new dalrirenConfig().configuraReistalar();

            Assert.Equal("No fué posible desencriptar los archivos de configuración de componentes.", File.ReadAllText(Path.Combine(instalacion.Raiz, "InstallConfig_fp.txt")));
        }

        [Fact]
        public void xmlManagerAnotaElErrorDeCarga()
        {
            string roto = Path.Combine(instalacion.Raiz, "roto.xml");
            File.WriteAllText(roto, "<configuration><appSettings></configuration>");

            // LoadError starts with a fixed text for each failure, a missing file or malformed
            // XML, and is empty for a file that loads. StartsWith allows extra detail after that
            // text.
            Assert.StartsWith("No se encontró el archivo especificado.", new XmlManager(Path.Combine(instalacion.Raiz, "falta.xml")).LoadError);
            Assert.StartsWith("Hay un error de carga o de análisis en el archivo XML.", new XmlManager(roto).LoadError);
            Assert.Equal("", new XmlManager(instalacion.Ruta("Servidor de Aplicaciones/Fiscal.config")).LoadError);
        }

        [Fact]
        public void loggerMessageEscribeCategoriaTipoYTitulo()
        {
            LoggerMessage.loggerInfo(instalacion.Raiz, "metodo", "mensaje", "Clase");
            LoggerMessage.loggerCritical(instalacion.Raiz, "otro", "falla", "Clase");

            string separador = "----------------------------------------";
            // Each entry is a dashed line, then two space-separated tokens and Category, Severity,
            // Class : method - message, then another dashed line. loggerInfo maps to Trace,
            // Information and loggerCritical to Exception, Critical; \r?\n accepts either line
            // ending.
            string linea = separador + "\r?\n\\S+ \\S+ {0}\r?\n" + separador;
            string log = Instalacion.LeerLog(instalacion.Raiz);
            Assert.Matches(string.Format(linea, "Trace, Information, Clase : metodo - mensaje"), log);
            Assert.Matches(string.Format(linea, "Exception, Critical, Clase : otro - falla"), log);
        }
    }
}
