// Stand-in for IWshRuntimeLibrary, the Windows Script Host's COM library, which Form1 uses to
// follow a .lnk shortcut: only the calls it makes. A shortcut's target is read from the link
// info of the .lnk file: its local base path followed by its common path suffix.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShell
    {
        object CreateShortcut(string PathLink);
    }

    public interface IWshShortcut
    {
        string TargetPath { get; }
    }

    public class WshShellClass : IWshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        private const int HeaderSize = 0x4C;
        private const int HasLinkTargetIDList = 0x1;
        private const int HasLinkInfo = 0x2;
        private const int VolumeIDAndLocalBasePath = 0x1;

        private string targetPath = "";

        /// <summary>
        /// A missing or unreadable file gives an empty target, as a new shortcut has.
        /// </summary>
        public WshShortcut(string pathLink)
        {
            if (!File.Exists(pathLink))
                return;
            byte[] link = File.ReadAllBytes(pathLink);
            try
            {
                int flags = BitConverter.ToInt32(link, 0x14);
                int offset = HeaderSize;
                if ((flags & HasLinkTargetIDList) != 0)
                    offset += 2 + BitConverter.ToUInt16(link, offset);
                if ((flags & HasLinkInfo) == 0 || (BitConverter.ToInt32(link, offset + 8) & VolumeIDAndLocalBasePath) == 0)
                    return;
                targetPath = ReadString(link, offset + BitConverter.ToInt32(link, offset + 16))
                    + ReadString(link, offset + BitConverter.ToInt32(link, offset + 24));
            }
            catch (ArgumentException)
            {
            }
        }

        public string TargetPath
        {
            get { return targetPath; }
        }

        private static string ReadString(byte[] link, int start)
        {
            int end = Array.IndexOf(link, (byte)0, start);
            return Encoding.Default.GetString(link, start, end - start);
        }
    }
}
