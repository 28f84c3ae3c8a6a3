using System;

namespace MHXboxLib.FTPServer
{
    /// <summary>
    /// A file on the Xbox as its listing shows it. Extension keeps its dot, as FileInfo's does.
    /// </summary>
    public class XboxFile
    {
        public string Name;

        public string Extension;

        public string Path;

        public long Size;

        public DateTime ModifiedDate;
    }
}
