// Stand-in for DevExpress.XtraEditors (commercial UI suite, not served): XtraForm is a plain
// Windows Forms form and XtraMessageBox hands on to MessageBox.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }
    }
}
