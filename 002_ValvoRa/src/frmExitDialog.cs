using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace ValvoRa
{
    /// <summary>
    /// Asked when the main window is closed by its frame: close the program (Yes), keep it running
    /// in the tray (No) or cancel (Cancel).
    /// </summary>
    public partial class frmExitDialog : Form
    {
        public frmExitDialog()
        {
            InitializeComponent();
            readResources();
        }

        private void readResources()
        {
            Assembly assembly = this.GetType().Assembly;
            try
            {
                ResourceManager resources = new ResourceManager("ValvoRa.ValvoRa", assembly);
                this.Text = resources.GetString("frmExitDialogText");
                lblMsg.Text = resources.GetString("frmExitDialogMsg");
                btnClose.Text = resources.GetString("frmExitDialogbtnCloseText");
                btnTray.Text = resources.GetString("frmExitDialogbtnTrayText");
                btnCancel.Text = resources.GetString("frmExitDialogbtnCancelText");
            }
            catch (MissingManifestResourceException ex)
            {
                MessageBox.Show("Fehler beim Auslesen der String-Ressourcen: " + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
