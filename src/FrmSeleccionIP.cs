using System;
using System.Windows.Forms;

namespace ConfiguradorDalriren
{
    /// <summary>
    /// Diálogo para elegir la dirección IP del servidor cuando hay varias. La elección vuelve por
    /// dalrirenConfig.IPAddressSelected.
    /// </summary>
    public partial class FrmSeleccionIP : Form
    {
        public FrmSeleccionIP()
        {
            InitializeComponent();
        }

        public void mIPClear()
        {
            cmbIP.Items.Clear();
        }

        public void mIPADDItem(string ip)
        {
            cmbIP.Items.Add(ip);
        }

        public void mIPADDtext(string ip)
        {
            cmbIP.Text = ip;
        }

        private void btnAceptar_Click(object sender, EventArgs e)
        {
            dalrirenConfig.IPAddressSelected = cmbIP.Text;
            Close();
        }
    }
}
