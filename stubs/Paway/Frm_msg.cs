// Stand-in for Paway.Windows.Forms' Frm_msg, which no registry serves: show(title, message, int) as a
// modal message dialog. The int is taken as the seconds the dialog stays open before it closes itself.
using System.Drawing;
using System.Windows.Forms;

namespace Paway.Windows.Forms
{
    public class Frm_msg : Form
    {
        public static void show(string title, string message, int seconds)
        {
            using (var dialog = new Frm_msg { Text = title, Width = 360, Height = 160, StartPosition = FormStartPosition.CenterScreen })
            {
                dialog.Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
                var ok = new Button { Text = "确定", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                dialog.Controls.Add(ok);
                dialog.AcceptButton = ok;
                var timer = new Timer { Interval = seconds * 1000, Enabled = seconds > 0 };
                timer.Tick += (s, e) => dialog.Close();
                dialog.ShowDialog();
                timer.Dispose();
            }
        }
    }
}
