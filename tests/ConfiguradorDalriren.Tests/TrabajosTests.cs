/*
 * Runs each whole job of dalrirenConfig on a fresh copy of the sample installation and checks the
 * rewritten files. configura is checked for server, client and report settings, SMTP fixes, folder
 * permissions and database settings. configuraReistalar is checked for merging backups, and
 * configuraBDADD for creating DB_Directory. The database tests need a PostgreSQL server at
 * localhost with the account in conexionMaster; borrarBase and existeBase use it directly to
 * prepare and check the state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using ConfiguradorDalriren;
using Npgsql;
using UtilsCryptography;
using Xunit;

namespace ConfiguradorDalriren.Tests
{
    /// <summary>
    /// Un trabajo por prueba, sobre la instalación de muestra, como el programa los une.
    /// </summary>
    public class TrabajosTests
    {
        /// <summary>
        /// Uses the master database rather than DB_Directory, because PostgreSQL refuses to drop a
        /// database that a session is connected to. The user matches ConCredenciales.
        /// </summary>
        private const string conexionMaster = "Host=localhost;Username=configurador;Password=Clave.2026;Database=master";

        [Fact]
        public void frmConfigConfiguraLosComponentesYSeCierra()
        {
            Instalacion instalacion = new Instalacion();

            // Application.Run shows the form, and its Shown handler runs the jobs and closes it.
            // That ends the message loop so the test can go on; the rewritten endpoint shows that
            // configura ran.
            Application.Run(new frmConfig());

            Assert.Equal("http://127.0.0.1:9080/dalriren/reporting", instalacion.Valor(@"Servidor de Aplicaciones/Dalriren.config", "ReportingEndPoint"));
        }

        [Fact]
        public void configuraReescribeLasConfiguracionesDelServidor()
        {
            Instalacion instalacion = new Instalacion();
            string programas = instalacion.Programas.Replace('/', '\\');
            string datos = instalacion.Raiz.Replace('/', '\\') + @"\Datos\";

            // Running configura twice checks that a rerun is harmless: Procesos and
            // DiasBusquedaResponsable must still appear on one line each, and DalrirenEndPoint
            // must keep its lockItem attribute.
            new dalrirenConfig().configura();
            new dalrirenConfig().configura();

            string servidor = "Servidor de Aplicaciones/";
            // Expected values join the Windows-style base from the registry with backslashes.
            // datos ends in a backslash, so for Raiz /tmp/x the index path is \tmp\x\Datos\index.
            Assert.Equal(programas + @"\Servidor de Aplicaciones\ServiceLoader.xml", instalacion.Valor(servidor + "Dalriren.config", "ServiceLoader"));
            Assert.Equal("http://127.0.0.1:9080/dalriren/sessions", instalacion.Valor(servidor + "Dalriren.config", "SessionsEndPoint"));
            Assert.Contains("<add key=\"DalrirenEndPoint\" value=\"http://127.0.0.1:9080/dalriren\" lockItem=\"true\"/>", File.ReadAllText(instalacion.Ruta(servidor + "Dalriren.config")));
            Assert.Equal(programas + @"\Servidor de Aplicaciones\HttpDefault", instalacion.Valor(servidor + "Dalriren.config", "ApplicationPath"));
            Assert.Equal(datos + @"Dalriren\Reportes\Formatos Digitales\reportes_Servidor\TEMP", instalacion.Valor(servidor + "Reporting.config", "reportingPathTemp"));
            Assert.Equal(datos + "index", instalacion.Valor(servidor + "DigitalStorage.config", "indexLocationPath"));
            string digital = File.ReadAllText(instalacion.Ruta(servidor + "DigitalStorage.config"));
            Assert.Single(digital.Split('\n'), l => l.Contains("\"Procesos\""));
            Assert.Single(digital.Split('\n'), l => l.Contains("\"DiasBusquedaResponsable\""));
            Assert.DoesNotContain("URLPACService", File.ReadAllText(instalacion.Ruta(servidor + "Fiscal.config")));
            Assert.Equal(datos + @"index\CSD.txt", instalacion.Valor(servidor + "Fiscal.config", "FullPathCSDUpload"));
            Assert.Equal(programas + @"\Servidor de Aplicaciones\EmailProvidersConfiguration.xml", instalacion.Valor(servidor + "Delivery.config", "EmailProvidersConfiguration"));
            Assert.Equal(programas + @"\Servidor de Aplicaciones\RelationshipFeaturesList.xml", instalacion.Valor(servidor + "Security.config", "RelationshipFeaturesList"));
            // rutaEmpresas is the AdminPAQ data folder from the registry, followed by a trailing
            // backslash.
            Assert.Equal(datos + @"AdminPAQ\", instalacion.Valor("ConvertidorADD/Importador_Documentos.exe.config", "rutaEmpresas"));
        }

        [Fact]
        public void configuraReescribeLasConfiguracionesDelClienteYDeLosReportes()
        {
            Instalacion instalacion = new Instalacion();

            new dalrirenConfig().configura();

            string datos = instalacion.Raiz.Replace('/', '\\') + @"\Datos\Formatos Digitales\";
            // All four client executables are expected to get the same report temp folder and the
            // same AdminPAQ service URL.
            foreach (string archivo in new[] { "FormatosDigitales.exe.config", "ReportingCloud.Viewer.exe.config", "Visor.exe.config", "ReportFromViewer.exe.config" })
            {
                Assert.Equal(datos + "REPORTES_Cliente", instalacion.Valor("Formatos Digitales/" + archivo, "reportingPathTemp"));
                Assert.Equal("http://127.0.0.1:9080/dalriren/adminpaq", instalacion.Valor("Formatos Digitales/" + archivo, "applicationServerUrlAdminpaq"));
            }
        }

        [Fact]
        public void configuraCorrigeElSmtpDeHotmailOutlookYLive()
        {
            Instalacion instalacion = new Instalacion();

            new dalrirenConfig().configura();

            XDocument correo = XDocument.Load(instalacion.Ruta("Servidor de Aplicaciones/EmailProvidersConfiguration.xml"));
            string[] smtp = correo.Descendants("MailConfig").Select(x => x.Attribute("smtp").Value).ToArray();
            // The order follows the MailConfig elements in the sample file: the first three move
            // to smtp.outlook.com and the Gmail entry stays as it is.
            Assert.Equal(new[] { "smtp.outlook.com", "smtp.outlook.com", "smtp.outlook.com", "smtp.gmail.com" }, smtp);
        }

        [Theory]
        [InlineData("Everyone Todos")]
        [InlineData("Todos")]
        public void configuraDaPermisosALasCarpetasDelAlmacen(string gruposDeWindows)
        {
            Instalacion instalacion = new Instalacion();
            string carpeta = instalacion.Ruta("ConfiguradorADD");
            // The variable is cleared in finally, so later tests do not inherit it even when
            // configura throws.
            Environment.SetEnvironmentVariable("GRUPOS_CACLS", gruposDeWindows);

            try
            {
                new dalrirenConfig().configura();
            }
            finally
            {
                Environment.SetEnvironmentVariable("GRUPOS_CACLS", null);
            }

            string permisos = "";
            // Polls up to 50 times, 100 ms apart, about five seconds in all, until stat reports
            // mode 777. This allows for the change landing after configura returns.
            for (int intento = 0; intento < 50 && permisos != "777"; intento++)
            {
                Thread.Sleep(100);
                Process stat = Process.Start(new ProcessStartInfo("stat", "-c %a \"" + carpeta + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                permisos = stat.StandardOutput.ReadToEnd().Trim();
                stat.WaitForExit();
            }
            Assert.Equal("777", permisos);
        }

        [Fact]
        public void configuraGuardaLosDatosDeLaBaseConLaClaveEncriptada()
        {
            Instalacion instalacion = new Instalacion();
            instalacion.ConCredenciales();
            string archivo = "Servidor de Aplicaciones/Dalriren.exe.config";

            new dalrirenConfig().configura();

            Assert.Equal("localhost", instalacion.Valor(archivo, "DBServerName"));
            Assert.Equal("configurador", instalacion.Valor(archivo, "DBUserName"));
            // The password is stored encrypted, so it is decrypted before the comparison, and its
            // flag must be true.
            Assert.Equal("Clave.2026", CryptoProvider.Decrypt(instalacion.Valor(archivo, "DBPassword")));
            Assert.Equal("true", instalacion.Valor(archivo, "DBPassword_crypto"));
            // The expected path has one forward slash after Dalriren, so this also fixes how
            // ReportingPath is joined.
            Assert.Equal(instalacion.Raiz.Replace('/', '\\') + @"\Datos\Dalriren/Reportes\Formatos Digitales\reportes_Servidor", instalacion.Valor(archivo, "ReportingPath"));
            XElement directorio = XDocument.Load(instalacion.Ruta(archivo)).Descendants("add").Single(x => (string)x.Attribute("name") == "DB_Directory");
            Assert.Equal("Data Source=localhost;Initial Catalog=DB_Directory;Integrated Security=true;", directorio.Attribute("connectionString").Value);
        }

        [Fact]
        public void configuraNoTocaDalrirenExeConfigConTipo303()
        {
            Instalacion instalacion = new Instalacion("303");
            instalacion.ConCredenciales();
            string archivo = instalacion.Ruta("Servidor de Aplicaciones/Dalriren.exe.config");
            string antes = File.ReadAllText(archivo);

            new dalrirenConfig().configura();

            // With installation type 303, Dalriren.exe.config stays byte for byte the same even
            // with credentials set.
            Assert.Equal(antes, File.ReadAllText(archivo));
        }

        [Fact]
        public void configuraUsaLaDireccionLocalEnTemporallyUriConTipo301()
        {
            Instalacion instalacion = new Instalacion("301");

            new dalrirenConfig().configura();

            // The [port] placeholder stays literal; only the address part is filled in.
            Assert.Equal("http://127.0.0.1:[port]/temporally/", instalacion.Valor("Servidor de Aplicaciones/Dalriren.config", "temporallyUri"));
        }

        [Fact]
        public void configuraReistalarRestauraYConservaLosDatosDelUsuario()
        {
            Instalacion instalacion = new Instalacion();
            // Reinstalacion is set to 1, and the two calls below follow the same order that
            // frmConfig_Shown uses.
            Program.Globals.Reinstalacion = "1";
            dalrirenConfig config = new dalrirenConfig();

            config.configura();
            config.configuraReistalar();

            string servidor = "Servidor de Aplicaciones/";
            // Values from the backups win in the component configs. The proxy, client and admin
            // passwords come out encrypted and decrypt to the backup text.
            Assert.Equal(@"D:\Anterior\Reportes", instalacion.Valor(servidor + "Dalriren.config", "ReportingPath"));
            Assert.Equal("ClaveProxy", CryptoProvider.Decrypt(instalacion.Valor(servidor + "Dalriren.config", "ProxyPassword")));
            Assert.Equal("30", instalacion.Valor(servidor + "DigitalStorage.config", "DiasBusquedaResponsable"));
            string cliente = "ConfiguradorADD/ConfigurationClient.config";
            Assert.Equal("servidor-comercial", instalacion.Valor(cliente, "servidor"));
            Assert.Equal("9090", instalacion.Valor(cliente, "puerto"));
            Assert.Equal("ClaveComercial", CryptoProvider.Decrypt(instalacion.Valor(cliente, "password")));
            Assert.Equal("true", instalacion.Valor(cliente, "password_Crypto"));
            Assert.Equal("ClaveAdmin", CryptoProvider.Decrypt(instalacion.Valor(cliente, "AddAdminUserPswd")));
            string exe = servidor + "Dalriren.exe.config";
            // Dalriren.exe.config keeps the current credentials, and its ReportingPath does not
            // take the backup value.
            Assert.Equal("configurador", instalacion.Valor(exe, "DBUserName"));
            Assert.Equal("Clave.2026", CryptoProvider.Decrypt(instalacion.Valor(exe, "DBPassword")));
            Assert.Equal("true", instalacion.Valor(exe, "DBPassword_crypto"));
            Assert.NotEqual(@"D:\Anterior\Reportes", instalacion.Valor(exe, "ReportingPath"));
            Assert.Equal("1.1.4.0", instalacion.Valor(exe, "DalrirenSchemaVersion"));
            XDocument documento = XDocument.Load(instalacion.Ruta(exe));
            // 2147483647 is int.MaxValue. The merge must leave this binding limit in place and the
            // stamp endpoint exactly once.
            Assert.Equal("2147483647", documento.Descendants("binding").First(x => (string)x.Attribute("name") == "BasicHttpBinding_IDelivery").Attribute("maxReceivedMessageSize").Value);
            Assert.Single(documento.Descendants("endpoint"), x => (string)x.Attribute("name") == "BasicHttpBinding_IStampServiceDocStyle");
            // The absence of InstallConfig_fp.txt shows that no failure was recorded during the
            // reinstallation.
            Assert.False(File.Exists(Path.Combine(instalacion.Raiz, "InstallConfig_fp.txt")));
        }

        [Fact]
        public void configuraBDADDCreaLaBaseConLosArgumentos()
        {
            Instalacion instalacion = new Instalacion();
            instalacion.ConCredenciales();
            // The database is dropped first, so its existence afterwards shows that configuraBDADD
            // created it.
            borrarBase();

            new dalrirenConfig().configuraBDADD();

            Assert.True(existeBase());
        }

        [Fact]
        public void configuraBDADDCreaLaBaseConLasCredencialesDeDalrirenExeConfig()
        {
            Instalacion instalacion = new Instalacion();
            instalacion.ConCredenciales();
            new dalrirenConfig().configura();
            // Clearing the globals after configura makes configuraBDADD read the credentials from
            // Dalriren.exe.config. The password is then expected back in plain text in passBDADD.
            Program.Globals.instanciaBDADD = "";
            Program.Globals.usuarioBDADD = "";
            Program.Globals.passBDADD = "";
            borrarBase();

            new dalrirenConfig().configuraBDADD();

            Assert.Equal("Clave.2026", Program.Globals.passBDADD);
            Assert.True(existeBase());
        }

        private static void borrarBase()
        {
            // IF EXISTS lets the drop succeed when the database is already gone; the assertion
            // below confirms that it is gone.
            using (NpgsqlConnection conexion = new NpgsqlConnection(conexionMaster))
            using (NpgsqlCommand borrar = new NpgsqlCommand("DROP DATABASE IF EXISTS \"DB_Directory\"", conexion))
            {
                conexion.Open();
                borrar.ExecuteNonQuery();
            }
            Assert.False(existeBase());
        }

        private static bool existeBase()
        {
            // This is the same catalog query as ScriptApplier.initInstallDB. The name goes in as a
            // parameter, and any returned row means the database exists.
            using (NpgsqlConnection conexion = new NpgsqlConnection(conexionMaster))
            using (NpgsqlCommand existe = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = @nombre", conexion))
            {
                conexion.Open();
                existe.Parameters.AddWithValue("nombre", "DB_Directory");
                return existe.ExecuteScalar() != null;
            }
        }
    }
}
