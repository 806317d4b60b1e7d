// Stand-in for the Infragistics radial and context menus (Infragistics.Controls.Menus), which no
// package registry serves. It is no renderer: the ring is a plain WPF menu whose groups open as
// submenus, and the numeric gauge is a slider over its ticks.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls.Menus")]

namespace Infragistics.Controls.Menus
{
    public class XamRadialMenu : Menu
    {
        private RadialMenuItem _currentOpenMenuItem;

        public XamRadialMenu()
        {
            IsMainMenu = false;
        }

        public bool IsOpen { get; set; }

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
