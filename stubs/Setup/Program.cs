// Stand-in for the maker's installer, setup.exe on the update site, which can't be had. The
// Downloads window fetches and starts it; it installs nothing, says so and ends.
using System;
using System.Windows.Forms;

namespace Setup
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            MessageBox.Show("This stands in for the Radial Menu installer. It installs nothing.", "Setup");
        }
    }
}
