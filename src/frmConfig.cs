using System;
using System.Windows.Forms;

namespace ConfiguradorDalriren
{
    /// <summary>
    /// Ventana del configurador: al mostrarse configura los componentes y se cierra sola.
    /// </summary>
    public partial class frmConfig : Form
    {
        public frmConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Corre en el hilo de la ventana, porque configura puede abrir FrmSeleccionIP como diálogo.
        /// configuraReistalar va después de configura y antes de configuraBDADD, que lee las
        /// credenciales ya encriptadas.
        /// </summary>
        private void frmConfig_Shown(object sender, EventArgs e)
        {
            Application.DoEvents();
            dalrirenConfig config = new dalrirenConfig();
            config.configura();
            if (Program.Globals.Reinstalacion.Equals("1"))
            {
                config.configuraReistalar();
            }
            config.configuraBDADD();
            Close();
        }
    }
}
