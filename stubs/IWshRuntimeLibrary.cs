// Stand-in for the Windows Script Host interop (IWshRuntimeLibrary), which no package registry
// serves. Only what MainWindow's drop of a .lnk file calls: the shortcut's target is read from the
// .lnk file itself, from the local base path in its LinkInfo.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    public class WshShortcut
    {
        public WshShortcut(string pathLink)
        {
            byte[] data = File.ReadAllBytes(pathLink);
            int linkFlags = BitConverter.ToInt32(data, 0x14);
            // The header is 0x4C bytes; a target ID list, when the flags hold one, follows it
            // with its size in the first two bytes.
            int offset = 0x4C;
            if ((linkFlags & 0x1) != 0)
            {
                offset += 2 + BitConverter.ToUInt16(data, offset);
            }
            // LinkInfo: its flags at +8 say whether a local base path is there, and +16 holds the
            // offset of that null-terminated string.
            if ((linkFlags & 0x2) != 0 && (BitConverter.ToInt32(data, offset + 8) & 0x1) != 0)
            {
                int start = offset + BitConverter.ToInt32(data, offset + 16);
                int end = Array.IndexOf(data, (byte)0, start);
                TargetPath = Encoding.Default.GetString(data, start, end - start);
            }
        }

        public string TargetPath { get; } = "";
    }
}
