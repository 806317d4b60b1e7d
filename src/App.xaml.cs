using System;
using System.IO;
using System.Windows;

namespace RadialMenu_C
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// clsData reads the menu from the user's AppData, so on the first start the empty menu
        /// shipped beside the exe is copied there.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            string strPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Radial menu\\";
            if (!File.Exists(strPath + "rmenu_data.xml"))
            {
                Directory.CreateDirectory(strPath);
                File.Copy(AppDomain.CurrentDomain.BaseDirectory + "rmenu_data.xml", strPath + "rmenu_data.xml");
            }
            base.OnStartup(e);
        }
    }
}
