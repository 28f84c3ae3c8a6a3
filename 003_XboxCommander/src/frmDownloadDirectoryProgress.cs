// PLACEHOLDER - to be replaced by the real form
using System; using System.Collections.Generic; using System.Windows.Forms; using MHXboxLib; using MHXboxLib.Setting;
namespace XboxCommander { public class frmDownloadDirectoryProgress : Form { public DialogResult DownloadDirectory(string remotePath, MHXbox downloadFrom, string localParentFolder) { throw new NotImplementedException(); } } }
