// Stand-in for the licence service's request dialog (not in this repository): a plain dialog
// that says where a licence is requested and closes.
using System.Windows.Forms;

namespace GeneralCertify
{
    public class F_Request : Form
    {
        public F_Request()
        {
            Text = "Licence request";
            var message = new Label
            {
                Dock = DockStyle.Fill,
                Text = "Ask your supplier to extend the licence subscription of this machine."
            };
            var close = new Button { Dock = DockStyle.Bottom, Text = "OK", DialogResult = DialogResult.OK };
            Controls.Add(message);
            Controls.Add(close);
            AcceptButton = close;
        }
    }
}
