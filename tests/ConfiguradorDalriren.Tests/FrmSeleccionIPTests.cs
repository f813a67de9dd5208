/*
 * Fills the IP selection dialog with two entries and a preset text, then picks the second entry
 * and clicks its only button. It checks that the choice lands in the static
 * dalrirenConfig.IPAddressSelected and that the form closes.
 */
using System.Linq;
using System.Windows.Forms;
using ConfiguradorDalriren;
using Xunit;

namespace ConfiguradorDalriren.Tests
{
    public class FrmSeleccionIPTests
    {
        [Fact]
        public void elBotonAceptarDevuelveLaDireccionElegida()
        {
            using (FrmSeleccionIP formulario = new FrmSeleccionIP())
            {
                formulario.mIPClear();
                formulario.mIPADDItem("192.0.2.10");
                formulario.mIPADDItem("198.51.100.20");
                formulario.mIPADDtext("192.0.2.10");
                formulario.Show();

                ComboBox lista = formulario.Controls.OfType<ComboBox>().Single();
                Assert.Equal(2, lista.Items.Count);
                Assert.Equal("192.0.2.10", lista.Text);
                // Setting SelectedIndex changes the combo's Text, which is the value
                // btnAceptar_Click copies.
                lista.SelectedIndex = 1;
                formulario.Controls.OfType<Button>().Single().PerformClick();

                Assert.Equal("198.51.100.20", dalrirenConfig.IPAddressSelected);
                Assert.False(formulario.Visible);
            }
        }
    }
}
