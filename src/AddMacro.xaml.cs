/*
 * A WPF dialog that adds or edits one menu entry, with its description, URL or path, window title,
 * macro text, parent and two icon sizes, and stores it through clsData. Setting itemID loads an
 * existing row into the fields, and OK then updates that row; if itemID is never set, OK adds a
 * new row with a fresh Guid. DoProcessFile fills in a default description and icons from the URL
 * text. It handles a folder, a file (read through its version info) or an http(s) address (through
 * a favicon download), and falls back to the "Internet" resource image. bmpSource and bmpSource16
 * hold the current icons and are turned into byte arrays when the row is saved. Init runs in the
 * constructor, before any caller can set itemID, so the tables that FindItemById searches are
 * already loaded.
 */
using Infragistics.Controls.Editors;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using RadialMenu_C;
using System.Linq.Expressions;

namespace RadialMenu_C
{
    /// <summary>
    /// Interaction logic for AddMacro.xaml
    /// </summary>
    public partial class AddMacro : Window
    {
        #region "Variables"
        private ResourceDictionary _IconDictionary = new ResourceDictionary();
        /// <summary>
        /// Supplies dtM, the menu table that rows are read from and written to, and dtP, the parent
        /// table behind cmbParent; SaveMenu persists changes made to them.
        /// </summary>
        clsData clsD = new clsData();
        clsUtilities clsU = new clsUtilities();
        public BitmapImage bmpImage;
        /// <summary>
        /// The large icon currently shown in imgIcon; btnOk_Click stores it in the icon_large
        /// column.
        /// </summary>
        public BitmapSource bmpSource;
        /// <summary>
        /// The small icon currently shown in imgIcon16; btnOk_Click stores it in the icon_small
        /// column.
        /// </summary>
        public BitmapSource bmpSource16;
        /// <summary>
        /// The row being edited: FindItemById sets it in edit mode, btnOk_Click creates it in add
        /// mode, and btnRemove_Click deletes it.
        /// </summary>
        private DataRow dRow;
        private string _Description;
        private ResourceDictionary _Icon16Dictionary = new ResourceDictionary();
        private ResourceDictionary _Icon32Dictionary = new ResourceDictionary();
        /// <summary>
        /// Null means add mode. Once set, it also stops DoProcessFile from overwriting the loaded
        /// description and icons unless a refresh is asked for.
        /// </summary>
        private string _itemID;
        #endregion

        public AddMacro()
        {
            InitializeComponent();
            // Init must follow InitializeComponent because it sets properties on the named
            // controls that InitializeComponent creates.
            Init();
        }

        private void Init()
        {
            // Both dictionaries are looked up by key; "Internet" is the fallback image used by
            // DoProcessFile.
            _Icon16Dictionary.Source = new Uri(@"Icons/Regular/Images16.xaml", UriKind.Relative);
            _Icon32Dictionary.Source = new Uri(@"Icons/Regular/Images32.xaml", UriKind.Relative);
            txtDescription.MaxLength = 50;
            txtURL.MaxLength = 255;
            txtWindowTitle.MaxLength = 255;
            txtMacro.MaxLength = 255;

            // The parent combo binds to dtP's default view, showing the description column and
            // yielding id as its value.
            clsD.ReadMenu("");
            clsD.ReadParents();
            cmbParent.ItemsSource = clsD.dtP.DefaultView;
            cmbParent.DisplayMemberPath = "description";
            cmbParent.SelectedValuePath = "id";
            // Remove stays hidden in add mode; FindItemById shows it once an existing row is
            // loaded.
            btnRemove.Visibility = Visibility.Hidden;
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so both the changed button and its
            // current state are checked.
            if ((e.ChangedButton == MouseButton.Left) && (e.LeftButton == MouseButtonState.Pressed))
            {
                DragMove();
            }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = "*.*";
            dlg.Filter = "All Files (*.*)|*.*";

            Nullable<bool> result = dlg.ShowDialog(); // Show open file dialog box

            if (result == true) // Test result
            {
                var url = dlg.FileName;
                // The chosen path goes into txtURL so that DoProcessFile, which reads only that
                // text box, can derive a description and icons from it.
                txtURL.Text = url;
                DoProcessFile();

            }
        }

