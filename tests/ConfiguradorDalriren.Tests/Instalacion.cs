/*
 * Builds a throwaway installation for each test: a temporary copy of the sample tree, plus
 * registry values that point the program at it. It then resets the static state that the program
 * keeps between runs. Tests read results back through Ruta and Valor, and the log through LeerLog.
 * The static constructor runs once per test process and sets environment variables that every
 * later Instalacion relies on.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using System.Linq;
using ConfiguradorDalriren.Common;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConfiguradorDalriren.Tests
{
    /// <summary>
    /// Copia la instalación de muestra de stubs/ a una carpeta temporal y escribe en un almacén de
    /// registro de Mono temporal los valores que lee el programa, como lo hace stubs/instalador.sh.
    /// </summary>
    internal class Instalacion
    {
        private const string empresa = @"HKEY_LOCAL_MACHINE\SOFTWARE\Computación en Acción, SA CV\";
        private static readonly string proyecto;

        public readonly string Raiz;
        public readonly string Programas;
        public readonly string Servidor;

        static Instalacion()
        {
            proyecto = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up one parent at a time from the test binaries' folder until it reaches the
            // folder holding stubs/instalacion. TrimEnd('/') stops GetDirectoryName from returning
            // the same folder for a path that ends in a slash.
            while (!Directory.Exists(Path.Combine(proyecto, "stubs", "instalacion")))
            {
                proyecto = Path.GetDirectoryName(proyecto.TrimEnd('/'));
            }
            // Gives each test process its own random registry store, so the Registry.SetValue
            // calls below stay out of the default store.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "registro-" + Guid.NewGuid().ToString("N")));
            // Puts stubs first on the colon-separated Unix PATH, so programs the code starts by
            // name are found there before system ones.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(proyecto, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        public Instalacion(string tipoInstalacion = "301")
        {
            Raiz = Path.Combine(Path.GetTempPath(), "instalacion-" + Guid.NewGuid().ToString("N"));
            Programas = Path.Combine(Raiz, "Programas");
            Servidor = Path.Combine(Programas, "Servidor de Aplicaciones");
            string muestra = Path.Combine(proyecto, "stubs", "instalacion");
            foreach (string archivo in Directory.GetFiles(muestra, "*", SearchOption.AllDirectories))
            {
                // Keeps each file's path relative to the sample: for a sample at S and a file
                // S/Programas/a.config, destino is Raiz/Programas/a.config.
                string destino = Raiz + archivo.Substring(muestra.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(destino));
                File.Copy(archivo, destino);
            }
            // The sample must already contain the Servidor de Aplicaciones folder, because
            // WriteAllText does not create folders.
            File.WriteAllText(Path.Combine(Servidor, "Dalriren.exe"), "");

            // Registry values hold Windows-style paths, so /tmp/instalacion-x becomes
            // \tmp\instalacion-x; tests build their expected values the same way.
            string baseWindows = Raiz.Replace('/', '\\');
            Registry.SetValue(empresa + "LORLEREL I Servidor de Aplicaciones", "DIRECTORIOBASE", baseWindows + @"\Programas");
            Registry.SetValue(empresa + "LORLEREL I Servidor de Aplicaciones", "DIRECTORIODATOS", baseWindows + @"\Datos\Dalriren");
            Registry.SetValue(empresa + "LORLEREL I Formatos Digitales", "DIRECTORIOBASE", baseWindows + @"\Programas\Formatos Digitales");
            Registry.SetValue(empresa + "LORLEREL I Formatos Digitales", "DIRECTORIODATOS", baseWindows + @"\Datos\Formatos Digitales");
            Registry.SetValue(empresa + "LORLEREL I Almacen Digital", "DIRECTORIOBASE", baseWindows + @"\Programas");
            Registry.SetValue(empresa + "LORLEREL I Almacen Digital", "TIPOINSTALACION", tipoInstalacion);
            Registry.SetValue(empresa + "AdminPAQ", "DIRECTORIODATOS", baseWindows + @"\Datos\AdminPAQ");

            Environment.CurrentDirectory = Raiz;
            // The globals are static and outlive a test, so each installation starts without
            // credentials and without reinstallation.
            Program.Globals.instanciaBDADD = "";
            Program.Globals.usuarioBDADD = "";
            Program.Globals.passBDADD = "";
            Program.Globals.Reinstalacion = "0";
            cerrarLog();
        }

        public string Ruta(string relativa)
        {
            return Path.Combine(Programas, relativa);
        }

        /// <summary>
        /// El valor de la entrada add con esa llave en la configuración dada.
        /// </summary>
        public string Valor(string relativa, string llave)
        {
            // Searches add elements in every section. Single throws when the key is missing or
            // repeated, and that fails the test.
            return XDocument.Load(Ruta(relativa)).Descendants("add").Single(x => (string)x.Attribute("key") == llave).Attribute("value").Value;
        }

        public void ConCredenciales()
        {
            Program.Globals.instanciaBDADD = "localhost";
            Program.Globals.usuarioBDADD = "configurador";
            Program.Globals.passBDADD = "Clave.2026";
        }

        /// <summary>
        /// Cierra la bitácora que LogFileManager deja abierta y devuelve el contenido del archivo.
        /// </summary>
        public static string LeerLog(string carpeta)
        {
            // Closing first flushes the buffered text to the file and releases the file before it
            // is read.
            cerrarLog();
            return File.ReadAllText(Path.Combine(carpeta, "installConfig_FP.log"));
        }

        private static void cerrarLog()
        {
            // Relies on LogFileManager having a private static field with this name; passing null
            // to GetValue and SetValue addresses the static field.
            FieldInfo campo = typeof(LogFileManager).GetField("logStreamWriter", BindingFlags.NonPublic | BindingFlags.Static);
            StreamWriter escritor = (StreamWriter)campo.GetValue(null);
            if (escritor != null)
            {
                escritor.Dispose();
            }
            campo.SetValue(null, null);
        }
    }
}
