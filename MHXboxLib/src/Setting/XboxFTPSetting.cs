using System;

namespace MHXboxLib.Setting
{
    /// <summary>
    /// One saved Xbox address with its login, kept in the connection list.
    /// </summary>
    [Serializable]
    public class XboxFTPSetting
    {
        public int ID;

        public string IP;

        public string DNSName;

        public int PortNumber;

        public string UserName;

        public string Password;
    }
}
