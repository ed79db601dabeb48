using System.Windows.Forms;

namespace FENROREX.Fiskalizator
{
    /// <summary>
    /// The program's window: the edition's icon, centred on its owner.
    /// </summary>
    public class FiskalizatorForm : Form
    {
        public FiskalizatorForm()
        {
            this.Icon = ApplicationType.AppIcon;
            this.StartPosition = FormStartPosition.CenterParent;
        }
    }
}
