// PLACEHOLDER - to be replaced by the real form
using System; using System.Collections.Generic; using System.Windows.Forms; using MHXboxLib; using MHXboxLib.Setting;
namespace XboxCommander { public class frmXboxSettings : Form { public string IPAddress { get; set; } public int PortNumber { get; set; } public string UserName { get; set; } public string Password { get; set; } } }
