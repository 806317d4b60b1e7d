/*
 * Edits one launchable menu entry: a folder, a file or a web address, with a description,
 * parameters, a parent group and a small and a large icon. When the URL text is confirmed by
 * browsing or leaving the field, DoProcessFile fills in a description and picks icons. For folders
 * and files it uses the shell icon. For http or https addresses it downloads a favicon. The chosen
 * images are kept in bmpSource and bmpSource16, which OK turns into byte arrays in the menu row
 * before SaveMenu writes the data file. Setting itemID loads an existing row and switches the form
 * into edit mode.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Diagnostics;
using System.IO;

using System.Runtime.InteropServices;
using System.Net;
using System.Drawing;
using Microsoft.Win32;

namespace RadialMenu_C
{
    /// <summary>
    /// Interaction logic for AddItem.xaml
    /// </summary>
    public partial class AddItem : Window
    {
        clsData clsD = new clsData();
        clsUtilities clsU = new clsUtilities();
        DataRow dRow;

        private string _Description;
        private string _itemID;

        /// <summary>
        /// Resource dictionaries of built-in images. The "Internet" entries from the 16- and
        /// 32-pixel sets are the fallback icon when none can be taken from the URL.
        /// </summary>
        ResourceDictionary _IconDictionary = new ResourceDictionary();
        ResourceDictionary _Icon16Dictionary = new ResourceDictionary();

        /// <summary>
        /// bmpSource (large) and bmpSource16 (small) hold the icons that btnOk_Click stores. Every
        /// path that changes the displayed icons must set these too, or the saved icons differ from
        /// what is shown.
        /// </summary>
        public BitmapImage bmpImage;
        public BitmapSource bmpSource;
        public BitmapSource bmpSource16;

        private ResourceDictionary _Icon32Dictionary = new ResourceDictionary();

        public AddItem()
        {
            InitializeComponent();
            Init();
           
        }

        #region methods

        /// <summary>
        /// The dictionary sources are loaded first so DoProcessFile can use the fallback icons. The
        /// menu is read before itemID can be set, because FindItemById searches clsD.dtM.
        /// </summary>
        private void Init()
        {
            _Icon16Dictionary.Source = new Uri("Icons/Regular/Images16.xaml", UriKind.Relative);
            _Icon32Dictionary.Source = new Uri("Icons/Regular/Images32.xaml", UriKind.Relative);

            txtDescription.MaxLength = 50;
            txtURL.MaxLength = 255;
            txtParameters.MaxLength = 255;
            clsD.ReadMenu();
            clsD.ReadParents();
            cmbParent.ItemsSource = clsD.dtP.DefaultView;
            cmbParent.DisplayMemberPath = "description";
            cmbParent.SelectedValuePath = "id";


            // Remove is shown only by FindItemById once an existing row is loaded.
            btnRemove.Visibility = System.Windows.Visibility.Hidden;

        }

        #endregion

        #region eventhandlers
        /// <summary>
        /// DragMove throws unless the left button is held, so both the changed button and its
        /// current state are checked.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left & e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Handled stops the click from bubbling further. A chosen file path goes into the URL box
        /// and is processed at once rather than waiting for the box to lose focus.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {

            e.Handled = true;

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = "*.*";
            dlg.Filter = "All Files (*.*)|*.*";

            Nullable<bool> result = dlg.ShowDialog();

            if (result == true)
            {
                string filename = dlg.FileName;
                
                txtURL.Text = filename;

                DoProcessFile();    

                
                
            }
        }

        /// <summary>
        /// Reads txtURL.Text and branches on what it names: an existing folder, an existing file,
        /// or otherwise a possible web address. The description is filled in only for a new item.
        /// The icons are replaced for a new item or when bRefresh is true, as it is from the
        /// refresh button. Editing an existing entry without a refresh leaves its stored icons
        /// alone.
        /// </summary>
        public void DoProcessFile(bool bRefresh = false)
        {
            System.Drawing.Icon ico = null;
            System.Drawing.Icon icolarge = null;
            if (Directory.Exists(txtURL.Text))
            {
                if (_itemID == null)
                {
                    // For a folder, the full path becomes the suggested description.
                    txtDescription.Text = txtURL.Text;
                    
                }
                if (_itemID == null | bRefresh)
                {
                    ico = IconTools.GetIconForFile(txtURL.Text, ShellIconSize.SmallIcon);
                    icolarge = IconTools.GetIconForFile(txtURL.Text, ShellIconSize.LargeIcon);
                }

            }
            else if (System.IO.File.Exists(txtURL.Text))
            {
                
                // For a file, the version resource's FileDescription is preferred. Without it, the
                // bare file name is used, so "C:\Tools\app.exe" becomes "app".
                System.Diagnostics.FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(txtURL.Text);
                if (_itemID == null)
                {
                    if (myFileVersionInfo.FileDescription != null)
                    {
                        txtDescription.Text = myFileVersionInfo.FileDescription;
                    }
                    else
                    {
                        txtDescription.Text = System.IO.Path.GetFileNameWithoutExtension(myFileVersionInfo.FileName);
                    }
                }
                if (_itemID == null | bRefresh)
                {
                    ico = IconTools.GetIconForFile(txtURL.Text, ShellIconSize.SmallIcon);
                    icolarge = IconTools.GetIconForFile(txtURL.Text, ShellIconSize.LargeIcon);
                }
                
            }
            else
            {
                // Any failure, such as no network or an unreadable image, is swallowed. Processing
                // then continues with ico null.
                try
                {
                    if (txtURL.Text.StartsWith("www"))
                    {
                        txtURL.Text = "http://" + txtURL.Text; 
                    }
                    Uri uriResult;
                    // Only absolute http or https addresses count. Anything else leaves ico null,
                    // so the fallback icon is used.
                    bool result = Uri.TryCreate(txtURL.Text, UriKind.Absolute, out uriResult)
                        && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
                    if (result & (_itemID == null | bRefresh))
                    {
                        WebClient client = new WebClient();
                        // The favicon is fetched from Google's public s2 favicon service into
                        // temp.png in the current working directory, then loaded into a Bitmap to
                        // be converted to an icon handle.
                        client.DownloadFile("http://www.google.com/s2/favicons?domain_url=" + txtURL.Text, "temp.png");
                        Bitmap bm = new Bitmap("temp.png");
                        IntPtr hIcon = bm.GetHicon();
                        ico = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(hIcon).Clone();
                        // Both sizes are copies made from the same downloaded image, so the large
                        // icon is that same small image. The copies own their handles, so the
                        // bitmap's handle is released at once.
                        icolarge = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(hIcon).Clone();
                        IconTools.DestroyIcon(hIcon);
                        client.Dispose();
                        bm.Dispose();
                    }
                   
                }
                catch (Exception)
                {

                }
                
                
            }
            // A null small icon means no icon was found, whatever the branch. In that case both
            // sizes fall back to the built-in "Internet" images.
            if (_itemID == null | bRefresh)
            {
                if (ico == null)
                {
                    imgIcon16.Source = (ImageSource)_Icon16Dictionary["Internet"];
                    imgIcon.Source = (ImageSource)_Icon32Dictionary["Internet"];

                    bmpSource16 = (BitmapSource)_Icon16Dictionary["Internet"];
                    bmpSource = (BitmapSource)_Icon32Dictionary["Internet"];
                }
                else
                {
                    imgIcon.Source = clsTools.ToImageSource(icolarge);
                    imgIcon16.Source = clsTools.ToImageSource(ico);

                    // The large and small sources are taken from the icon handles, separately from
                    // the ImageSource shown on screen, because these are what gets saved.
                    bmpSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icolarge.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    bmpSource16 = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(ico.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }

            }

            
                    
        }

        /// <summary>
        /// Wraps the 16-pixel dictionary entry for strKey in a new Image control. The cast requires
        /// that entry to be a BitmapImage.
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
        /// Both checks run, so an empty description and an empty URL produce two messages in turn.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Boolean bOk = true; 
            if (txtDescription.Text == string.Empty)
            {
                MessageBox.Show("The description value is mandatory.", "Validation warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                bOk = false;
            }
            if (txtURL.Text == string.Empty)
            {
                MessageBox.Show("The URL value is mandatory.", "Validation warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                bOk = false;
            }
            if (bOk)
            {
                if (_itemID == null )
                {
                    dRow = clsD.dtM.NewRow();
                    dRow["id"] = Guid.NewGuid();
                    dRow["description"] = txtDescription.Text;
                    dRow["url"] = txtURL.Text;
                    dRow["parameters"] = txtParameters.Text;

                    if (cmbParent.SelectedValue != null)
                    {
                        DataRowView drvParent = cmbParent.SelectedItem as DataRowView;
                        dRow["parent_id"] = drvParent["id"];
                    }
                    else
                    {
                        dRow["parent_id"] = DBNull.Value;
                    }
                    // Icons are saved as byte arrays produced by clsU from the current bmpSource16
                    // and bmpSource, whichever path last set them.
                    dRow["icon_small"] = clsU.BitmapSource2ByteArray(bmpSource16);
                    dRow["icon_large"] = clsU.BitmapSource2ByteArray(bmpSource); 
                    clsD.dtM.Rows.Add(dRow);
                    clsD.SaveMenu();
                }
                else
                {
                    // In edit mode every field, including both icons, is rewritten on dRow, the
                    // row loaded by FindItemById.
                    dRow.BeginEdit();
                    dRow["description"] = txtDescription.Text;
                    dRow["url"] = txtURL.Text;
                    dRow["parameters"] = txtParameters.Text;
                    if (cmbParent.SelectedValue != null)
                    {
                        DataRowView drvParent = cmbParent.SelectedItem as DataRowView;
                        dRow["parent_id"] = drvParent["id"];
                    }
                    else
                    {
                        dRow["parent_id"] = DBNull.Value;
                    }
                    dRow["icon_small"] = clsU.BitmapSource2ByteArray(bmpSource16);
                    dRow["icon_large"] = clsU.BitmapSource2ByteArray(bmpSource);
                    dRow.EndEdit();
                    clsD.SaveMenu();
                }
                this.Close();
            }

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            if (itemID != "")
            {
                if (new MsgBox().Show("Remove item", "Are you sure you want to remove this item?", MsgBox.btnType.btnYesNo))
                {
                    // Delete only marks the row. The AcceptChanges inside SaveMenu removes it
                    // before the file is written.
                    dRow.Delete();
                    clsD.SaveMenu();
                    this.Close();
                }



            }
        }



        /// <summary>
        /// Encodes the Image control's source as BMP into a memory stream and builds a
        /// System.Drawing.Bitmap from it. Returns null for a null control.
        /// </summary>
        public System.Drawing.Bitmap ConvertControlsImageToDrawingBitmap(System.Windows.Controls.Image imageControl)
        {
            if (imageControl != null)
            {
                System.Windows.Media.Imaging.BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                MemoryStream memoryStream = new MemoryStream();

                
                encoder.Frames.Add(BitmapFrame.Create((System.Windows.Media.Imaging.BitmapSource)imageControl.Source));

                encoder.Save(memoryStream);
                // The stream is rewound after encoding, or the Bitmap constructor would read from
                // its end.
                memoryStream.Position = 0;
                return new System.Drawing.Bitmap(memoryStream);
            }

            return null;
        }

        #endregion

        #region properties



        /// <summary>
        /// Loads the row with key _itemID into the form and switches to edit mode by showing Remove
        /// and Refresh. If no row matches, the fields keep their values.
        /// </summary>
        private void FindItemById()
        {
            dRow = clsD.dtM.Rows.Find(_itemID);
            if (dRow != null)
            {
                txtDescription.Text = dRow["Description"].ToString();
                txtURL.Text = dRow["URL"].ToString();
                txtParameters.Text = dRow["Parameters"].ToString();

                if (dRow["parent_id"].ToString().Trim() != "")
                {
                    // DefaultView.Find searches the view's sort key, which ReadParents sets to id.
                    // It returns the row's index in the filtered, sorted view that feeds the combo
                    // box, so that index can be used as SelectedIndex. If no group matches, it
                    // returns -1, which clears the selection.
                    int index = clsD.dtP.DefaultView.Find(dRow["parent_id"].ToString());
                    cmbParent.SelectedIndex = index;
                }
                byte[] result_small = null; 
                byte[] result_large = null;
                // Missing icons stay as null arrays, and those nulls are passed on to
                // clsU.ByteArrayToBitmapSource as they are.
                if (dRow["icon_small"] != DBNull.Value)
                {
                    result_small = (byte[])dRow["icon_small"];
                    
                }
                if (dRow["icon_large"] != DBNull.Value)
                {
                    result_large = (byte[])dRow["icon_large"];

                }
                imgIcon.Source = clsU.ByteArrayToBitmapSource(result_large);
                imgIcon16.Source = clsU.ByteArrayToBitmapSource(result_small);
                // The saved icons are also loaded into bmpSource and bmpSource16, so OK without a
                // refresh writes the same images back.
                bmpSource = clsU.ByteArrayToBitmapSource(result_large);
                bmpSource16 = clsU.ByteArrayToBitmapSource(result_small);
                this.btnRemove.Visibility = System.Windows.Visibility.Visible;
                btnRefresh.Visibility = System.Windows.Visibility.Visible;

            }


        }

        /// <summary>
        /// Selects the parent group whose description equals the given text. Null is treated as
        /// empty.
        /// </summary>
        public void FindParentByDescription(string _description)
        {
            DataRow[] Parentfound;
            // Single quotes are doubled so the text stays one filter literal: "Bob's" becomes
            // 'Bob''s'.
            Parentfound = clsD.dtP.Select("Description = '" + (_description ?? string.Empty).Replace("'", "''") + "'");

            // Select searches the whole table, ignoring the view's "url is null" filter. If the
            // first match is not a group, Find returns -1 and the selection is cleared.
            if ( Parentfound.Length > 0)
            {
                DataRow drFound = Parentfound[0];
                int index = clsD.dtP.DefaultView.Find(drFound["id"].ToString());
                cmbParent.SelectedIndex=index;

            }
        }


        /// <summary>
        /// Only stores the value. Unlike itemID, it triggers no lookup.
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
            }
        }

        /// <summary>
        /// Setting this after construction loads the matching row into the form.
        /// </summary>
        public string itemID
        {
            get { return _itemID.ToString(); }
            set
            {
                _itemID = value;
                
                FindItemById();
            }
        }
        #endregion

        /// <summary>
        /// Leaving the URL box runs the same detection as browsing does, so typed folders, files
        /// and addresses also get a description and icons.
        /// </summary>
        private void txtURL_Lostfocus(object sender, RoutedEventArgs e)
        {
            DoProcessFile();
        }

        /// <summary>
        /// Passes true so an existing item's icons are fetched again from its current URL.
        /// </summary>
        private void btnRefresh_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DoProcessFile(true);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lets any file supply the icon, replacing what DoProcessFile chose. Both sizes come from
        /// the shell icon of the picked file, and the saved sources are updated along with the
        /// displayed images.
        /// </summary>
        private void btnIcon_Click(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = "*.*";
            dlg.Filter = "All Files (*.*)|*.*";

            Nullable<bool> result = dlg.ShowDialog();

            if (result == true)
            {
                string filename = dlg.FileName;
                System.Drawing.Icon ico = null;
                System.Drawing.Icon icolarge = null;

                ico = IconTools.GetIconForFile(filename, ShellIconSize.SmallIcon);
                icolarge = IconTools.GetIconForFile(filename, ShellIconSize.LargeIcon);


                imgIcon.Source = clsTools.ToImageSource(icolarge);
                imgIcon16.Source = clsTools.ToImageSource(ico);

                bmpSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icolarge.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                bmpSource16 = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(ico.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

               

            }

        }
    }
}
