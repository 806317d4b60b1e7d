using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace SendKeyStrokes
{
    /// <summary>
    /// Sends a macro item's keys to the window it names.
    /// </summary>
    public static class clsSendKeyStrokes
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Finds the open window whose title contains windowTitle. When there is none and url is
        /// set, url is started and its window waited for, at most 10 seconds. That window is
        /// brought to the front and gets the macro in SendKeys codes. With no window, nothing is
        /// sent.
        /// </summary>
        public static void SendKeyStroke(string windowTitle, string url, string macro)
        {
            IntPtr hWnd = FindWindow(windowTitle);
            if (hWnd == IntPtr.Zero && url != "")
            {
                Process process = Process.Start(url);
                for (int i = 0; i < 50 && hWnd == IntPtr.Zero; i++)
                {
                    Thread.Sleep(200);
                    hWnd = FindWindow(windowTitle);
                    if (hWnd == IntPtr.Zero && process != null && !process.HasExited)
                    {
                        process.Refresh();
                        hWnd = process.MainWindowHandle;
                    }
                }
            }
            if (hWnd == IntPtr.Zero)
            {
                return;
            }
            SetForegroundWindow(hWnd);
            SendKeys.SendWait(macro);
        }

        /// <summary>
        /// The main window of the first process whose window title contains windowTitle. An empty
        /// title finds none.
        /// </summary>
        private static IntPtr FindWindow(string windowTitle)
        {
            if (windowTitle == "")
            {
                return IntPtr.Zero;
            }
            Process process = Process.GetProcesses().FirstOrDefault(p => p.MainWindowHandle != IntPtr.Zero && p.MainWindowTitle.Contains(windowTitle));
            return process == null ? IntPtr.Zero : process.MainWindowHandle;
        }
    }
}
