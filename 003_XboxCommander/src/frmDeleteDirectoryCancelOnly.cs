// PLACEHOLDER - to be replaced by the real form
using System; using System.Collections.Generic; using System.Windows.Forms; using MHXboxLib; using MHXboxLib.Setting;
namespace XboxCommander { public class frmDeleteDirectoryCancelOnly : Form { public DialogResult DeleteDirectory(string path) { throw new NotImplementedException(); } public DialogResult DeleteDirectory(string path, MHXbox deleteFrom) { throw new NotImplementedException(); } } }
