using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;

namespace RadialMenu_C
{
    /// <summary>
    /// Downloads the installer of the update that About offered into the temp folder, starts it
    /// and closes.
    /// </summary>
    public partial class Downloads : Window
    {
        private readonly string _setupPath = Path.Combine(Path.GetTempPath(), "setup.exe");

        public Downloads()
        {
            InitializeComponent();

            WebClient wc = new WebClient();
            wc.DownloadProgressChanged += (sender, e) => prgDownload.Value = e.ProgressPercentage;
            wc.DownloadFileCompleted += Wc_DownloadFileCompleted;
            // The installer lies in the same download folder as current_version.txt.
            wc.DownloadFileAsync(new Uri("http://updates.example/RadialMenu/download/setup.exe"), _setupPath);
        }

        private void Wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            if (e.Error != null)
            {
                MsgBox msg = new MsgBox();
                msg.Show("Error", "Something went wrong downloading the update. To download the update you need to have a working internet connection. Please try again. If it still fails please leave a message on the forum.", MsgBox.btnType.btnOk);
            }
            else
            {
                Process.Start(_setupPath);
            }
            this.Close();
        }
    }
}
