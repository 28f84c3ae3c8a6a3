// PLACEHOLDER - to be replaced by the real form
using System; using System.Collections.Generic; using System.Windows.Forms; using MHXboxLib; using MHXboxLib.Setting;
namespace XboxCommander { public class frmSettings : Form { public DialogResult Show(MHSettings settings) { throw new NotImplementedException(); } } }
