using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace RadialMenu_C
{
    /// <summary>
    /// The values are the SHGetFileInfo flags for each size.
    /// </summary>
    public enum ShellIconSize
    {
        SmallIcon = 0x1,
        LargeIcon = 0x0
    }

    /// <summary>
    /// The icons that the Windows shell shows for files and folders.
    /// </summary>
    static class IconTools
    {
        private const uint SHGFI_ICON = 0x100;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// The shell's icon of this file or folder, or null when the shell gives none.
        /// </summary>
        public static Icon GetIconForFile(string path, ShellIconSize size)
        {
            return GetIcon(path, (uint)size);
        }

        private static Icon GetIcon(string path, uint flags)
        {
            SHFILEINFO info = new SHFILEINFO();
            SHGetFileInfo(path, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | flags);
            if (info.hIcon == IntPtr.Zero)
            {
                return null;
            }
            // The clone owns its own copy, so the shell's handle can be released at once.
            Icon icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DestroyIcon(info.hIcon);
            return icon;
        }
    }
}
