// Stand-in for the Infragistics WPF framework parts (Infragistics.Windows), which no package
// registry serves: the tab control is a WPF TabControl, and the resource washer copies a
// dictionary with its colours and solid brushes washed to one colour.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://infragistics.com/Windows", "Infragistics.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml/wpf", "Infragistics.Windows.Controls")]

namespace Infragistics.Windows
{
    public static class Utilities
    {
        /// <summary>
        /// The nearest element of the given type, from descendant itself up through the visual
        /// tree, or the logical tree where an element has no visual parent. Null when none is.
        /// </summary>
        public static DependencyObject GetAncestorFromType(DependencyObject descendant, Type type, bool allowSubclasses)
        {
            for (DependencyObject element = descendant; element != null; element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element))
            {
                if (element.GetType() == type || (allowSubclasses && type.IsInstanceOfType(element)))
                {
                    return element;
                }
            }
            return null;
        }
    }
}

namespace Infragistics.Windows.Controls
{
    public class XamTabControl : TabControl
    {
    }

    public class TabItemEx : TabItem
    {
    }
}

namespace Infragistics.Windows.Themes
{
    public enum WashMode
    {
        Color
    }

    public class ResourceWasher : ResourceDictionary
    {
        private ResourceDictionary _sourceDictionary;

        public Color WashColor { get; set; }

        public WashMode WashMode { get; set; }

        public bool AutoWash { get; set; }

        /// <summary>
        /// With AutoWash on, setting this replaces the washer's entries with the source's, washed.
        /// </summary>
        public ResourceDictionary SourceDictionary
        {
            get { return _sourceDictionary; }
            set
            {
                _sourceDictionary = value;
                if (AutoWash)
                {
                    Clear();
                    foreach (object key in value.Keys)
                    {
                        object entry = value[key];
                        if (entry is Color)
                        {
                            entry = Wash((Color)entry);
                        }
                        else if (entry is SolidColorBrush)
                        {
                            entry = new SolidColorBrush(Wash(((SolidColorBrush)entry).Color));
                        }
                        this[key] = entry;
                    }
                }
            }
        }

        /// <summary>
        /// The wash colour with the original's transparency.
        /// </summary>
        private Color Wash(Color color)
        {
            return Color.FromArgb(color.A, WashColor.R, WashColor.G, WashColor.B);
        }
    }
}
