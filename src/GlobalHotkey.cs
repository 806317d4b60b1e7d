using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace RadialMenu_C
{
    /// <summary>
    /// The system-wide hotkey that MainWindow.SetGlobalHotkey registers, and the window source
    /// whose hook receives its WM_HOTKEY messages.
    /// </summary>
    static class GlobalHotkey
    {
        public static HwndSource source;

        [DllImport("user32.dll")]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
