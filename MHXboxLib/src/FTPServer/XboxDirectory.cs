using System.Collections.Generic;

namespace MHXboxLib.FTPServer
{
    /// <summary>
    /// A folder on the Xbox as its listing shows it; Path is absolute and has no trailing "/".
    /// </summary>
    public class XboxDirectory
    {
        public string Name;

        public string Path;

        public List<XboxDirectory> SubDirectories = new List<XboxDirectory>();

        public List<XboxFile> Files = new List<XboxFile>();
    }
}
