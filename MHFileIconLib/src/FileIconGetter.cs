/*
 * Looks up a Windows shell icon for a file name from its extension, following the extension's
 * class key in HKEY_CLASSES_ROOT to a DefaultIcon value of the form "path,index", which
 * ExtractIconEx reads into one large and one small handle. Missing keys, values, handles or index
 * fall back to icons taken from Shell32.dll by number. Native handles pass through TakeIcon, which
 * returns managed copies and destroys the handles at once. The public methods get both sizes and
 * dispose the one not returned.
 */
using System;
using System.Collections.Generic;

using System.Runtime.InteropServices;
using System.Drawing;//アイコン取得

namespace MHFileIconLib
{
    public class FileIconGetter
    {
        [DllImport("Shell32.dll")]
        public static extern IntPtr ExtractIcon(Int32 hInst, string FileName, Int32 nIconIndex);

        [DllImport("Shell32", CharSet = CharSet.Auto)]
        internal extern static Int32 ExtractIconEx([MarshalAs(UnmanagedType.LPTStr)] string lpszFile, Int32 nIconIndex, IntPtr[] phIconLarge, IntPtr[] phIconSmall, Int32 nIcons);

        [DllImport("kernel32")]
        public static extern Int32 GetModuleHandle(string lpModuleName);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);


        /// <summary>
        /// Replaces the caller's reference with a fresh fallback icon, so each out-parameter gets
        /// its own instance to dispose.
        /// </summary>
        private static void SetNoIcon(ref Icon icon)
        {
            icon = GetSysIcon(0);
            return;
        }


        private static void GetIconImage(string fileName, ref Icon largeIcon, ref Icon smallIcon)
        {
            // The last dot anywhere in the string is used, so "report.txt" gives dotPos 6 and
            // dotExt ".txt", but a name with no dot uses the fallback.
            int dotPos = fileName.LastIndexOf(".");
            if (dotPos == -1)
            {
                SetNoIcon(ref smallIcon);
                SetNoIcon(ref largeIcon);
                return;
            }

            string dotExt = fileName.Remove(0, dotPos); // 拡張子文字列作成
            // The comparison is case-sensitive, so ".EXE" goes on to the registry lookup.
            if (dotExt == ".exe")
            {
                smallIcon = GetSysIcon(2);// exe型ファイル
                largeIcon = GetSysIcon(2);
                return;
            }

            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(dotExt);
            if (regKey == null)
            {
                SetNoIcon(ref smallIcon);
                SetNoIcon(ref largeIcon);
                return;
            }

            if (regKey.GetValue("") == null)
            {
                SetNoIcon(ref smallIcon);
                SetNoIcon(ref largeIcon);
                return;
            }

            // The extension key's default value names the class key, where DefaultIcon is looked
            // up.
            string filekey = regKey.GetValue("").ToString();
            regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(filekey);
            if (regKey == null)
            {
                SetNoIcon(ref smallIcon);
                SetNoIcon(ref largeIcon);
                return;
            }

            regKey = regKey.OpenSubKey("DefaultIcon");
            if (regKey == null)
            {
                SetNoIcon(ref smallIcon);
                SetNoIcon(ref largeIcon);
                return;
            }

            if (regKey.GetValue("") == null)
            {
                SetNoIcon(ref smallIcon);
                SetNoIcon(ref largeIcon);
                return;
            }

            string icpath = regKey.GetValue("").ToString();//\\xxx.dll,5←xは番号アイコンパス

            string[] icInfo;
            // A value without a comma yields one element and takes the fallback branch; a
            // non-numeric index makes Convert.ToInt32 throw.
            icInfo = icpath.Split(',');
            IntPtr[] largeHandles = new IntPtr[1];
            IntPtr[] smallHandles = new IntPtr[1];


            if (icInfo.Length >= 2)
            {
                ExtractIconEx(icInfo[0], System.Convert.ToInt32(icInfo[1]), largeHandles, smallHandles, 1);
                // A zero handle means nothing was extracted for that size.
                smallIcon = smallHandles[0] != IntPtr.Zero ? TakeIcon(smallHandles[0]) : GetSysIcon(0);
                largeIcon = largeHandles[0] != IntPtr.Zero ? TakeIcon(largeHandles[0]) : GetSysIcon(0);
            }
            else
            {
                smallIcon = GetSysIcon(0);
                largeIcon = GetSysIcon(0);
            }
            return;
        }

        private static Icon GetSysIcon(int icNo)
        {
            // ExtractIcon's handle goes through TakeIcon, so it is freed here.
            return TakeIcon(ExtractIcon(GetModuleHandle(String.Empty), "Shell32.dll", icNo));
        }

        /// <summary>
        /// An icon that owns a copy of the native icon, whose handle is destroyed here.
        /// </summary>
        private static Icon TakeIcon(IntPtr handle)
        {
            // Icon.FromHandle does not own the handle, so the clone must be made before
            // DestroyIcon, or the result would refer to a freed icon.
            Icon icon = (Icon)Icon.FromHandle(handle).Clone();
            DestroyIcon(handle);
            return icon;
        }

        /// <summary>
        /// Both sizes are always looked up; only the large one is returned, and the small one is
        /// disposed.
        /// </summary>
        public static Icon GetLargeIcon(string filename)
        {
            Icon smallIcon = null;
            Icon largeIcon = null;
            GetIconImage(filename, ref largeIcon, ref smallIcon);
            // Every return path of GetIconImage assigns both icons, so neither is null here.
            smallIcon.Dispose();
            return largeIcon;
        }

        /// <summary>
        /// Mirrors GetLargeIcon, returning the small icon and disposing the large one.
        /// </summary>
        public static Icon GetSmallIcon(string filename)
        {
            Icon smallIcon = null;
            Icon largeIcon = null;
            GetIconImage(filename, ref largeIcon, ref smallIcon);
            largeIcon.Dispose();
            return smallIcon;
        }
    }
}
