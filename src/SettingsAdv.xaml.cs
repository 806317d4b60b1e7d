/*
 * A borderless settings dialog that loads the saved user settings into checkboxes, sliders, radio
 * buttons, combo boxes and a hotkey box when it is built, and writes them back when OK is clicked.
 * While it is open, the slider handlers push height, width and item count straight into the owning
 * MainWindow, so the menu shows each change before anything is saved. The link flag ties the width
 * and height sliders together. On OK the settings are saved, then the owner gets its topmost
 * state, a menu rebuild only if the icon size changed, its theme and its global hotkey. Key events
 * in the hotkey box record the released key's virtual-key code and name for the save.
 */
using Infragistics.Controls.Editors;
using System;
using System.Runtime.InteropServices;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace RadialMenu_C
{
    public partial class SettingsAdv : Window
    {
        /// <summary>
        /// When true, the width and height sliders follow each other. It is set from LinkSize in
        /// the constructor, toggled by the two link buttons and written back to LinkSize on OK.
        /// </summary>
        bool bLink = true;
        /// <summary>
        /// Icon size as loaded when the dialog opened. OK compares it with the new setting to
        /// decide whether the menu must be rebuilt. It stays empty when the stored value is none of
        /// the three known sizes.
        /// </summary>
        string _iconsize = "";
        string _hotkeycode = "";
        /// <summary>
        /// Name of the last released key, written into the hotkey box.
        /// </summary>
        string _hotkeychar = "";
        ResourceDictionary _Icon16Dictionary = new ResourceDictionary();

        [DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
        private static extern int MapVirtualKey(uint uCode, uint uMapType);

        public SettingsAdv()
        {
            // InitializeComponent must run first, because it creates the controls that the rest of
            // the constructor fills in.
            InitializeComponent();

            chkTop.IsChecked = RadialMenu_C.Properties.Settings.Default.TopMost;
            chkMinimized.IsChecked = RadialMenu_C.Properties.Settings.Default.Minimized;
            chkClose.IsChecked = RadialMenu_C.Properties.Settings.Default.CloseOnItemStart;
            chkCloseOutside.IsChecked = RadialMenu_C.Properties.Settings.Default.CloseOnOutside;

            cmbHotkey.Items.Add("ALT");
            cmbHotkey.Items.Add("CTRL");
            cmbHotkey.Items.Add("SHIFT");
            cmbHotkey.Items.Add("WIN");
            // Items are plain strings, so this selects the matching modifier name. If the stored
            // value is not one of the four, nothing is selected and OK leaves GlobalHotKeyOne
            // unchanged.
            cmbHotkey.SelectedValue = RadialMenu_C.Properties.Settings.Default.GlobalHotKeyOne;

            txtHotkey.Text = RadialMenu_C.Properties.Settings.Default.GlobalHotKeyTwoChar;

            
            chkSnap.IsChecked = RadialMenu_C.Properties.Settings.Default.SnapToCursor;

            // The Link button is shown while linked, and clicking it unlinks. The Unlink button
            // works the other way round.
            if (RadialMenu_C.Properties.Settings.Default.LinkSize)
            {
                bLink = true;
                btnLink.Visibility = Visibility.Visible;
                btnUnlink.Visibility = Visibility.Collapsed;
            }
            else
            {
                bLink = false;
                btnLink.Visibility = Visibility.Collapsed;
                btnUnlink.Visibility = Visibility.Visible;
            }

            slHeight.Value = RadialMenu_C.Properties.Settings.Default.Height;
            slWidth.Value = RadialMenu_C.Properties.Settings.Default.Width;
            slItemCount.Value = RadialMenu_C.Properties.Settings.Default.ItemCount;

            // The three checks test distinct values, so at most one branch runs. If none matches,
            // no radio button is checked.
            if (RadialMenu_C.Properties.Settings.Default.IconSize == "auto")
            {
                optAuto.IsChecked = true;
                optLarge.IsChecked = false;
                optSmall.IsChecked = false;
                _iconsize = "auto";
            }
            if (RadialMenu_C.Properties.Settings.Default.IconSize == "small")
            {
                optAuto.IsChecked = false;
                optLarge.IsChecked = false;
                optSmall.IsChecked = true;
                _iconsize = "small";
            }
            if (RadialMenu_C.Properties.Settings.Default.IconSize == "large")
            {
                optAuto.IsChecked = false;
                optLarge.IsChecked = true;
                optSmall.IsChecked = false;
                _iconsize = "large";
            }

            // Each row pairs a display text with the theme key that is stored in the Theme
            // setting.
            DataTable dt = new DataTable("myTable");
            dt.Columns.Add("description");
            dt.Columns.Add("value");

            DataSet ds = new DataSet("myDataset");
            ds.Tables.Add(dt);
            dt.Rows.Add("Default theme", "igtheme");
            dt.Rows.Add("Metro dark theme", "metrodarktheme");
            dt.Rows.Add("Metro theme", "metrotheme");
            dt.Rows.Add("Office 2010 blue theme", "office2010bluetheme");
            dt.Rows.Add("Office 2013 standard theme", "office2013theme");
            dt.Rows.Add("Office 2013 red theme", "office2013red");
            dt.Rows.Add("Royal dark blue theme", "royaldarkbluetheme");
            dt.Rows.Add("Royal dark red theme", "royaldarkredtheme");
            dt.Rows.Add("Royal dark theme", "royaldarktheme");
            dt.Rows.Add("Royal light theme", "royallighttheme");
            dt.Rows.Add("Office 2010 green theme", "office2010green");
            dt.Rows.Add("Office 2010 grey theme", "office2010grey");
            dt.Rows.Add("Red & Brown theme", "ig_redbrown");
            dt.Rows.Add("Purple theme", "ig_purple");
            dt.Rows.Add("Clear Red theme", "ig_red");
            dt.Rows.Add("Autumn theme", "ig_autumn");
            dt.Rows.Add("Clear Blue theme", "ig_blue");
            // With value as the primary key, a duplicate theme key in the rows above would throw
            // here.
            dt.PrimaryKey = new DataColumn[] { dt.Columns["value"] };

            cmbTheme.ItemsSource = ds.Tables[0].DefaultView;
            // DataView.Find searches on the sort column, so the view is sorted by value first. The
            // stored theme is lowercased because every key is lowercase; for example "MetroTheme"
            // becomes "metrotheme" and finds its row. Find returns -1 on no match, which leaves no
            // theme selected, so OK keeps the old Theme.
            ds.Tables[0].DefaultView.Sort = "value";
            int ix = ds.Tables[0].DefaultView.Find(RadialMenu_C.Properties.Settings.Default.Theme.ToLower());
            if (ix != -1)
            {
                DataRowView foundRow = ds.Tables[0].DefaultView[ix];
                cmbTheme.SelectedValue = foundRow["value"];
            }
            // The sort is switched back so the list displays alphabetically by description. The
            // selection is made by value, so the changed order does not affect it.
            ds.Tables[0].DefaultView.Sort = "description";
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            RadialMenu_C.Properties.Settings.Default.TopMost = chkTop.IsChecked.Value;
            RadialMenu_C.Properties.Settings.Default.Minimized = chkMinimized.IsChecked.Value;
            RadialMenu_C.Properties.Settings.Default.CloseOnItemStart = chkClose.IsChecked.Value;
            RadialMenu_C.Properties.Settings.Default.CloseOnOutside = chkCloseOutside.IsChecked.Value;
            RadialMenu_C.Properties.Settings.Default.SnapToCursor = chkSnap.IsChecked.Value;

            RadialMenu_C.Properties.Settings.Default.Height = slHeight.Value;
            RadialMenu_C.Properties.Settings.Default.Width = slWidth.Value;

            // LinkSize simply mirrors the current link state.
            if (bLink)
            {
                RadialMenu_C.Properties.Settings.Default.LinkSize = true;
            }
            else
            {
                RadialMenu_C.Properties.Settings.Default.LinkSize = false;
            }

            // Convert.ToInt16 rounds the slider's double to the nearest whole number, for example
            // 7.6 becomes 8.
            RadialMenu_C.Properties.Settings.Default.ItemCount = Convert.ToInt16(slItemCount.Value);

            // If no radio button is checked, IconSize keeps its previous value.
            if (optSmall.IsChecked == true)
            {
                RadialMenu_C.Properties.Settings.Default.IconSize = "small";
            }
            if (optLarge.IsChecked == true)
            {
                RadialMenu_C.Properties.Settings.Default.IconSize = "large";
            }
            if (optAuto.IsChecked == true)
            {
                RadialMenu_C.Properties.Settings.Default.IconSize = "auto";
            }
            
            if (cmbTheme.SelectedIndex != -1)
            {
                RadialMenu_C.Properties.Settings.Default.Theme = cmbTheme.SelectedValue.ToString();
            }

            if (cmbHotkey.SelectedIndex != -1)
            {
                RadialMenu_C.Properties.Settings.Default.GlobalHotKeyOne = cmbHotkey.SelectedValue.ToString();
            }
            // _hotkeycode is only filled when a key is released in the hotkey box during this session.
            // Otherwise the stored GlobalHotKeyTwo is kept. It holds the virtual-key code as a
            // decimal string, for example "65".
            if (_hotkeycode != "")
            {
                RadialMenu_C.Properties.Settings.Default.GlobalHotKeyTwo = _hotkeycode;
            }
            // The displayed key name is saved every time, even when no new key was captured.
            RadialMenu_C.Properties.Settings.Default.GlobalHotKeyTwoChar = txtHotkey.Text;

            RadialMenu_C.Properties.Settings.Default.SnapToCursor = chkSnap.IsChecked.Value;

            RadialMenu_C.Properties.Settings.Default.Save();

            // The owner calls come after Save, so Settings.Default already holds the new values
            // when they run.
            MainWindow _w = this.Owner as MainWindow;

            _w.Topmost = RadialMenu_C.Properties.Settings.Default.TopMost;
            // The menu is rebuilt only when the icon size differs from the one loaded at open.
            // Other changes reach the owner through the calls below.
            if (_iconsize != RadialMenu_C.Properties.Settings.Default.IconSize)
            {
                _w.BuildMenu();
            }
            _w.SetTheme();
            _w.SetGlobalHotkey();
            this.Close();           
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Next lets initiate a window drag. This will allow us to drag the window around without having a border and title bar.
                this.DragMove();
            }
        }
        /// <summary>
        /// Unlinks the sliders. Their current values are kept; they just stop following each other.
        /// </summary>
        private void btnLink_Click(object sender, RoutedEventArgs e)
        {
            bLink = false;
            btnLink.Visibility = Visibility.Collapsed;
            btnUnlink.Visibility = Visibility.Visible;
        }
        private void btnUnlink_Click(object sender, RoutedEventArgs e)
        {
            bLink = true;
            btnLink.Visibility = Visibility.Visible;
            btnUnlink.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Resizes the owner live. When linked, it copies the height to the width slider. The
        /// "####" format rounds and drops leading zeros, for example 250.6 shows as "251".
        /// </summary>
        private void slHeight_ValueChanged(object sender, ThumbValueChangedEventArgs<double> e)
        {
            MainWindow _w = this.Owner as MainWindow;
            if (_w != null)
            {
                _w.RadialHeight = slHeight.Value;
            }
            if (bLink)
            {
                slWidth.Value = slHeight.Value;
            }
            lblHeightValue.Content = slHeight.Value.ToString("####");
        }

        /// <summary>
        /// The counterpart of the height handler, with the roles of the two sliders swapped.
        /// </summary>
        private void slWidth_ValueChanged(object sender, ThumbValueChangedEventArgs<double> e)
        {
            MainWindow _w = this.Owner as MainWindow;
            if (_w != null)
            {
                _w.RadialWidth = slWidth.Value;
            }
            if (bLink)
            {
                slHeight.Value = slWidth.Value;
            }
            lblWidthValue.Content = slWidth.Value.ToString("####");
        }
        /// <summary>
        /// Applies the rounded count live as the owner menu's minimum wedge count.
        /// </summary>
        private void slItemCount_ThumbValueChanged(object sender, ThumbValueChangedEventArgs<double> e)
        {
            MainWindow _w = this.Owner as MainWindow;
            if (_w != null)
            {
                _w.rMenu.MinWedgeCount = Convert.ToInt16(slItemCount.Value);
            }
            lblItemCountValue.Content = slItemCount.Value.ToString("####");
        }
        /// <summary>
        /// Shows the theme preview as a modal dialog, so this window waits until it closes.
        /// </summary>
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            ThemePreview _t = new ThemePreview();
            _t.ShowDialog();
        }
        /// <summary>
        /// Closes without saving. Size and item-count changes already pushed to the owner are not
        /// reverted here.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Clears the box on key press so that the key-up handler can write the key name into it.
        /// </summary>
        private void txtHotkey_Keydown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            txtHotkey.Text = "";
        }
        /// <summary>
        /// KeyInterop.VirtualKeyFromKey maps the WPF key to its Win32 virtual-key code, for example
        /// Key.A gives 65, which is stored as the string "65". The name is written only when the
        /// box is still empty, so any text already in it after the press is kept.
        /// </summary>
        private void txtHotkey_Keyup(object sender, System.Windows.Input.KeyEventArgs e)
        {
            int virtualKey = KeyInterop.VirtualKeyFromKey(e.Key);
            _hotkeycode = virtualKey.ToString();
            _hotkeychar = e.Key.ToString();
            if (txtHotkey.Text == "")
            {
                txtHotkey.Text = _hotkeychar;
            }
        }
    }
}
