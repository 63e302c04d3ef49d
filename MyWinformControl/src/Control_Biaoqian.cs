/*
 * A UserControl filled by one label that does not size itself, whose text is read and written
 * through Str_name.
 */
using System.Windows.Forms;

namespace MyWinformControl
{
    /// <summary>
    /// A label control: lab shows Str_name.
    /// </summary>
    public class Control_Biaoqian : UserControl
    {
        public Label lab;

        public Control_Biaoqian()
        {
            lab = new Label { Dock = DockStyle.Fill, AutoSize = false };
            Controls.Add(lab);
        }

        public string Str_name
        {
            get { return lab.Text; }
            set { lab.Text = value; }
        }
    }
}
