/*
 * Shows a theme preview window whose only code-behind action is closing itself when its OK button
 * is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using Infragistics.Controls.Menus;

namespace RadialMenu_C
{
    /// <summary>
    /// Interaction logic for ThemePreview.xaml
    /// </summary>
    public partial class ThemePreview : System.Windows.Window
    {
        public ThemePreview()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


    }
}
