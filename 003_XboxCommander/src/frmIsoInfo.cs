// PLACEHOLDER - to be replaced by the real form
using System; using System.Collections.Generic; using System.Windows.Forms; using MHXboxLib; using MHXboxLib.Setting;
namespace XboxCommander { public class frmIsoInfo : Form { public DialogResult ShowInfo(string isoFile) { throw new NotImplementedException(); } } }
