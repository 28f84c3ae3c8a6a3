// PLACEHOLDER - to be replaced by the real form
using System; using System.Collections.Generic; using System.Windows.Forms; using MHXboxLib; using MHXboxLib.Setting;
namespace XboxCommander { public class frmExtractIsoProgress : Form { public DialogResult ExtractISO(string isoFile, string outputFolder) { throw new NotImplementedException(); } public DialogResult ExtractISO(string isoFile, string xboxFolder, string gameFolder, MHFtp.FTPClient ftp, bool boostMode) { throw new NotImplementedException(); } } }
