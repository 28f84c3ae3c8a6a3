using System.Windows.Forms;

namespace XboxCommander
{
    /// <summary>
    /// Message boxes that belong to the form they are shown for.
    /// </summary>
    public class MessageBoxEx
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}
