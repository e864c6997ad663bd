// Stand-in for Syncfusion.SfGauge.XForms: a circular gauge as a plain bindable view with its headers,
// scales and pointers, holding the values the app sets; nothing is drawn.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfGauge.XForms
{
    public enum NeedleType
    {
        Bar,
        Triangle,
        Rectangle
    }

    public class SfCircularGauge : View
    {
        public bool IsCenterAligned { get; set; }
        public ObservableCollection<Header> Headers { get; } = new ObservableCollection<Header>();
        public ObservableCollection<Scale> Scales { get; } = new ObservableCollection<Scale>();
    }

    public class Header : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Header), "");

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Point Position { get; set; }
        public Color ForegroundColor { get; set; }
        public double TextSize { get; set; }
    }

    public class Scale : Element
    {
        public bool ShowRim { get; set; }
        public bool ShowLabels { get; set; } = true;
        public bool ShowTicks { get; set; } = true;
        public Color RimColor { get; set; }
        public double RadiusFactor { get; set; }
        public double RimThickness { get; set; }
        public Color LabelColor { get; set; }
        public int MaximumLabels { get; set; }
        /// <summary>
        /// Unlike the library, which exposes these scale settings as bindable properties, this stub
        /// makes them plain properties without change notification, so a XAML binding on one of
        /// them fails instead of updating.
        /// </summary>
        public double StartValue { get; set; }
        public double EndValue { get; set; } = 100;
        public double Interval { get; set; }
        [TypeConverter(typeof(FontSizeConverter))]
        public double LabelFontSize { get; set; }
        public ObservableCollection<Pointer> Pointers { get; } = new ObservableCollection<Pointer>();
    }

    public abstract class Pointer : Element
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(Pointer), 0.0);

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public Color Color { get; set; }
    }

    public class RangePointer : Pointer
    {
        public double RangeStart { get; set; }
        public double Offset { get; set; }
        public double Thickness { get; set; }
    }

    public class NeedlePointer : Pointer
    {
        public NeedleType Type { get; set; }
    }
}
