/*
 * Runs the About window: its constructor starts a logo animation that pulses forever and shows the
 * assembly version. Its handlers close the window, let the left mouse button drag it, and open
 * hyperlinks outside the window. The update handler compares a remote text file with the assembly
 * version and reports the result through MsgBox dialogs. It opens a Downloads window only when the
 * user confirms.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Net;
using System.Windows.Media.Animation;
using System.Reflection;

namespace RadialMenu_C
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();

            Storyboard storyboard = new Storyboard();

            // create scale transform
            ScaleTransform scale = new ScaleTransform(1.0, 1.0);
            // The centre origin makes the logo grow from its middle. The storyboard reaches this
            // ScaleTransform through RenderTransform, so it must be assigned before Begin.
            imgLogo.RenderTransformOrigin = new Point(0.5, 0.5);
            imgLogo.RenderTransform = scale;

            // Each pass takes 5 s to grow from 1.0 to 1.3, and AutoReverse adds 5 s back to 1.0,
            // so one cycle lasts 10 s.
            DoubleAnimation widthAnimation = new DoubleAnimation();
            widthAnimation.Duration = TimeSpan.FromMilliseconds(5000);
            widthAnimation.From = 1.0;
            widthAnimation.To = 1.3;
            widthAnimation.AutoReverse = true;
            storyboard.Children.Add(widthAnimation);

            // It has the same values as the width animation, so X and Y scale together and the
            // logo keeps its aspect ratio.
            DoubleAnimation heightAnimation = new DoubleAnimation();
            heightAnimation.Duration = TimeSpan.FromMilliseconds(5000);
            heightAnimation.From = 1.0;
            heightAnimation.To = 1.3;
            heightAnimation.AutoReverse = true;
            storyboard.Children.Add(heightAnimation);

            // set target property/object for each animation
            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath("RenderTransform.ScaleX"));
            Storyboard.SetTarget(widthAnimation, imgLogo);

            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath("RenderTransform.ScaleY"));
            Storyboard.SetTarget(heightAnimation, imgLogo);

            storyboard.RepeatBehavior = RepeatBehavior.Forever;

            // These ratios act on the storyboard timeline: the first quarter speeds up and the
            // last quarter slows down, which eases each pulse.
            storyboard.AccelerationRatio = .25;
            storyboard.DecelerationRatio = .25;

            storyboard.Begin();

            // If this exception is raised, the label reads "Version not installed" instead of a
            // number.
            string Version = null;
            try
            {
                Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            catch (System.Deployment.Application.InvalidDeploymentException)
            {
                Version = "not installed";
            }

            lblVersion.Content = "Version " + Version;

        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    string url = "http://updates.example/RadialMenu/download/current_version.txt";
                    string webVersion = wc.DownloadString(url);
                    Version ClientVersion = Assembly.GetExecutingAssembly().GetName().Version;
                    // The strings are compared exactly after trimming. Any difference, even an
                    // older remote version, counts as an available update.
                    if (webVersion.Trim() != ClientVersion.ToString())
                    {
                        MsgBox msg = new MsgBox();
                        // Show returns true when the user picks Yes, and only then is the
                        // Downloads window opened.
                        if (msg.Show("Update available", "An update is available. Do you want to download and install it now?", MsgBox.btnType.btnYesNo))
                        {
                            Downloads dwnld = new Downloads();
                            dwnld.Show();
                        }
                    }
                    else
                    {
                        MsgBox msg = new MsgBox();
                        msg.Show("Info", "Radial Menu is up to date!", MsgBox.btnType.btnOk);
                    }
                }
            }
            catch
            {
                // Any failure in the download, comparison or dialogs ends here. It shows the error
                // and then closes the About window.
                MsgBox msg = new MsgBox();
                msg.Show("Error", "Something went wrong checking for the update. To check for an update you need to have a working internet connection. Please try again. If it still fails please leave a message on the forum.", MsgBox.btnType.btnOk);
                this.Close();
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // This opens the link's absolute URI with the system's default handler. Setting
            // Handled stops the window from navigating to it itself.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo((e.Uri).AbsoluteUri));
            e.Handled = true;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button starts DragMove, which lets the user move the window by
            // pressing anywhere on it.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        /// <summary>
        /// This closes the window just as btnOk_Click does.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
