using System;
using System.IO;

namespace XboxCommander.Classes
{
    /// <summary>
    /// Where the program keeps its settings: a folder under the user's local application data.
    /// </summary>
    public class Functions
    {
        public static string LocalApplicationDataFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "XboxCommander"); }
        }

        /// <summary>
        /// The options, as XML.
        /// </summary>
        public static string FullSettingsFilePath
        {
            get { return Path.Combine(LocalApplicationDataFolder, "Settings.xml"); }
        }

        /// <summary>
        /// The list of Xbox connections, binary serialised with its logins encrypted.
        /// </summary>
        public static string FullFtpSettingsFilePath
        {
            get { return Path.Combine(LocalApplicationDataFolder, "XboxSettings.dat"); }
        }
    }
}
