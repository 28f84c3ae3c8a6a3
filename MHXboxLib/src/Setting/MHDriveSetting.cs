namespace MHXboxLib.Setting
{
    /// <summary>
    /// A local drive as listed: its System.IO.DriveType as a number (-1 for removable drives
    /// other than A:) and its name.
    /// </summary>
    public class MHDriveSetting
    {
        public int DriveType;

        public string DriveName;
    }
}