       /// <summary>
       /// The three branches are tried in order: folder, then file, then web address. In add mode,
       /// a folder such as C:\Tools sets the description to the full path and takes its shell
       /// icons. In edit mode with bRefresh false, nothing changes. With bRefresh true, only the
       /// icons are replaced.
       /// </summary>
       public void DoProcessFile(bool bRefresh = false)
        {
            Icon ico = null;
            Icon ico32 = null;

            //Check for folder
            if (Directory.Exists(txtURL.Text))
            {
                // The description is filled in only in add mode, so an edited entry keeps its
                // saved name.
                if (_itemID == null)
                {
                    txtDescription.Text = txtURL.Text;
                }

                // The non-short-circuit | is harmless here, because both operands are plain reads
                // with no side effects.
                if (_itemID == null | bRefresh)
                {
                    ico = IconTools.GetIconForFile(txtURL.Text, ShellIconSize.SmallIcon);
                    ico32 = IconTools.GetIconForFile(txtURL.Text, ShellIconSize.LargeIcon);

                }
            }
            //Check for file
            else if (File.Exists(txtURL.Text))
            {
                System.Diagnostics.FileVersionInfo fVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(txtURL.Text);

                if (_itemID == null)
                {
                    // When FileDescription is null, the file name without its extension is used
                    // instead, so C:\Apps\tool.exe gives "tool".
                    if (fVersion.FileDescription != null)
                    {
                        txtDescription.Text = fVersion.FileDescription;
                    }
                    else
                    {
                        txtDescription.Text = System.IO.Path.GetFileNameWithoutExtension(fVersion.FileName);
                    }
                }

                if (_itemID == null | bRefresh)
                {
                    ico = IconTools.GetIconForFile(txtURL.Text, ShellIconSize.SmallIcon);
                    ico32 = IconTools.GetIconForFile(txtURL.Text, ShellIconSize.LargeIcon);
                }

            }
            else
            {
                try
                {
                    if (txtURL.Text.StartsWith("www"))
                    {
                        txtURL.Text = "http://" + txtURL.Text;
                    }
                    Uri uriResult;
                    // Only an absolute http or https URI is accepted; any other text leaves ico
                    // null, which leads to the fallback image.
                    bool bResult = Uri.TryCreate(txtURL.Text, UriKind.Absolute, out uriResult)
                        && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
                    if (bResult & ((_itemID == null) | bRefresh))
                    {
                        WebClient webClient = new WebClient();
                        // The favicon is written to temp.png in the working directory, overwriting
                        // any earlier one. ico and ico32 are copies made from one image, so both
                        // sizes show the same image. The copies own their handles, so the
                        // bitmap's handle is released at once.
                        webClient.DownloadFile("http://www.google.com/s2/favicons?domain_url=" + txtURL.Text, "temp.png");
                        Bitmap bitMap = new Bitmap("temp.png");
                        // GetHicon creates an unmanaged icon handle, which DestroyIcon frees once
                        // both clones exist.
                        IntPtr Hicon = bitMap.GetHicon();
                        ico = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(Hicon).Clone();
                        ico32 = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(Hicon).Clone();
                        IconTools.DestroyIcon(Hicon);
                        webClient.Dispose();
                        bitMap.Dispose();
                    }
                }

                catch (Exception)
                {

                }
            }

            // In edit mode without a refresh, the icons loaded by FindItemById are kept.
            if (_itemID == null | bRefresh)
            {
                // ico is still null when the text is neither a folder, a file nor an http(s)
                // address, or when the download failed.
                if (ico == null)
                {
                    imgIcon16.Source = (ImageSource)_Icon16Dictionary["Internet"];
                    imgIcon.Source = (ImageSource)_Icon32Dictionary["Internet"];
                    bmpSource16 = (BitmapSource)_Icon16Dictionary["Internet"];
                    bmpSource = (BitmapSource)_Icon32Dictionary["Internet"];
                }
                else
                {
                    imgIcon.Source = clsTools.ToImageSource(ico32);
                    imgIcon16.Source = clsTools.ToImageSource(ico);
                    // The BitmapSources built from the icon handles, not the Image controls, are
                    // what btnOk_Click serializes.
                    bmpSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(ico32.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    bmpSource16 = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(ico.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
            }
        }

        /// <summary>
        /// Returns a new Image control showing a 16-pixel resource. A missing key gives a null
        /// source, and a resource that is not a BitmapImage makes the cast throw.
        /// </summary>
        private System.Windows.Controls.Image GetImageFromDictionary(string strKey)
        {
            System.Windows.Controls.Image img = new System.Windows.Controls.Image();
            BitmapImage bmp = null;
            bmp = (BitmapImage)_Icon16Dictionary[strKey];
            img.Source = bmp;
            return img;
        }

        /// <summary>
        /// Both checks run before anything is saved, so one click can show two warnings. The dialog
        /// stays open until both pass.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            var bOk = true;
            if (txtDescription.Text == string.Empty)
            {
                System.Windows.MessageBox.Show("The description value is mandatory.", "Validation warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                bOk = false;
            }

            // Either field is enough: an entry needs a URL or a window title, or both.
            if ((txtURL.Text == string.Empty) & (txtWindowTitle.Text == string.Empty))
            {
                System.Windows.MessageBox.Show("Either the URL or Window title is mandatory.", "Validation warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                bOk = false;
            }

            if (bOk)
            {
                if (_itemID == null)
                {
                    //Add to datatable and save
                    dRow = clsD.dtM.NewRow();
                    // New rows get a fresh Guid as id; edit mode keeps the existing id.
                    dRow["id"] = Guid.NewGuid();
                    dRow["description"] = txtDescription.Text;
                    dRow["url"] = txtURL.Text;
                    dRow["windowtitle"] = txtWindowTitle.Text;
                    dRow["macro"] = txtMacro.Text;
                    if (cmbParent.SelectedValue != null)
                    {
                        // SelectedItem is a DataRowView because the combo is bound to
                        // dtP.DefaultView, so its id column can be copied directly.
                        var item2 = cmbParent.SelectedItem as DataRowView;
                        dRow["parent_id"] = item2["id"];
                    }
                    else
                    {
                        // With no parent chosen, the column is set to DBNull rather than left
                        // unset.
                        dRow["parent_id"] = System.DBNull.Value;
                    }
                    dRow["icon_small"] = clsU.BitmapSource2ByteArray(bmpSource16);
                    dRow["icon_large"] = clsU.BitmapSource2ByteArray(bmpSource);
                    clsD.dtM.Rows.Add(dRow);
                    clsD.SaveMenu();
                }
                else
                {
                    // BeginEdit holds the changes as a proposed version, and EndEdit commits them
                    // together before SaveMenu writes the table.
                    dRow.BeginEdit();
                    dRow["description"] = txtDescription.Text;
                    dRow["url"] = txtURL.Text;
                    dRow["windowtitle"] = txtWindowTitle.Text;
                    dRow["macro"] = txtMacro.Text;
                    if (cmbParent.SelectedValue != null)
                    {
                        var item2 = cmbParent.SelectedItem as DataRowView;
                        dRow["parent_id"] = item2["id"];
                    }
                    else
                    {
                        dRow["parent_id"] = System.DBNull.Value;
                    }
                    dRow["icon_small"] = clsU.BitmapSource2ByteArray(bmpSource16);
                    dRow["icon_large"] = clsU.BitmapSource2ByteArray(bmpSource);
                    dRow.EndEdit();
                    clsD.SaveMenu();
                }
                // The dialog closes only after a successful save.
                this.Close();
            }
            
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            // Remove is visible only after FindItemById found a row, so in practice _itemID and
            // dRow are set when this runs.
            if (!String.IsNullOrEmpty(itemID))
            {
                if (new MsgBox().Show("Remove item", "Are you sure you want to remove this item?", MsgBox.btnType.btnYesNo))
                {
                    // Delete marks the row as deleted in dtM, and SaveMenu then persists the
                    // removal.
                    dRow.Delete();
                    clsD.SaveMenu();
                    Close();
                }
            }
        }

        /// <summary>
        /// Encodes the control's image as BMP into a memory stream and rewinds it to position 0, so
        /// the Bitmap reads it from the start. The stream stays open, as GDI+ requires for a
        /// stream-backed Bitmap. A null control gives null.
        /// </summary>
        public System.Drawing.Bitmap ConvertControlsImageToDrawingBitmap(System.Windows.Controls.Image imageControl)
        {
            if (imageControl != null)
            {
                //encoder
                BmpBitmapEncoder encoder = new BmpBitmapEncoder();

                //convert image control image source to memory stream
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                encoder.Frames.Add(BitmapFrame.Create((BitmapSource)imageControl.Source));
                encoder.Save(ms);
                ms.Position = 0;

                //flush the images data from the memory stream to a system.drawig.bitmap object
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(ms);

                return bmp;
            }
            return null;
        }

        private void FindItemById()
        {
            // Rows.Find looks up the primary key of dtM. If no row matches, the fields stay empty
            // and the Remove and Refresh buttons stay hidden.
            dRow = clsD.dtM.Rows.Find(_itemID);
            if (dRow != null)
            {
                // DataRow column lookup falls back to a case-insensitive match, so "Description"
                // and "URL" reach the columns written in lowercase elsewhere.
                txtDescription.Text = dRow["Description"].ToString();
                txtURL.Text = dRow["URL"].ToString();
                txtWindowTitle.Text = dRow["windowtitle"].ToString();
                txtMacro.Text = dRow["macro"].ToString();

                // A DBNull parent_id turns into an empty string and is skipped. DefaultView.Find
                // searches by the view's sort key and returns -1 when there is no match, which
                // leaves the combo without a selection.
                if (dRow["parent_id"].ToString().Trim() != "")
                {
                    var i = clsD.dtP.DefaultView.Find(dRow["parent_id"].ToString());
                    cmbParent.SelectedIndex = i;
                }

                byte[] bytSmall = null;
                byte[] bytLarge = null;
                // Icon columns that hold DBNull leave the byte arrays null before they are
                // converted.
                if (dRow["icon_small"] != System.DBNull.Value)
                {
                    bytSmall = (byte[])dRow["icon_small"];
                }
                if (dRow["icon_large"] != System.DBNull.Value)
                {
                    bytLarge = (byte[])dRow["icon_large"];
                }
                imgIcon.Source =  clsU.ByteArrayToBitmapSource(bytLarge);
                imgIcon16.Source = clsU.ByteArrayToBitmapSource(bytSmall);

                bmpSource = clsU.ByteArrayToBitmapSource(bytLarge);
                bmpSource16 = clsU.ByteArrayToBitmapSource(bytSmall);
                // Showing Refresh lets the user re-read icons from the URL without losing the
                // saved description.
                btnRemove.Visibility = Visibility.Visible;
                btnRefresh.Visibility = Visibility.Visible;
            }

        }

        public void FindParentByDescription(string _description)
        {
            // Doubling single quotes keeps the filter string valid, so a value like it's becomes
            // 'it''s'. When several parents share a description, the first match wins.
            DataRow[] parentrow = clsD.dtP.Select("Description = '" + (_description ?? string.Empty).Replace("'", "''") + "'");
            if (parentrow.Count() > 0)
            {
                var pRow = parentrow[0];
                var i = clsD.dtP.DefaultView.Find(pRow["id"].ToString());
                cmbParent.SelectedIndex = i;
            }
        }
        
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }

        /// <summary>
        /// Setting itemID loads the row at once through FindItemById. Reading it while _itemID is
        /// null throws a NullReferenceException from ToString.
        /// </summary>
        public string itemID
        {
            get
            {
                return _itemID.ToString();
            }
            set
            {
                _itemID = value;
                FindItemById();
            }
        }

        private void txtURL_Lostfocus(object sender, RoutedEventArgs e)
        {
            // Leaving the URL box reruns DoProcessFile, so typed addresses get a description and
            // icons in add mode only.
            DoProcessFile();
        }

        private void btnRefresh_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Passes bRefresh so existing entries get new icons while keeping their description.
            DoProcessFile(true);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void txtWindowTitle_Lostfocus(object sender, RoutedEventArgs e)
        {
            
        }

        private void txtMacro_Lostfocus(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Inserts the menu item's trimmed Tag text at the caret of the text box the context menu
        /// was opened on, then moves the caret past it. For text "ab" with the caret at 1 and Tag "
        /// X ", the result is "aXb" with the caret at 2.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mnu = sender as MenuItem;
            if (mnu != null)
            {

                Console.WriteLine(mnu.Tag.ToString().Trim());

                ContextMenu cMnu = mnu.CommandParameter as ContextMenu;
                if (cMnu != null)
                {
                    // This local shadows the txtMacro field, so the insert goes to whichever
                    // TextBox owns the menu.
                    TextBox txtMacro = cMnu.PlacementTarget as TextBox;
                    if (txtMacro != null)
                    {
                        int cursorPos = txtMacro.SelectionStart;
                        string strVal = mnu.Tag.ToString().Trim();

                        txtMacro.Text = txtMacro.Text.Insert(cursorPos, strVal);
                        txtMacro.SelectionStart = cursorPos + strVal.Length;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the shell icons of any chosen file, whether in add or edit mode, without changing
        /// the URL or the description.
        /// </summary>
        private void btnIcon_Click(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = "*.*";
            dlg.Filter = "All Files (*.*)|*.*";

            Nullable<bool> result = dlg.ShowDialog(); // Show open file dialog box

            if (result == true) // Test result
            {
                var url = dlg.FileName;

                Icon ico = null;
                Icon ico32 = null;

                ico = IconTools.GetIconForFile(url, ShellIconSize.SmallIcon);
                ico32 = IconTools.GetIconForFile(url, ShellIconSize.LargeIcon);

                imgIcon.Source = clsTools.ToImageSource(ico32);
                imgIcon16.Source = clsTools.ToImageSource(ico);
                bmpSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(ico32.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                bmpSource16 = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(ico.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }
    }

    /// <summary>
    /// Holds one static event, initialized with an empty delegate so that raising it needs no null
    /// check; nothing in this file raises it or subscribes to it.
    /// </summary>
    public static class clsBinding
    {
        public static event EventHandler RadialHeightChanged = delegate { };
    }
}
