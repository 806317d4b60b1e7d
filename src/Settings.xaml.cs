/*
 * Loads the persisted application settings into the window's checkboxes, sliders, icon-size radio
 * buttons and theme combo box, then writes them back and saves them when OK is clicked. While the
 * window is open, the slider handlers push height, width and wedge count straight to the owning
 * MainWindow, and the link state keeps height and width equal. On OK, after saving, the owner's
 * Topmost flag and theme are refreshed, and its menu is rebuilt only if the icon size changed. The
 * OK handler expects Owner to be a MainWindow.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input; 
using System.Windows.Controls;

using Microsoft.Win32; 

namespace RadialMenu_C
{
  public partial class Settings : Window
  {
    /// <summary>
    /// True while the height and width sliders are linked; the visible button (btnLink when linked,
    /// btnUnlink when not) shows this state.
    /// </summary>
    private bool bLink = true;
    /// <summary>
    /// Icon size as loaded, compared on OK to decide whether to rebuild the menu; it stays empty if
    /// the stored value is none of the three known sizes, so any saved size then counts as a
    /// change.
    /// </summary>
    private string _iconsize = "";
    public Settings()
    {
      InitializeComponent();
      chkTop.IsChecked = Properties.Settings.Default.TopMost;
      chkMinimized.IsChecked = Properties.Settings.Default.Minimized;
      chkClose.IsChecked = Properties.Settings.Default.CloseOnItemStart;
      chkCloseOutside.IsChecked = Properties.Settings.Default.CloseOnOutside;
      if (Properties.Settings.Default.LinkSize == true)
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
      slHeight.Value = Properties.Settings.Default.Height;
      slWidth.Value = Properties.Settings.Default.Width;
      slItemCount.Value = Properties.Settings.Default.ItemCount;
      // At most one of these three checks matches; if none does, the code checks no radio button.
      if (Properties.Settings.Default.IconSize == "auto")
      { 
        optAuto.IsChecked = true;
        optLarge.IsChecked = false;
        optSmall.IsChecked = false;
        _iconsize = "auto";
      }
      if (Properties.Settings.Default.IconSize == "small")
      { 
        optAuto.IsChecked = false;
        optLarge.IsChecked = false;
        optSmall.IsChecked = true;
        _iconsize = "small";
      }
      if (Properties.Settings.Default.IconSize == "large")
      { 
        optAuto.IsChecked = false;
        optLarge.IsChecked = true;
        optSmall.IsChecked = false;
        _iconsize = "large";
      }
      // Each row pairs a display description with the value string that is stored in the Theme
      // setting.
      DataTable themeTable = new DataTable("myTable"); 
      themeTable.Columns.Add("description"); 
      themeTable.Columns.Add("value"); 
       
      DataSet ds = new DataSet("myDataset"); 
      ds.Tables.Add(themeTable);      
      themeTable.Rows.Add("Default theme", "igtheme");
      themeTable.Rows.Add("Metro dark theme", "metrodarktheme");
      themeTable.Rows.Add("Metro theme", "metrotheme");
      themeTable.Rows.Add("Office 2010 blue theme", "office2010bluetheme");
      themeTable.Rows.Add("Office 2013 standard theme", "office2013theme");
      themeTable.Rows.Add("Office 2013 red theme", "office2013red");
      themeTable.Rows.Add("Royal dark blue theme", "royaldarkbluetheme");
      themeTable.Rows.Add("Royal dark red theme", "royaldarkredtheme");
      themeTable.Rows.Add("Royal dark theme", "royaldarktheme");
      themeTable.Rows.Add("Royal light theme", "royallighttheme");
      themeTable.Rows.Add("Office 2010 green theme", "office2010green");
      themeTable.Rows.Add("Office 2010 grey theme", "office2010grey");
      themeTable.Rows.Add("Red & Brown theme", "ig_redbrown");
      themeTable.Rows.Add("Purple theme", "ig_purple");
      themeTable.Rows.Add("Clear Red theme", "ig_red");
      themeTable.Rows.Add("Autumn theme", "ig_autumn");
      themeTable.Rows.Add("Clear Blue theme", "ig_blue");
      // Making value the key means a duplicate value row added later would throw.
      themeTable.PrimaryKey = new DataColumn[] { themeTable.Columns["value"] }; 
      cmbTheme.ItemsSource = ds.Tables[0].DefaultView; 
      // DataView.Find searches the sort column, so the view is sorted by value to look up the
      // stored theme, which is lowercased first to match the lowercase keys.
      ds.Tables[0].DefaultView.Sort = "value"; 
      // Find returns -1 when the stored theme is not in the table, and the combo box is then left
      // without a selection.
      int find = ds.Tables[0].DefaultView.Find(Properties.Settings.Default.Theme.ToLower()); 
      if (find != -1) 
      { 
        DataRowView row = ds.Tables[0].DefaultView[find]; 
        cmbTheme.SelectedValue = row["value"];
      }
      // The view is re-sorted by description so that the list appears alphabetically by display
      // name.
      ds.Tables[0].DefaultView.Sort = "description";       
    } 
    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
      Properties.Settings.Default.TopMost = chkTop.IsChecked.Value;
      Properties.Settings.Default.Minimized = chkMinimized.IsChecked.Value;
      Properties.Settings.Default.CloseOnItemStart = chkClose.IsChecked.Value;
      Properties.Settings.Default.CloseOnOutside = chkCloseOutside.IsChecked.Value;
      Properties.Settings.Default.Height = slHeight.Value;
      Properties.Settings.Default.Width = slWidth.Value; 
      if (bLink == true){ Properties.Settings.Default.LinkSize = true; }
      else{ Properties.Settings.Default.LinkSize = false; }
      // Convert.ToInt16 rounds to the nearest even number on halves, so 6.5 becomes 6 and 7.5
      // becomes 8.
      Properties.Settings.Default.ItemCount = Convert.ToInt16(slItemCount.Value); 
      // If no option is checked, IconSize keeps its old value; if more than one is checked, the
      // later assignment wins, in the order small, large, auto.
      if (optSmall.IsChecked == true){ Properties.Settings.Default.IconSize = "small"; } 
      if (optLarge.IsChecked == true){ Properties.Settings.Default.IconSize = "large"; } 
      if (optAuto.IsChecked == true){ Properties.Settings.Default.IconSize = "auto"; } 
      // With nothing selected, the previously stored theme is kept.
      if (cmbTheme.SelectedIndex != -1) 
      { 
        Properties.Settings.Default.Theme = cmbTheme.SelectedValue.ToString(); 
      }      
      Properties.Settings.Default.Save();
      MainWindow main = this.Owner as MainWindow;
      main.Topmost = Properties.Settings.Default.TopMost;
      // Size and wedge count were already applied live by the slider handlers, so only an
      // icon-size change needs a rebuild.
      if (_iconsize != Properties.Settings.Default.IconSize){main.BuildMenu();} 
      main.SetTheme();
      this.Close(); 
    }
    /// <summary>
    /// Pressing the left button anywhere on the window starts a drag that moves the window.
    /// </summary>
    private void Window_MouseDown(object sender, MouseButtonEventArgs e) { if (e.ChangedButton == MouseButton.Left) DragMove(); }
    /// <summary>
    /// Clicking the linked-state button unlinks the sliders and swaps which button is shown;
    /// btnUnlink_Click reverses this.
    /// </summary>
    private void btnLink_Click(object sender, RoutedEventArgs e){bLink = false; btnLink.Visibility = Visibility.Collapsed; btnUnlink.Visibility = Visibility.Visible;}
    private void btnUnlink_Click(object sender, RoutedEventArgs e) { bLink = true; btnLink.Visibility = Visibility.Visible; btnUnlink.Visibility = Visibility.Collapsed; }
    private void slHeight_ValueChanged(object sender, Infragistics.Controls.Editors.ThumbValueChangedEventArgs<double> e)
    {
      // Owner is not yet set while the constructor assigns the slider values, so main is null then
      // and nothing is pushed.
      MainWindow main = this.Owner as MainWindow;
      if (main != null)
      {
        main.RadialHeight = slHeight.Value;
      }
      // When linked, setting width also runs slWidth_ValueChanged, which resizes the menu's width
      // and writes the same value back to height.
      if (this.bLink) { slWidth.Value = slHeight.Value; } 
      // The "####" format rounds to whole numbers, so 250.6 shows as "251", and it shows nothing
      // at all for 0.
      lblHeightValue.Content = slHeight.Value.ToString("####");
    }
    private void slWidth_ValueChanged(object sender, Infragistics.Controls.Editors.ThumbValueChangedEventArgs<double> e)
    {
      MainWindow main = this.Owner as MainWindow;
      if (main != null)
      {
        main.RadialWidth = slWidth.Value;
      }
      if (this.bLink) { slHeight.Value = slWidth.Value; } 
      lblWidthValue.Content = slWidth.Value.ToString("####");
    }
    private void slItemCount_ThumbValueChanged(object sender, Infragistics.Controls.Editors.ThumbValueChangedEventArgs<double> e)
    {
      MainWindow main = this.Owner as MainWindow;
      if (main != null)
      {
        main.rMenu.MinWedgeCount = Convert.ToInt16(slItemCount.Value);
      }
      lblItemCountValue.Content = slItemCount.Value.ToString("####");
    }
    private void btnPreview_Click(object sender, RoutedEventArgs e)
    { 
      ThemePreview preview = new ThemePreview();
      preview.ShowDialog();
    }
    /// <summary>
    /// Closes without saving, but any size or wedge changes already pushed live to the owner remain
    /// in effect.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e) { this.Close(); }
  }  
}
