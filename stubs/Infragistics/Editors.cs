// Stand-in for the Infragistics editors (Infragistics.Controls.Editors), which no package registry
// serves: the combo editor is a WPF ComboBox and the numeric slider a WPF Slider.
using System;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls.Editors")]

namespace Infragistics.Controls.Editors
{
    public class XamComboEditor : ComboBox
    {
        public string ValuePath
        {
            get { return SelectedValuePath; }
            set { SelectedValuePath = value; }
        }
    }

    public class XamNumericSlider : Slider
    {
        public double MinValue
        {
            get { return Minimum; }
            set { Minimum = value; }
        }

        public double MaxValue
        {
            get { return Maximum; }
            set { Maximum = value; }
        }

        public XamSliderNumericThumb Thumb { get; set; }

        /// <summary>
        /// Raised on every change of the value, whether the thumb or the code moved it.
        /// </summary>
        public event EventHandler<ThumbValueChangedEventArgs<double>> ThumbValueChanged;

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            ThumbValueChanged?.Invoke(this, new ThumbValueChangedEventArgs<double>());
        }
    }

    public class XamSliderNumericThumb
    {
    }

    public class ThumbValueChangedEventArgs<T> : EventArgs
    {
    }
}
