// PLACEHOLDER - to be replaced by the real form
using System; using System.Collections.Generic; using System.Windows.Forms; using MHXboxLib; using MHXboxLib.Setting;
namespace XboxCommander { public class frmInput : Form { public string Input { get; set; } public string Question { get; set; } public string QuestionTitle { get; set; } public string Title { get; set; } } }
