// Stand-in for the Infragistics radial and context menus (Infragistics.Controls.Menus), which no
// package registry serves. It is no renderer: the ring is a plain WPF menu whose groups open as
// submenus, with a centre button that opens and closes it, and the numeric gauge is a slider over
// its ticks.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls.Menus")]

namespace Infragistics.Controls.Menus
{
    /// <summary>
    /// Closed, only the centre button shows; open, the items show too. The centre button opens a
    /// closed ring and closes an open one. The background covers the whole ring either way, so a
    /// right click or a drop anywhere on it reaches the menu.
    /// </summary>
    public class XamRadialMenu : Menu
    {
        /// <summary>
        /// Closing the ring closes its open sub-rings too.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(XamRadialMenu),
            new PropertyMetadata(false, (d, e) => { if (!(bool)e.NewValue) { ((XamRadialMenu)d).CurrentOpenMenuItem = null; } }));

        private RadialMenuItem _currentOpenMenuItem;

        /// <summary>
        /// Whether the mouse press or release now passing the ring came to it unhandled.
        /// </summary>
        private bool _buttonArrivedUnhandled;

        /// <summary>
        /// MenuBase marks every left press and release that reaches the menu handled. The ring
        /// leaves those that came to it unhandled to the program's own handlers.
        /// </summary>
        static XamRadialMenu()
        {
            MouseButtonEventHandler arrived = (sender, e) => ((XamRadialMenu)sender)._buttonArrivedUnhandled = !e.Handled;
            MouseButtonEventHandler passOn = (sender, e) => e.Handled = e.Handled && !((XamRadialMenu)sender)._buttonArrivedUnhandled;
            EventManager.RegisterClassHandler(typeof(XamRadialMenu), MouseDownEvent, arrived, true);
            EventManager.RegisterClassHandler(typeof(XamRadialMenu), MouseUpEvent, arrived, true);
            EventManager.RegisterClassHandler(typeof(XamRadialMenu), MouseLeftButtonDownEvent, passOn, true);
            EventManager.RegisterClassHandler(typeof(XamRadialMenu), MouseLeftButtonUpEvent, passOn, true);
        }

        public XamRadialMenu()
        {
            IsMainMenu = false;

            FrameworkElementFactory items = new FrameworkElementFactory(typeof(ItemsPresenter));
            items.SetValue(VerticalAlignmentProperty, VerticalAlignment.Top);
            items.SetBinding(VisibilityProperty, new Binding("IsOpen") { RelativeSource = RelativeSource.TemplatedParent, Converter = new BooleanToVisibilityConverter() });

            FrameworkElementFactory centre = new FrameworkElementFactory(typeof(Button));
            centre.SetValue(WidthProperty, 40.0);
            centre.SetValue(HeightProperty, 40.0);
            centre.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) => IsOpen = !IsOpen));

            FrameworkElementFactory ring = new FrameworkElementFactory(typeof(Grid));
            ring.SetValue(Panel.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            ring.AppendChild(items);
            ring.AppendChild(centre);
            Template = new ControlTemplate(typeof(XamRadialMenu)) { VisualTree = ring };
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public int MinWedgeCount { get; set; }

        /// <summary>
        /// The item whose sub-ring is open. Null closes every open sub-ring.
        /// </summary>
        public RadialMenuItem CurrentOpenMenuItem
        {
            get { return _currentOpenMenuItem; }
            set
            {
                _currentOpenMenuItem = value;
                if (value != null)
                {
                    value.IsSubmenuOpen = true;
                    return;
                }
                foreach (MenuItem item in Items.OfType<MenuItem>())
                {
                    item.IsSubmenuOpen = false;
                }
            }
        }
    }

    public class RadialMenuItem : MenuItem
    {
        /// <summary>
        /// A press is left unhandled, so the handlers that the program adds for it run; a sub-ring
        /// is opened by the program itself.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
        }
    }

    public class RadialMenuNumericItem : RadialMenuItem
    {
    }

    /// <summary>
    /// PendingValue follows the thumb while it is dragged; Value is set when the drag ends.
    /// </summary>
    public class RadialMenuNumericGauge : ContentControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RadialMenuNumericGauge),
            new PropertyMetadata(double.NaN, (d, e) => ((RadialMenuNumericGauge)d).ValueChanged?.Invoke(d, (double)e.NewValue)));

        public static readonly DependencyProperty PendingValueProperty = DependencyProperty.Register("PendingValue", typeof(double), typeof(RadialMenuNumericGauge),
            new PropertyMetadata(double.NaN, (d, e) => ((RadialMenuNumericGauge)d).PendingValueChanged?.Invoke(d, (double)e.NewValue)));

        private readonly Slider _slider = new Slider() { IsSnapToTickEnabled = true, Width = 150 };

        public RadialMenuNumericGauge()
        {
            Content = _slider;
            _slider.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler((sender, e) => PendingValue = _slider.Value));
            _slider.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler((sender, e) => Value = _slider.Value));
        }

        public event EventHandler<double> ValueChanged;
        public event EventHandler<double> PendingValueChanged;

        public DoubleCollection Ticks
        {
            get { return _slider.Ticks; }
            set
            {
                _slider.Ticks = value;
                _slider.Minimum = value.Min();
                _slider.Maximum = value.Max();
            }
        }

        public int WedgeIndex { get; set; }

        public int WedgeSpan { get; set; }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double PendingValue
        {
            get { return (double)GetValue(PendingValueProperty); }
            set { SetValue(PendingValueProperty, value); }
        }
    }

    public class XamContextMenu : ContextMenu
    {
        public bool AllowsTransparency { get; set; }
    }

    public class XamMenuItem : MenuItem
    {
        /// <summary>
        /// A press is left unhandled, so the handlers that the program adds for it run.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
        }
    }

    public class XamMenuSeparator : Separator
    {
    }

    /// <summary>
    /// Its menu opens on a right click over the element it was set on, also when the menu is set
    /// after ContextMenuService.SetManager.
    /// </summary>
    public class ContextMenuManager
    {
        private XamContextMenu _contextMenu;

        internal FrameworkElement Element { get; set; }

        public XamContextMenu ContextMenu
        {
            get { return _contextMenu; }
            set
            {
                _contextMenu = value;
                if (Element != null)
                {
                    Element.ContextMenu = value;
                }
            }
        }
    }

    public static class ContextMenuService
    {
        public static void SetManager(FrameworkElement element, ContextMenuManager manager)
        {
            manager.Element = element;
            element.ContextMenu = manager.ContextMenu;
        }
    }
}
