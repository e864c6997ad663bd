// Stand-in for Syncfusion.SfPicker.XForms: the picker as a plain bindable view; setting SelectedItem
// raises SelectionChanged, as a turn of its wheels does; nothing is drawn.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfPicker.XForms
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public object OldValue { get; set; }
        public object NewValue { get; set; }
    }

    public class SfPicker : View
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfPicker), null,
            propertyChanged: (b, o, n) => ((SfPicker)b).SelectionChanged?.Invoke(b, new SelectionChangedEventArgs { OldValue = o, NewValue = n }));

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// ItemsSource, HeaderText and the options below are plain properties in this stub, so
        /// bindings to them do nothing; in Syncfusion's picker they are bindable properties.
        /// </summary>
        public object ItemsSource { get; set; }
        public object ColumnHeaderText { get; set; }
        public string HeaderText { get; set; }
        public FontAttributes SelectedItemFontAttribute { get; set; }
        public bool ShowColumnHeader { get; set; }
        public bool ShowHeader { get; set; }
        public bool EnableLooping { get; set; }
        public Color ColumnHeaderBackgroundColor { get; set; }
        public Color ColumnHeaderTextColor { get; set; }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }
}
