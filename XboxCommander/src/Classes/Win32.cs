/*
 * Declares the shell call that fills an SHFILEINFO with a file's icon and names, and the call that
 * frees an icon handle. A caller passes the flags below and the struct's size, and must call
 * DestroyIcon on each hIcon it gets back.
 */
using System;
using System.Runtime.InteropServices;

namespace XboxCommander.Classes
{
    /// <summary>
    /// The two strings are fixed-length buffers inside the struct, so cbSizeFileInfo must be
    /// Marshal.SizeOf of this struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }

    /// <summary>
    /// The shell call that gives a file's icon, and the call that destroys that icon's handle.
    /// </summary>
    public class Win32
    {
        /// <summary>
        /// SHGFI_ICON asks for hIcon; OR-ing in SHGFI_SMALLICON makes it the small icon.
        /// </summary>
        public const uint SHGFI_ICON = 0x100;
        public const uint SHGFI_SMALLICON = 0x1;

        [DllImport("Shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);
    }
}
