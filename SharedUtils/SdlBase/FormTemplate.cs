using System.Windows.Forms;

namespace SdlBase
{
    /// <summary>
    /// The base of the report windows: a report panel that fills the window above a status strip.
    /// </summary>
    public class FormTemplate : Form
    {
        protected Panel _reportPanel1;
        protected StatusStrip _statusStrip;

        public FormTemplate()
        {
            _reportPanel1 = new Panel();
            _statusStrip = new StatusStrip();
            _reportPanel1.Name = "_reportPanel1";
            _reportPanel1.Dock = DockStyle.Fill;
            _statusStrip.Name = "_statusStrip";
            Controls.Add(_reportPanel1);
            Controls.Add(_statusStrip);
        }
    }
}
