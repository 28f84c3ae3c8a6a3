// PLACEHOLDER - to be replaced by the real form
using System; using System.Collections.Generic; using System.Windows.Forms; using MHXboxLib; using MHXboxLib.Setting;
namespace XboxCommander { public class frmSelectXboxSettingToEdit : Form { public string Question { get; set; } public int SelectedID { get; set; } public string SelectedIP { get; set; } public DialogResult SelectXboxSetting(List<XboxFTPSetting> settings, int[] busyIDs) { throw new NotImplementedException(); } } }
