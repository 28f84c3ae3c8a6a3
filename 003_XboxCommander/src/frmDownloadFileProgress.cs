// PLACEHOLDER - to be replaced by the real form
using System; using System.Collections.Generic; using System.Windows.Forms; using MHXboxLib; using MHXboxLib.Setting;
namespace XboxCommander { public class frmDownloadFileProgress : Form { public DialogResult DownloadFile(string remotePath, MHXbox downloadFrom, string localFile) { throw new NotImplementedException(); } } }
