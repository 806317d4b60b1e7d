/*
 * Hosts a radial launcher menu in a small window and fills it from a table of program, macro and
 * group rows. The constructor first themes the application and loads the icon dictionaries in
 * Init. BuildMenu then reads the data through clsData and fills the ring with a fixed Config
 * branch followed by the data items, recursing through groups. Once the window handle exists, a
 * message hook toggles the ring on a global hotkey and can move the window to the cursor. Clicks
 * launch programs or send macros, while right clicks and the add actions open modal dialogs and
 * then rebuild the whole ring. Window position, size and opacity are saved back to the user
 * settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO;
using System.Data;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Timers;
using Microsoft.Win32;

using System.Diagnostics;
using Infragistics;
using Infragistics.Controls.Menus;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Themes;
using System.ComponentModel.Design;
using Infragistics.Controls.Editors;
using System.Diagnostics.Eventing;
using System.Diagnostics.Eventing.Reader;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Runtime;


namespace RadialMenu_C
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Registered with no default metadata, so reading it before any assignment returns 0.
        /// </summary>
        public static readonly DependencyProperty RadialHeightProp = DependencyProperty.Register("RadialHeight", typeof(double), typeof(MainWindow));

        /// <summary>
        /// The side effects in this setter run only when code assigns through the CLR property. A
        /// binding or a direct SetValue on RadialHeightProp changes the value without resizing
        /// rMenu or the window.
        /// </summary>
        public double RadialHeight
        {
            get { return (double)GetValue(RadialHeightProp); }
            set
            {
                SetValue(RadialHeightProp, value);
                this.rMenu.Height = value;

                // The window is kept 10 units larger than the menu. A height of 350 gives a
                // 360-high window, and BuildMenu and the size handler use the same margin.
                this.Height = value + 10;

            }
        }

        public static readonly DependencyProperty RadialWidthProp = DependencyProperty.Register("RadialWidth", typeof(double), typeof(MainWindow));

        public double RadialWidth
        {
            get { return (double)GetValue(RadialWidthProp); }
            set
            {
                SetValue(RadialWidthProp, value);
                this.rMenu.Width = value;
                // Same 10-unit margin as the height, so a width of 420 gives a 430-wide window.
                this.Width = value + 10;

            }
        }

        /// <summary>
        /// Defaults to 0 for the same reason as the height and width properties.
        /// </summary>
        public static readonly DependencyProperty RadialItemCountProp = DependencyProperty.Register("RadialItemCount", typeof(Int16), typeof(MainWindow));

        public Int16 RadialItemCount
        {
            get { return (Int16)GetValue(RadialItemCountProp); }
            set
            {
                SetValue(RadialItemCountProp, value);
                // Only the wedge minimum is pushed to the menu. The Opacity gauge in BuildMenu
                // takes its span from MinWedgeCount when it is built, so a change here reaches the
                // gauge on the next rebuild.
                this.rMenu.MinWedgeCount = value;


            }
        }


        /// <summary>
        /// The native window handle exists only from this point. Hotkey registration therefore
        /// cannot move into the constructor, where WindowInteropHelper.Handle would still be zero.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            SetGlobalHotkey();
        }


        /// <summary>
        /// Registers one system-wide hotkey under id 9000 and hooks this window's message
        /// processing so HwndHook receives WM_HOTKEY. The modifier comes from GlobalHotKeyOne and
        /// the key from GlobalHotKeyTwo.
        /// </summary>
        public void SetGlobalHotkey()
        {
            var wih = new WindowInteropHelper(this);
            var handle = wih.Handle;

            // Id 9000 is released first, so a repeated call after the settings change starts with
            // nothing registered under this id for this window.
            GlobalHotkey.UnregisterHotKey(handle, 9000);

            GlobalHotkey.source = HwndSource.FromHwnd(handle);
            // The hook routes every window message through HwndHook, and the source is also kept
            // in the shared GlobalHotkey.source field.
            GlobalHotkey.source.AddHook(new HwndSourceHook(this.HwndHook));

            // Registration happens only when both settings are non-empty. If either is empty, id
            // 9000 stays released from the step above and no hotkey is active.
            if ((RadialMenu_C.Properties.Settings.Default.GlobalHotKeyOne.ToString() != "") && (RadialMenu_C.Properties.Settings.Default.GlobalHotKeyTwo.ToString() != ""))
            {
                // Maps the modifier name to its RegisterHotKey flag by exact text. Any other text,
                // including "Ctrl" in mixed case, leaves 0 and registers the key with no modifier.
                uint _HotKeyOne = 0;

                if (RadialMenu_C.Properties.Settings.Default.GlobalHotKeyOne.ToString() == "ALT") { _HotKeyOne = 0x0001; };
                if (RadialMenu_C.Properties.Settings.Default.GlobalHotKeyOne.ToString() == "CTRL") { _HotKeyOne = 0x0002; };
                if (RadialMenu_C.Properties.Settings.Default.GlobalHotKeyOne.ToString() == "SHIFT") { _HotKeyOne = 0x0004; };
                if (RadialMenu_C.Properties.Settings.Default.GlobalHotKeyOne.ToString() == "WIN") { _HotKeyOne = 0x0008; };

                // The key setting is converted as a number, and nothing in this method catches a
                // failure. Text that is not a number in 0..65535 makes Convert.ToUInt16 throw.
                // With ALT and 32, the call registers flag 0x0001 with key code 32.
                uint _HotKeyTwo = Convert.ToUInt16(RadialMenu_C.Properties.Settings.Default.GlobalHotKeyTwo);

                GlobalHotkey.RegisterHotKey(handle, 9000, _HotKeyOne, _HotKeyTwo);

            }

        }

        /// <summary>
        /// Window procedure hook for this window. Only WM_HOTKEY with id 9000 is acted on and
        /// marked handled. Every other message passes through untouched, and the return value is
        /// always zero.
        /// </summary>
        public IntPtr HwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {

            const int WM_HOTKEY = 0x0312;

            switch (msg)
            {

                case WM_HOTKEY:
                    int n = wParam.ToInt32();
                    if (n == 9000)
                    {
                        // The hotkey toggles the ring: a closed ring is opened and optionally
                        // moved to the cursor, and an open ring is closed. Activate runs in both
                        // cases so the window holds focus, which lets OnDeactivated notice a later
                        // click elsewhere.
                        if (this.rMenu.IsOpen == false)
                        {
                            this.Activate();
                            this.rMenu.IsOpen = true;
                            if (RadialMenu_C.Properties.Settings.Default.SnapToCursor == true)
                            {
                                
                                // The hotkey is usually pressed with the cursor outside this
                                // window, so the mouse is captured to get its real position
                                // relative to the window. Capture is released again at the end of
                                // this block.
                                Mouse.Capture(this);
                                Point relativePoint = Mouse.GetPosition(this);
                                // PointToScreen returns physical pixels, while Left and Top use
                                // device-independent units, so the point is converted back through
                                // TransformFromDevice. At 150% scaling, screen pixel (1500, 900)
                                // becomes (1000, 600).
                                Point screenPoint = this.PointToScreen(relativePoint);
                                Point transformed = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(screenPoint);

                                var BMleft = transformed.X;
                                var BMTop = transformed.Y;

                                // Keeps the window inside the work area. With a 1920-wide work
                                // area and a 360-wide window, a cursor X of 1700 would overflow
                                // (2060), so the left edge becomes 1560. The vertical check below
                                // works the same way.
                                if (BMleft  + this.Width > SystemParameters.WorkArea.Width)
                                {
                                    BMleft = SystemParameters.WorkArea.Width - this.Width;
                                    Left = BMleft;

                                }

                                if (BMTop + this.Height > SystemParameters.WorkArea.Height)
                                {
                                    BMTop = SystemParameters.WorkArea.Height - this.Height;
                                    Top = BMTop;
                                }


                                // The window's top-left corner goes to the cursor point, or to the
                                // clamped point; the window is not centred on the cursor.
                                Top = BMTop;
                                Left = BMleft;
                                Mouse.Capture(null);

                            };

                        }
                        else
                        {
                            this.Activate();
                            this.rMenu.IsOpen = false;
                        };
                        // Only the registered id is marked handled, so any other WM_HOTKEY id
                        // still reaches default processing.
                        handled = true;
                    };
                    break;

            }
            return IntPtr.Zero;
        }


        #region "Properties"
        /// <summary>
        /// Icon sets loaded in Init from the Icons/Regular XAML files and read by
        /// GetImageFromDictionary. They must be loaded before BuildMenu runs, or every built-in
        /// icon comes back empty.
        /// </summary>
        private ResourceDictionary _Icon16Dictionary = new ResourceDictionary();
        private ResourceDictionary _Icon32Dictionary = new ResourceDictionary();
        private ResourceDictionary _Icon64Dictionary = new ResourceDictionary();

        /// <summary>
        /// clsD holds the menu table dtM that BuildMenu, AddItemToMenu and Item_LeftClick read.
        /// BuildMenu refills it on every call.
        /// </summary>
        private clsData clsD = new clsData();
        private clsUtilities clsU = new clsUtilities();

        /// <summary>
        /// Context menu attached to rMenu in Init, offering the same add and quit actions as the
        /// Config ring.
        /// </summary>
        private XamContextMenu cm = new XamContextMenu();

        /// <summary>
        /// Set to false when a row throws inside AddItemToMenu.
        /// </summary>
        private bool bItemSuccess = false;

        #endregion


        /// <summary>
        /// Order matters here. InitializeComponent creates rMenu, and Init applies the theme and
        /// loads the icon dictionaries that BuildMenu needs through GetImageFromDictionary. Only
        /// then is the ring filled.
        /// </summary>
        public MainWindow()
        {

            InitializeComponent();

            Init();
            BuildMenu();
            // With the Minimized setting the app starts with the ring closed and no sub-ring
            // selected; otherwise the ring opens at once.
            if (RadialMenu_C.Properties.Settings.Default.Minimized == true)
            {
                this.rMenu.CurrentOpenMenuItem = null;
                this.rMenu.IsOpen = false;
            }
            else
            {

                this.rMenu.IsOpen = true;
            }

            }


        /// <summary>
        /// Applies the theme, loads the three icon dictionaries and builds the context menu for
        /// rMenu in code. With IconSize set to "auto", the context menu icons depend on rMenu's
        /// width at this moment.
        /// </summary>
        public void Init()
        {

            // Washer themes clear every dictionary merged into the application resources, so the
            // theme is applied before anything else is set up here.
            this.SetTheme();
            
            _Icon16Dictionary.Source = new Uri("Icons/Regular/Images16.xaml", UriKind.Relative);
            _Icon32Dictionary.Source = new Uri("Icons/Regular/Images32.xaml", UriKind.Relative);
            _Icon64Dictionary.Source = new Uri("Icons/Regular/Images64.xaml", UriKind.Relative);


            // Makes this window the application's main window for code that reaches it through
            // Application.Current.MainWindow.
            Application.Current.MainWindow = this;

            // The Infragistics ContextMenuManager binds cm to rMenu, so a right click on the menu
            // opens cm.
            ContextMenuManager _manager = new ContextMenuManager();
            Infragistics.Controls.Menus.ContextMenuService.SetManager(this.rMenu, _manager);

            _manager.ContextMenu = cm;
            cm.Opacity = 0.9;
            cm.AllowsTransparency = true;

            XamMenuItem itmAddItem = new XamMenuItem()
            {
                Header = "Add item",
                Name = "itmAddItem",
                Icon = GetImageFromDictionary("ProgAdd")
            };
            // These handlers listen to MouseDownEvent, which fires for either button. Each add
            // handler returns early on a right press, so only a left press acts.
            itmAddItem.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.ItmProgAdd_Click));
            cm.Items.Add(itmAddItem);

            XamMenuItem itmAddMacro = new XamMenuItem()
            {
                Header = "Add macro",
                Name = "itmAddMacro",
                Icon = GetImageFromDictionary("ProgAdd")
            };
            itmAddMacro.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.ItmMacroAdd_Click));
            cm.Items.Add(itmAddMacro);

            XamMenuItem itmAddGroup = new XamMenuItem()
            {
                Header = "Add group",
                Name = "itmAddGroup",
                Icon = GetImageFromDictionary("GroupAdd")
            };
            itmAddGroup.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.ItmGroupAdd_Click));
            cm.Items.Add(itmAddGroup);

           // Separator between the add actions and Quit.
           XamMenuSeparator itmImageSeparate= new XamMenuSeparator();
            cm.Items.Add(itmImageSeparate);

            XamMenuItem itmClose = new XamMenuItem()
            {
                Header = "Quit",
                Name = "itmClose",
                Icon = GetImageFromDictionary("Close")
            };
            itmClose.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.ItmClose_Click));
            cm.Items.Add(itmClose);

        }

        /// <summary>
        /// Picks the application theme from the Theme setting, ignoring case. Plain theme names set
        /// an Infragistics ApplicationTheme that also styles standard WPF controls. The colour
        /// variants instead call a washer method that recolours one base theme's dictionaries.
        /// </summary>
        public void SetTheme()
        {
            // Reset first, so a washer variant or an unknown name ends with no ApplicationTheme
            // instead of keeping one from an earlier call.
            Infragistics.Themes.ThemeManager.ApplicationTheme = null;

            var _settingTheme = RadialMenu_C.Properties.Settings.Default.Theme.ToLower();
            // An empty setting falls back to the IG theme.
            if (_settingTheme == "") { _settingTheme = "igtheme"; }


            if (_settingTheme == "igtheme")
            {
                var _theme = new Infragistics.Themes.IgTheme();
                _theme.StyleMicrosoftControls = true;
                Infragistics.Themes.ThemeManager.ApplicationTheme = _theme;
            };


            if (_settingTheme == "metrotheme")
            {
                var _theme = new Infragistics.Themes.MetroTheme();
                _theme.StyleMicrosoftControls = true;
                Infragistics.Themes.ThemeManager.ApplicationTheme = _theme;
            };
            if (_settingTheme == "metrodarktheme")
            {
                var _theme = new Infragistics.Themes.MetroDarkTheme();
                _theme.StyleMicrosoftControls = true;
                Infragistics.Themes.ThemeManager.ApplicationTheme = _theme;
            };
            if (_settingTheme == "office2010bluetheme")
            {
                var _theme = new Infragistics.Themes.Office2010BlueTheme();
                _theme.StyleMicrosoftControls = true;
                Infragistics.Themes.ThemeManager.ApplicationTheme = _theme;
            };
            if (_settingTheme == "office2013theme")
            {
                var _theme = new Infragistics.Themes.Office2013Theme();
                _theme.StyleMicrosoftControls = true;
                Infragistics.Themes.ThemeManager.ApplicationTheme = _theme;
            };

            if (_settingTheme == "royaldarktheme")
            {
                var _theme = new Infragistics.Themes.RoyalDarkTheme();
                _theme.StyleMicrosoftControls = true;
                Infragistics.Themes.ThemeManager.ApplicationTheme = _theme;
            };
            if (_settingTheme == "royallighttheme")
            {
                var _theme = new Infragistics.Themes.RoyalLightTheme();
                _theme.StyleMicrosoftControls = true;
                Infragistics.Themes.ThemeManager.ApplicationTheme = _theme;
            };


            // None of the washer names matches an ApplicationTheme branch above, so their look
            // comes only from the washed dictionaries merged into Application.Current.Resources.
            if (_settingTheme == "office2010green" || _settingTheme == "office2010grey")
            {
                SetThemeWasherOffice2010(_settingTheme);
            };

            if (_settingTheme == "office2013red")
            {
                SetThemeWasherOffice2013(_settingTheme);
            };

            if (_settingTheme == "ig_redbrown" || _settingTheme == "ig_purple" || _settingTheme == "ig_red" || _settingTheme == "ig_autumn" || _settingTheme == "ig_blue")
            {
                SetThemeWasherIG(_settingTheme);
            };

            if (_settingTheme == "royaldarkbluetheme" || _settingTheme == "royaldarkredtheme")
            {
                SetThemeWasherRoyalDark(_settingTheme);
            };

        }

        /// <summary>
        /// Recolours the Office2010Blue theme files for the green or grey variant. It clears the
        /// application's merged dictionaries, then loads each component dictionary of the base
        /// theme in turn and passes it to WashIt, which merges a washer built on it.
        /// </summary>
        private void SetThemeWasherOffice2010(string _theme)
        {
            Application.Current.Resources.MergedDictionaries.Clear();
            ResourceWasher _rw = new ResourceWasher();
            System.Windows.Media.Color _TransformColor = new System.Windows.Media.Color();
            if (_theme == "office2010green") { _TransformColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF718C39"); }
            else if (_theme == "office2010grey") { _TransformColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF6D6D6D"); };
            
            // To use this, instantiate a new ResourceWasher object, and set the following properties
            //    * SourceDictionary: this is the resource dictionary that should be transformed (Twinned/Washed).
            //    * WashMode: to transform (Auto-Twin) all colors in the source dictionary to one color, like green or purple, 
            //                use the 'Color' value of the WashMode enum. To transform (Twin) the colors in the source dictionary 
            //                along a hue range, use the 'Hue' value. *
            //    * WashColor: the transform color.
            //    * AutoWash: set to true for immediate transform, or leave as false if you want to apply multiple transforms 
            //                and then use the RefreshWash method to apply them at once.
            ResourceDictionary _Dictionary = new ResourceDictionary();
            // One ResourceDictionary instance is reused for all eleven files. Its Source is reset
            // for each component file, and it goes to a new washer every time.
            _Dictionary.Source = new System.Uri("Themes\\Office2010Blue\\Office2010Blue.DataVisualization.xaml", UriKind.Relative);
            WashIt(_Dictionary,_rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2010Blue\\Office2010Blue.xamComboEditor.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2010Blue\\Office2010Blue.xamDataPresenter.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2010Blue\\Office2010Blue.xamDialogWindow.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2010Blue\\Office2010Blue.xamEditors.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2010Blue\\Office2010Blue.xamGauges.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2010Blue\\Office2010Blue.xamMap.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2010Blue\\Office2010Blue.xamMenu.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2010Blue\\Office2010Blue.xamMultiColumnCombo.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2010Blue\\Office2010Blue.xamRadialMenu.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2010Blue\\Office2010Blue.xamSlider.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);



        }

        /// <summary>
        /// Same process as the Office2010 variant, run over the Office2013 theme files for the red
        /// variant.
        /// </summary>
        private void SetThemeWasherOffice2013(string _theme)
        {
            Application.Current.Resources.MergedDictionaries.Clear();
            ResourceWasher _rw = new ResourceWasher();
            System.Windows.Media.Color _TransformColor = new System.Windows.Media.Color();
            if (_theme == "office2013red") { _TransformColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FFAE5308"); }
            else if (_theme == "office2010grey") { _TransformColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF6D6D6D"); };

            ResourceDictionary _Dictionary = new ResourceDictionary();
            _Dictionary.Source = new System.Uri("Themes\\Office2013\\Office2013.DataVisualization.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2013\\Office2013.xamComboEditor.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2013\\Office2013.xamDataPresenter.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2013\\Office2013.xamDialogWindow.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2013\\Office2013.xamEditors.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2013\\Office2013.xamGauges.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2013\\Office2013.xamMap.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2013\\Office2013.xamMenu.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2013\\Office2013.xamMultiColumnCombo.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2013\\Office2013.xamRadialMenu.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\Office2013\\Office2013.xamSlider.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);

        }

        /// <summary>
        /// Same process over the IG theme files; each of the five ig_ names picks its own wash
        /// colour.
        /// </summary>
        private void SetThemeWasherIG(string _theme)
        {
            Application.Current.Resources.MergedDictionaries.Clear();
            ResourceWasher _rw = new ResourceWasher();
            System.Windows.Media.Color _TransformColor = new System.Windows.Media.Color();
            if (_theme == "ig_redbrown") { _TransformColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FFF79646"); }
            else if (_theme == "ig_purple") { _TransformColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF6E548C"); }
            else if (_theme == "ig_red") { _TransformColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FFF81009"); }
            else if (_theme == "ig_autumn") { _TransformColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF9BBB59"); }
            else if (_theme == "ig_blue") { _TransformColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF0B37E7"); };

            ResourceDictionary _Dictionary = new ResourceDictionary();
            _Dictionary.Source = new System.Uri("Themes\\IG\\IG.DataVisualization.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\IG\\IG.xamComboEditor.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\IG\\IG.xamDataPresenter.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\IG\\IG.xamDialogWindow.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\IG\\IG.xamEditors.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\IG\\IG.xamGauges.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\IG\\IG.xamMap.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\IG\\IG.xamMenu.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\IG\\IG.xamMultiColumnCombo.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\IG\\IG.xamRadialMenu.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\IG\\IG.xamSlider.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
        }

        /// <summary>
        /// Same process over the RoyalDark theme files, for the blue and red variants.
        /// </summary>
        private void SetThemeWasherRoyalDark(string _theme)
        {
            Application.Current.Resources.MergedDictionaries.Clear();
            ResourceWasher _rw = new ResourceWasher();
            System.Windows.Media.Color _TransformColor = new System.Windows.Media.Color();
            if (_theme == "royaldarkbluetheme") { _TransformColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF0363B6"); }
            else if (_theme == "royaldarkredtheme") { _TransformColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FFF64949"); }

            ResourceDictionary _Dictionary = new ResourceDictionary();
            _Dictionary.Source = new System.Uri("Themes\\RoyalDark\\RoyalDark.DataVisualization.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\RoyalDark\\RoyalDark.xamComboEditor.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\RoyalDark\\RoyalDark.xamDataPresenter.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\RoyalDark\\RoyalDark.xamDialogWindow.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\RoyalDark\\RoyalDark.xamEditors.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\RoyalDark\\RoyalDark.xamGauges.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\RoyalDark\\RoyalDark.xamMap.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\RoyalDark\\RoyalDark.xamMenu.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\RoyalDark\\RoyalDark.xamMultiColumnCombo.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\RoyalDark\\RoyalDark.xamRadialMenu.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
            _Dictionary.Source = new System.Uri("Themes\\RoyalDark\\RoyalDark.xamSlider.xaml", UriKind.Relative);
            WashIt(_Dictionary, _rw, _TransformColor);
        }


        /// <summary>
        /// Builds a ResourceWasher over one source dictionary and merges it into the application
        /// resources, so XAML loaded later resolves the recoloured resources. The washer recolours
        /// everything to the single wash colour and washes immediately.
        /// </summary>
        private void WashIt(ResourceDictionary _dictionary, ResourceWasher resw, System.Windows.Media.Color _washcolor)
        {

            // A fresh washer is created on every call, so each merged entry keeps its own source
            // dictionary and settings.
            resw = new ResourceWasher();

            resw.WashColor = _washcolor;
            resw.WashMode = WashMode.Color;
            resw.AutoWash = true;
            resw.SourceDictionary = _dictionary;

            Application.Current.Resources.MergedDictionaries.Add(resw);

            // Note the ResourceWasher object is a derived ResourceDictionary so we add it to the app's merged dictionaries.
            // At this point the source dictionary merged into the App resources is one big StaticResource with all of the 
            // styles washed (based on resource keys). Now we can load XAMLs that consume the changed source of static resources.
        }

        /// <summary>
        /// A maximized state is switched straight back to Normal, so the window keeps the
        /// menu-plus-margin size set in BuildMenu.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Maximized)
            {
                WindowState = System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// Rebuilds the whole ring from scratch on each call. It reloads the data, clears all
        /// items, and reapplies opacity, size, position, topmost and wedge count from the settings.
        /// It then adds the Config branch and the top-level data rows with their groups. It runs at
        /// start-up and after every dialog or committed gauge value, so only what is stored in the
        /// settings or the data survives a rebuild.
        /// </summary>
        public void BuildMenu()
        {

            // ReadMenu and ReadParents on clsD load the table that the loops below read as
            // clsD.dtM.
            clsD.ReadMenu("");
            clsD.ReadParents(); 

            rMenu.AllowDrop = true;
            this.rMenu.Items.Clear();

            //-- Opacity

            var _Opacity = RadialMenu_C.Properties.Settings.Default.Opacity;
            // Opacity is stored as a percentage, so 80 becomes 0.8. A value of 0 or less is
            // treated as 100, fully opaque.
            if (_Opacity > 0) { this.rMenu.Opacity = _Opacity / 100; } else { _Opacity = 100; this.rMenu.Opacity = _Opacity / 100; };

            //--- size

            var _Height = RadialMenu_C.Properties.Settings.Default.Height;
            // A saved size of 0 or less falls back to 350 with a 360 window. A saved height of 420
            // makes the menu 420 and the window 430.
            if (_Height > 0) { this.rMenu.Height = _Height;  RadialHeight = _Height;  this.Height = _Height + 10; } else { this.rMenu.Height = 350; RadialHeight = 350;  this.Height = 360; _Height = 350; };

            var _Width = RadialMenu_C.Properties.Settings.Default.Width;
            if (_Width > 0) { this.rMenu.Width = _Width; RadialWidth = _Width; this.Width = _Width + 10;} else { this.rMenu.Width = 350; RadialWidth = 350; this.Width = 360; _Width = 350; };

            var _Left = RadialMenu_C.Properties.Settings.Default.PositionX;
            var _Top = RadialMenu_C.Properties.Settings.Default.PositionY;

            // Saved coordinates are applied only when they are positive. A position of 0 leaves
            // the window wherever it already is.
            if (_Left > 0)
            {
                this.Left = _Left;

            };

            if (_Top > 0)
            {
                this.Top = _Top;

            };

            // Pulls the window back into the work area. The overflow test uses the window width
            // (menu plus 10), and the new left edge is computed from the menu width. With a 1920
            // work area, a 350 menu and a saved X of 1700, 1700+360 exceeds 1920, so Left becomes
            // 1570.
            if (_Left + this.Width > SystemParameters.WorkArea.Width)
            {
                _Left = SystemParameters.WorkArea.Width - _Width;
                this.Left = _Left;
            }

            if (_Top + this.Height > SystemParameters.WorkArea.Height)
            {
               _Top = SystemParameters.WorkArea.Height - _Height;
                this.Top = _Top;
            }

            // The TopMost setting keeps the window above other windows.
            this.Topmost = RadialMenu_C.Properties.Settings.Default.TopMost;

            // Same effect as RadialItemCount, read straight from the settings. The Opacity gauge
            // below spans this many wedges.
            this.rMenu.MinWedgeCount = RadialMenu_C.Properties.Settings.Default.ItemCount;


            // After a rebuild no sub-ring is selected and the root level shows.
            this.rMenu.CurrentOpenMenuItem = null;

            //--Config

            RadialMenuItem itmConfig = new RadialMenuItem()
            {
                Header = "Config",
                Name = "itmConfig",
                Icon = GetImageFromDictionary("Settings"),
                Visibility = System.Windows.Visibility.Visible

            };
            // Config is always the first root item, and its MouseDown handler opens its sub-ring.
            // Its children carry Uid "-1" instead of a data id and get none of the data-item
            // handlers, so right-clicking them opens no edit dialog.
            itmConfig.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.ItmConfig_Click));
            this.rMenu.Items.Add(itmConfig);


            //-----------  AddProgram(BG/file/macro)
            RadialMenuItem itmAddItem = new RadialMenuItem() { Header = "Add item", Name = "itmAddItem" };
            // Behaves like the context menu entry: a left press opens the AddItem dialog and then
            // rebuilds the ring.
            itmAddItem.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.ItmProgAdd_Click));
            itmAddItem.Icon = GetImageFromDictionary("ProgAdd");
            itmAddItem.Uid = "-1";
            itmConfig.Items.Add(itmAddItem);

            RadialMenuItem itmAddMacro = new RadialMenuItem() { Header = "Add macro", Name = "itmAddMacro" };
            itmAddMacro.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.ItmMacroAdd_Click));
            itmAddMacro.Icon = GetImageFromDictionary("ProgAdd");
            itmAddMacro.Uid = "-1";
            itmConfig.Items.Add(itmAddMacro);

            //----------- AddGroup
            RadialMenuItem itmAddGroup = new RadialMenuItem() { Header = "Add group", Name = "itmAddGroup" };
            itmAddGroup.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.ItmGroupAdd_Click));
            itmAddGroup.Icon = GetImageFromDictionary("GroupAdd");
            itmAddGroup.Uid = "-1";
            itmConfig.Items.Add(itmAddGroup);

            //---- Opacity

            RadialMenuNumericItem itmOpacity = new RadialMenuNumericItem() { Header = "Opacity", Name = "itmOpacity"};
            // Numeric item holding the opacity gauge; clicking it opens the gauge's ring.
            itmOpacity.Icon = GetImageFromDictionary("Opacity");
            itmOpacity.Uid = "-1";
            itmOpacity.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.ItmOpacity_Click));

            RadialMenuNumericGauge Opacitygauge = new RadialMenuNumericGauge();

            var _forOpactity = "";
            // Builds a space-separated tick list from 25 to 100 in steps of 3 ("25 28 31 ... 97
            // 100"), 26 ticks in all. It matches the 25% floor enforced in
            // RadialMenuNumericItem_PendingValueChanged.
            for (int i = 25; i <= 100; i = i + 3)
            {
                _forOpactity = _forOpactity + i.ToString() + " ";

            }

            Opacitygauge.Ticks = DoubleCollection.Parse(_forOpactity);
             
            Opacitygauge.WedgeIndex = 0;
            // The gauge starts at wedge 0 and spans MinWedgeCount wedges.
            Opacitygauge.WedgeSpan = this.rMenu.MinWedgeCount;

            // Dragging the gauge changes opacity live through PendingValueChanged. Committing a
            // value through ValueChanged rebuilds the whole menu.
            Opacitygauge.PendingValueChanged += (sender, value) => { RadialMenuNumericItem_PendingValueChanged(Opacitygauge, Opacitygauge.PendingValue); };
            Opacitygauge.ValueChanged += (sender, value) => { RadialMenuNumericItem_ValueChanged(Opacitygauge, Opacitygauge.Value); };

            itmOpacity.Items.Add(Opacitygauge);
            itmConfig.Items.Add(itmOpacity);



            //------------ Settings

            RadialMenuItem itmSettings = new RadialMenuItem() { Header = "Settings", Name = "itmSettings" };
            itmSettings.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.ItmSettings_Click));
            itmSettings.Icon = GetImageFromDictionary("Settings");
            itmSettings.Uid = "-1";
            itmConfig.Items.Add(itmSettings);

            //------------ Info

            RadialMenuItem itmInfo = new RadialMenuItem() { Header = "Info", Name = "itmInfo" };
            itmInfo.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.ItmInfo_Click));
            itmInfo.Icon = GetImageFromDictionary("Info");
            itmInfo.Uid = "-1";
            itmConfig.Items.Add(itmInfo);

            //------------ Close

            RadialMenuItem itmClose = new RadialMenuItem() { Header = "Close", Name = "itmClose" };
            itmClose.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.ItmClose_Click));
            itmClose.Icon = GetImageFromDictionary("Close");
            itmClose.Uid = "-1";
            itmConfig.Items.Add(itmClose);



            //------- Read items

            if (clsD.dtM != null)
            {
                // Rows are copied into a table sorted by description, so root items appear
                // alphabetically. Root rows are those whose parent_id converts to empty text,
                // which includes DBNull. AddItemToMenu adds their children.
                DataView dv = clsD.dtM.DefaultView;
                dv.Sort = "description asc";
                DataTable sortedDt = dv.ToTable();

                foreach (DataRow row in sortedDt.Rows)
                {
                    if (row.RowState != DataRowState.Deleted && row["parent_id"].ToString()=="")
                    {
                        AddItemToMenu(row);
                    }

                }

                // Once the rows are added, the data file in the user's roaming AppData "Radial
                // menu" folder is copied over the backup file, replacing any earlier backup.
                // File.Copy throws if the data file is missing, and nothing here catches it.
                var _dataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Radial menu\\";
                File.Copy(_dataPath + "rmenu_data.xml", _dataPath + "rmenu_data_bck.xml", true);

            }
        }



        /// <summary>
        /// Opens the clicked item's sub-ring and marks the event handled, so it stops routing up to
        /// the menu.
        /// </summary>
        private void ItmSize_Click(object sender, MouseButtonEventArgs e)
        {
            RadialMenuItem itm = (RadialMenuItem)sender;
            this.rMenu.CurrentOpenMenuItem = itm;
            e.Handled = true;
        }

        /// <summary>
        /// Same behaviour for the Opacity item, which shows its gauge ring.
        /// </summary>
        private void ItmOpacity_Click(object sender, MouseButtonEventArgs e)
        {
            RadialMenuItem itm = (RadialMenuItem)sender;
            this.rMenu.CurrentOpenMenuItem = itm;
            e.Handled = true;
        }
        /// <summary>
        /// Same behaviour for Config, which shows its children.
        /// </summary>
        private void ItmConfig_Click(object sender, MouseButtonEventArgs e)
        {
            RadialMenuItem itm = (RadialMenuItem)sender;
            this.rMenu.CurrentOpenMenuItem = itm;
            e.Handled = true;
        }


        /// <summary>
        /// Live opacity change from the gauge. NaN values are ignored, and values below 25 are
        /// raised to 25, so 10 gives an opacity of 0.25. Each accepted value is saved to the
        /// settings at once.
        /// </summary>
        private void RadialMenuNumericItem_PendingValueChanged(object sender, double value)
        {
            if (!double.IsNaN(value))
            {
                var _Opacity = value;
                if (_Opacity < 25) { _Opacity = 25; };
                this.rMenu.Opacity = _Opacity /100 ;

                RadialMenu_C.Properties.Settings.Default.Opacity = _Opacity;
                RadialMenu_C.Properties.Settings.Default.Save();
            }
        }


        /// <summary>
        /// A committed gauge value rebuilds the menu, which reads Opacity back from the settings.
        /// </summary>
        private void RadialMenuNumericItem_ValueChanged(object sender, double value)
        {
            BuildMenu();
        }

        /// <summary>
        /// Size change from a gauge. A value of 0 keeps the current height, and a jump of more than
        /// 50 either way is ignored. At a height of 350, 390 is accepted, while 420 stays at 350.
        /// The menu is made square at that size and the window 10 larger.
        /// </summary>
        private void RadialMenuSize_PendingValueChanged(object sender, double value)
        {

            if (!double.IsNaN(value))
            {

                var _Size = value;
                if (_Size == 0) { _Size = this.rMenu.Height; };


                if (_Size < this.rMenu.Height && (this.rMenu.Height - _Size) > 50)
                {
                    _Size = this.rMenu.Height;
                }
                if (_Size > this.rMenu.Height  && (_Size - this.rMenu.Height) > 50)
                {
                    _Size = this.rMenu.Height;
                }

                this.rMenu.Height = _Size;
                this.rMenu.Width = _Size;

                this.Height = _Size + 10;
                this.Width = _Size + 10;


                // The window is then moved back onto the primary screen bounds; BuildMenu uses the
                // work area instead.
                if (Top < 0) { Top = 0; };
                if (Left < 0) { Left = 0; };

                if (Top + this.Height > SystemParameters.PrimaryScreenHeight)
                {
                    var _Top = SystemParameters.PrimaryScreenHeight - this.Height;
                    Top = _Top;
                }

                if (Left + this.Width > SystemParameters.PrimaryScreenWidth)
                {
                    var _Left = SystemParameters.PrimaryScreenWidth - this.Width;
                    Left = _Left;
                }



                // The size and the clamped position are saved together, so the next BuildMenu
                // restores them.
                RadialMenu_C.Properties.Settings.Default.Height = _Size;
                RadialMenu_C.Properties.Settings.Default.PositionX = Left;
                RadialMenu_C.Properties.Settings.Default.PositionY = Top;
                RadialMenu_C.Properties.Settings.Default.Save();


            }
        }


        /// <summary>
        /// A committed size rebuilds the menu from the settings.
        /// </summary>
        private void RadialMenuSize_ValueChanged(object sender, double value)
        {
            BuildMenu();
        }

        /// <summary>
        /// Adds one data row as a ring item, under parentItem when one is given. Rows with no url
        /// recurse to add their children. An exception on a row shows a message and clears
        /// bItemSuccess instead of stopping the build.
        /// </summary>
        private void AddItemToMenu(DataRow row, RadialMenuItem parentItem=null)
        {
            // Any exception for this row lands in the catch below. Items added before the failure
            // stay in the menu.
            try
            {

            

            // The name is "itm" followed only by the ASCII letters of the description, so "My App
            // 2!" becomes "itmMyApp".
            RadialMenuItem item = new RadialMenuItem()
            {
                Header = row["description"],
                Name = "itm" + StringExtension.RemoveSpecialCharacters(row["description"].ToString())
            };


            // Uid holds the row id as text; Item_LeftClick uses it to look the row up again.
            item.Uid = row["id"].ToString();

            // Rows with a url or a macro become launchable leaves. The Tag marks the kind: "macro"
            // plus the macro text, or the url itself. Group rows keep a null Tag, which is how
            // both click handlers tell groups apart.
            if (row["url"] != DBNull.Value || row["macro"] != DBNull.Value)
            {

                if (row["macro"] != DBNull.Value) { item.Tag = "macro" + row["macro"]; } else { item.Tag = row["url"]; };

                Image img = new Image();
                byte[] imgsmall = null;
                byte[] imglarge = null;
                // The icon columns hold image bytes; a null column leaves its array null.
                if (row["icon_small"] != DBNull.Value) { imgsmall = (byte[])row["icon_small"]; };
                if (row["icon_large"] != DBNull.Value) { imglarge = (byte[])row["icon_large"]; };

                // With "auto", a menu at most 400 wide uses the small image (falling back to the
                // large one), and a wider menu uses only the large image. "small" uses only the
                // small image, and any other value only the large one. A 450-wide menu whose row
                // has only a small icon shows no icon.
                if (RadialMenu_C.Properties.Settings.Default.IconSize == "auto")
                {

                    if (this.rMenu.Width <= 400)
                    {
                        if (imgsmall != null)
                        {
                            img.Source = clsU.ByteArrayToBitmapSource(imgsmall);
                        }
                        else if (imglarge != null)
                        {
                            img.Source = clsU.ByteArrayToBitmapSource(imglarge);
                        }

                    };

                    if (this.rMenu.Width > 400 && this.rMenu.Width <= 500)
                    {
                        if (imglarge != null)
                        {
                            img.Source = clsU.ByteArrayToBitmapSource(imglarge);
                        }

                    };


                    if (this.rMenu.Width > 500)
                    {
                        if (imglarge != null)
                        {
                            img.Source = clsU.ByteArrayToBitmapSource(imglarge);
                        }

                    };
                }
                else if (RadialMenu_C.Properties.Settings.Default.IconSize == "small")
                {
                    if (imgsmall != null)
                    {
                        img.Source = clsU.ByteArrayToBitmapSource(imgsmall);
                    }


                }
                else
                {
                    if (imglarge != null)
                    {
                        img.Source = clsU.ByteArrayToBitmapSource(imglarge);
                    }


                };

                // If no image was decoded, the item stays without an icon. The Group icon is used
                // only for rows with neither url nor macro.
                if (img.Source != null)
                {

                    item.Icon = img;
                };

            }
            else
            {
                item.Icon = GetImageFromDictionary("Group");

            };

            // Data items get left and right button handlers for launching and editing; the Config
            // items lack these.
            item.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.Item_LeftClick));
            item.AddHandler(UIElement.MouseRightButtonDownEvent, new MouseButtonEventHandler(this.Item_RightClick));
            //associate the handler with the element

            if(parentItem==null)
            {
                // Root items go on the ring itself; children go onto their group item.
                this.rMenu.Items.Add(item);
            }
            else
            {
                parentItem.Items.Add(item);

            };

            // Every row without a url, whether a group or a macro, is scanned for children. Each
            // level re-sorts the whole table and adds every row whose parent_id text equals this
            // row's id, recursing, so groups nest to any depth.
            if (row["url"] == DBNull.Value)
            {

                DataView dv = clsD.dtM.DefaultView;
                dv.Sort = "description asc";
                DataTable sortedDt = dv.ToTable();


                foreach (DataRow crow in sortedDt.Rows)
                {
                    if ((crow.RowState != DataRowState.Deleted) && (crow["parent_id"].ToString() == row["id"].ToString()))
                    {
                        AddItemToMenu(crow, item);
                    }
                }

            };


            }
            catch
            {
                // The message includes the row's description so the failing row can be identified.
                // The build then continues with the next row.
                MessageBox.Show("Fout " + row["Description"].ToString());
                bItemSuccess = false;
            }

        }


        /// <summary>
        /// Left click: an item with a Tag is run, and a group item (null Tag) opens its sub-ring.
        /// </summary>
        private void Item_LeftClick(object sender, MouseButtonEventArgs e)
        {
            RadialMenuItem itm = (RadialMenuItem)sender;

            if (itm.Tag != null)
            {
                // Rows.Find searches the table's primary key with the Uid text, so dtM must have a
                // primary key. If no row is found, nothing happens.
                DataRow drow = clsD.dtM.Rows.Find(itm.Uid);
                if(drow!=null)
                {
                    // For macro items, the target window title, the URL column and the macro text
                    // go to SendKeyStroke.
                    if(itm.Tag.ToString().StartsWith("macro"))
                    {
                        SendKeyStrokes.clsSendKeyStrokes.SendKeyStroke(drow["windowtitle"].ToString(), drow["URL"].ToString(), drow["macro"].ToString());
                    }
                    else
                    {
                        Process process = new Process();
                        ProcessStartInfo startInfo = new ProcessStartInfo();

                        // Other items start the URL column as a process, with the Parameters
                        // column as arguments.
                        startInfo.FileName = drow["URL"].ToString();
                        startInfo.Arguments = drow["Parameters"].ToString();

                        try
                        {
                            Process.Start(startInfo);
                            // With CloseOnItemStart set, the ring closes after a successful start.
                            // A failed start shows a message and leaves the ring open.
                            if (RadialMenu_C.Properties.Settings.Default.CloseOnItemStart == true)
                            {
                                this.rMenu.CurrentOpenMenuItem = null;
                                this.rMenu.IsOpen = false;
                                e.Handled = true;
                            }

                        }
                        catch
                        {
                            MessageBox.Show("Unable to open file.");
                        };
                    };
                };
            }
            else
            {

                // Group item: make it the open sub-ring so its children show.
                this.rMenu.CurrentOpenMenuItem = itm;
                e.Handled = true;

            }
        }



        /// <summary>
        /// Right click opens the edit dialog for the item's kind, passing the header and row id so
        /// the dialog edits that row. Macros get AddMacro, other leaves get AddItem and groups get
        /// AddGroup. The dialogs are modal, and the menu is rebuilt afterwards whatever the
        /// outcome.
        /// </summary>
        private void Item_RightClick(object sender, MouseButtonEventArgs e)
        {
            RadialMenuItem itm = (RadialMenuItem)sender;

            if (itm.Tag != null)
            {
                if (itm.Tag.ToString().StartsWith("macro"))
                {
                    AddMacro controlDialog = new AddMacro();
                    controlDialog.Description = itm.Header.ToString();
                    controlDialog.itemID = itm.Uid;
                    controlDialog.ShowDialog();
                }
                else
                {
                    AddItem controlDialog = new AddItem();
                    controlDialog.Description = itm.Header.ToString();
                    controlDialog.itemID = itm.Uid;
                    controlDialog.ShowDialog();
                }

            }
            else
            {
                AddGroup controlDialog = new AddGroup();
                controlDialog.Description = itm.Header.ToString();
                controlDialog.itemID = itm.Uid;
                controlDialog.ShowDialog();


            }
            BuildMenu();
            e.Handled = true;
        }


        /// <summary>
        /// The current position is saved before closing, so BuildMenu restores it on the next
        /// start.
        /// </summary>
        private void ItmClose_Click(object sender, MouseButtonEventArgs e)
        {
          
                RadialMenu_C.Properties.Settings.Default.PositionX = Left;
                RadialMenu_C.Properties.Settings.Default.PositionY = Top;
                RadialMenu_C.Properties.Settings.Default.Save();
            
            this.Close();
        }

        /// <summary>
        /// A right press returns at once. Otherwise the modal dialog adds a group, focus returns to
        /// this window, and the menu is rebuilt to show the new group.
        /// </summary>
        private void ItmGroupAdd_Click(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed) { return; } else
            {

                AddGroup controlDialog = new AddGroup();
                controlDialog.ShowDialog();

                e.Handled = true;

                this.Activate();
                BuildMenu();
            }
        }

        /// <summary>
        /// Same flow with the AddItem dialog.
        /// </summary>
        private void ItmProgAdd_Click(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed) { return; } else
            {

                AddItem controlDialog = new AddItem();
                controlDialog.ShowDialog();
                e.Handled = true;

                this.Activate();
                BuildMenu();

            }
        }

        /// <summary>
        /// Same flow with the AddMacro dialog.
        /// </summary>
        private void ItmMacroAdd_Click(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed) { return; } else
            {

                AddMacro controlDialog = new AddMacro();
                controlDialog.ShowDialog();
                e.Handled = true;

                this.Activate();
                BuildMenu();

            }
        }

        /// <summary>
        /// About opens modelessly, so the menu stays usable. CloseOnItemStart closes the ring here
        /// too.
        /// </summary>
        private void ItmInfo_Click(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed) { return; } else
            {


                About _cDialog = new About();
                _cDialog.Show();


                if (RadialMenu_C.Properties.Settings.Default.CloseOnItemStart == true)
                {
                    this.rMenu.CurrentOpenMenuItem = null;
                    this.rMenu.IsOpen = false;
                    e.Handled = true;
                }

            }
        }
        /// <summary>
        /// The settings window is modeless and owned by this window, so it stays above it and
        /// closes with it.
        /// </summary>
        private void ItmSettings_Click(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed) { return; } else
            {

                SettingsAdv _cDialog = new SettingsAdv();
                _cDialog.Owner = this;
                _cDialog.Show();
            }
        }


        /// <summary>
        /// Returns a new Image for a key from one of the icon dictionaries. The 16 set is used when
        /// IconSize is "small", or "auto" with the menu at most 400 wide; the 32 set otherwise. A
        /// missing key gives an Image with no source. An entry that is not a BitmapImage makes the
        /// cast throw.
        /// </summary>
        private Image GetImageFromDictionary(string strKey)
        {
            Image imgIcon = new Image();
            BitmapImage ImageSource=null;

            if (RadialMenu_C.Properties.Settings.Default.IconSize == "auto")
            {
                if (this.rMenu.Width <= 400) { ImageSource = (BitmapImage)_Icon16Dictionary[strKey]; }

                if (this.rMenu.Width > 400 && this.rMenu.Width <= 500) { ImageSource = (BitmapImage)_Icon32Dictionary[strKey]; }
                
                if (this.rMenu.Width > 500) { ImageSource = (BitmapImage)_Icon32Dictionary[strKey]; }

                  
            }
            else if (RadialMenu_C.Properties.Settings.Default.IconSize == "small")
            { ImageSource = (BitmapImage)_Icon16Dictionary[strKey]; }
            else
            { ImageSource = (BitmapImage)_Icon32Dictionary[strKey]; };

            imgIcon.Source = ImageSource;

            return imgIcon;

        }

        /// <summary>
        /// Dropping a file on the menu opens a pre-filled AddItem dialog, using only the first
        /// dropped path. Shortcuts are resolved to their target, internet shortcut files are read
        /// for their address and icon, and any other path is used as it is. The new item's parent
        /// comes from the item under the cursor, or else from the open sub-ring.
        /// </summary>
        private void RMenu_Drop(object sender, DragEventArgs e)
        {

          

            //sender being a XamRadiaMenu
            //get for the current item if there is one
            RadialMenuItem _CurrenItem = null;
            // Walks up from the element under the mouse to the nearest RadialMenuItem; the result
            // is null when the drop lands outside any item.
            _CurrenItem = Infragistics.Windows.Utilities.GetAncestorFromType(Mouse.DirectlyOver as DependencyObject, typeof(RadialMenuItem), true) as RadialMenuItem;
        
          
            // Only file drops are handled; other data formats do nothing.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                AddItem controlDialog = new AddItem();

                string _tmptxt;

                string[] filePaths = (string[])(e.Data.GetData(DataFormats.FileDrop));
                // The extension test is case-sensitive and has no dot, so "App.LNK" falls through
                // to the plain-path branch.
                if (filePaths[0].EndsWith("lnk"))
                {
                    // Windows Script Host reads the shortcut to get its target path.
                    IWshRuntimeLibrary.WshShell wsh = new IWshRuntimeLibrary.WshShell();
                    _tmptxt = ((IWshRuntimeLibrary.WshShortcut)wsh.CreateShortcut(filePaths[0])).TargetPath.ToString();
                    if (!File.Exists(_tmptxt))
                    {
                        // When the target does not exist, " (x86)" is removed from the path before
                        // use. A target under "Program Files (x86)" becomes the same path under
                        // "Program Files".
                        _tmptxt = _tmptxt.Replace(" (x86)", "");
                        controlDialog.txtURL.Text = _tmptxt;
                        controlDialog.DoProcessFile(false);
                    }
                    else
                    {
                        controlDialog.txtURL.Text = _tmptxt;
                        controlDialog.DoProcessFile(false);
                    }
                }
                else if (filePaths[0].EndsWith("url"))
                {
                    // For an internet shortcut, the file name without its extension becomes the
                    // description, and the file is read line by line.
                    controlDialog.txtDescription.Text = Path.GetFileNameWithoutExtension(filePaths[0]);
                    string line;
                    StreamReader file = new StreamReader(filePaths[0]);
                    while ((line = file.ReadLine()) != null)
                    {
                        // A line starting with "url" in any case sets the address to the text
                        // after the first '='.
                        if (line.ToLower().StartsWith("url")) { controlDialog.txtURL.Text = line.Substring(line.IndexOf('=') + 1); }
                        // For an "iconfile" line, the path is the lowercased line with "iconfile="
                        // removed. If that file exists, its large and small icons fill both the
                        // dialog's previews and its bitmap sources; otherwise DoProcessFile fills
                        // them.
                        if (line.ToLower().StartsWith("iconfile"))
                        {
                            if (File.Exists(line.ToLower().Replace("iconfile=", "")))
                            {
                                var _tmpbmp = IconTools.GetIconForFile(line.ToLower().Replace("iconfile=", ""), ShellIconSize.LargeIcon);
                                
                                controlDialog.imgIcon.Source = clsTools.ToImageSource(_tmpbmp);

                              controlDialog.bmpSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(_tmpbmp.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

                                var _tmpbmp16 = IconTools.GetIconForFile(line.ToLower().Replace("iconfile=", ""), ShellIconSize.SmallIcon);

                                controlDialog.imgIcon16.Source = clsTools.ToImageSource(_tmpbmp16);

                                controlDialog.bmpSource16 = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(_tmpbmp16.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

                            }
                            else { controlDialog.DoProcessFile(false); };

                        }

                    }
                    // If the file gave no icon, DoProcessFile supplies one.
                    if (controlDialog.bmpSource == null)
                    {
                        controlDialog.DoProcessFile(false);
                    }

                    file.Close();
                }
                else
                {
                    _tmptxt = filePaths[0];
                    controlDialog.txtURL.Text = _tmptxt;
                    controlDialog.DoProcessFile(false);

                }


                // The item under the cursor is chosen as parent first, then the item of the open
                // sub-ring, and its header text goes to FindParentByDescription. With neither, the
                // dialog keeps its own parent choice.
                if (_CurrenItem != null)
                {
                    controlDialog.FindParentByDescription(_CurrenItem.Header.ToString());
                    controlDialog.DoProcessFile(false);
                }
                else if (this.rMenu.CurrentOpenMenuItem != null)
                {
                    RadialMenuItem _CurrenItem2 = (RadialMenuItem)this.rMenu.CurrentOpenMenuItem;
                    controlDialog.FindParentByDescription(_CurrenItem2.Header.ToString());
                    controlDialog.DoProcessFile(false);
                };


               

                // Modal; afterwards focus returns to this window and the menu is rebuilt to
                // include the new item.
                controlDialog.ShowDialog();

                this.Activate();

                BuildMenu();



            }
        }


        /// <summary>
        /// Cursor position relative to the window at the last left press, used as the origin for
        /// the drag threshold in RMenu_MouseMove.
        /// </summary>
        Point _startPoint;

        private void RMenu_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Recorded in the preview stage, so the start point is stored before any menu item
            // handles the press.
            _startPoint = e.GetPosition(null);
        }

        /// <summary>
        /// True once RMenu_MouseMove has started moving the window.
        /// </summary>
        private bool bDragging = false;

        /// <summary>
        /// Any left release ends dragging and saves the window position, so a moved window reopens
        /// in the same place.
        /// </summary>
        private void RMenu_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            bDragging = false;

            RadialMenu_C.Properties.Settings.Default.PositionX = Left;
            RadialMenu_C.Properties.Settings.Default.PositionY = Top;
            RadialMenu_C.Properties.Settings.Default.Save();

        }

        /// <summary>
        /// While the window is being dragged, a pending drag-and-drop is told to drop, and the flag
        /// is then cleared.
        /// </summary>
        private void RMenu_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (bDragging) { e.Action = DragAction.Drop; }
            bDragging = false;
        }

        /// <summary>
        /// Moves the window once the left button is held and the cursor has passed the system
        /// minimum drag distance. If that minimum is 4, moving 5 pixels starts the move and 3 does
        /// not. DragMove then lets the user move the window.
        /// </summary>
        private void RMenu_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Vector diff = e.GetPosition(null) - _startPoint;
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    bDragging = true;
                    this.DragMove();
                }

            }
        }


        /// <summary>
        /// With CloseOnOutside set, losing activation, for example by clicking another window,
        /// closes an open ring and clears its sub-ring.
        /// </summary>
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);

            if (RadialMenu_C.Properties.Settings.Default.CloseOnOutside == true)
            {
                if(this.rMenu.IsOpen==true)
                {
                    this.rMenu.CurrentOpenMenuItem = null;
                    this.rMenu.IsOpen = false;
                }
                
            }
        }


    }







    /// <summary>
    /// Extension used to turn item descriptions into element names in AddItemToMenu.
    /// </summary>
    public static class StringExtension
    {
        public static string RemoveSpecialCharacters(this string str)
        {
            // Removes every character that is not an ASCII letter, including digits, spaces and
            // accented letters. "Élan 2 Go" gives "lanGo", and "123" gives an empty string.
            return System.Text.RegularExpressions.Regex.Replace(str, "[^a-zA-Z]", "", System.Text.RegularExpressions.RegexOptions.Compiled);
        }

    }




}
