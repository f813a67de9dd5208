/*
 * Starts the configurator's Windows Forms window after storing command-line values in the static
 * Globals class, which the form can read. Five arguments give the database instance, user,
 * password, reinstall flag and terminal/server value. Two arguments give only the last two. Any
 * other count keeps the defaults.
 */
using ConfiguradorDalriren;
using System;
using System.Windows.Forms;

namespace ConfiguradorDalriren
{
    static class Program
    {
        /// <summary>
        /// Punto de entrada principal para la aplicación.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Globals.GrutaServidor = "127.0.0.1";
            Globals.Reinstalacion = "0";
            if (args.Length == 5)
            {
                Globals.instanciaBDADD = args[0];
                Globals.usuarioBDADD = args[1];
                Globals.passBDADD = args[2];
                Globals.Reinstalacion = args[3];
                Globals.terminal_servidor = args[4];
            }
            else if (args.Length ==2)
            {
                Globals.Reinstalacion = args[0];
                Globals.terminal_servidor = args[1];
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmConfig());
        }
        /// <summary>
        /// Static fields shared for the whole process. Reinstalacion defaults to "0", and
        /// GrutaServidor is set in Main before the form opens.
        /// </summary>
        public class Globals
        {
            static public string GrutaServidor;
            static public string Reinstalacion = "0";
            static public string instanciaBDADD = "";
            static public string usuarioBDADD = "";
            static public string passBDADD = "";
            static public string terminal_servidor = "";
         }
    }
}
