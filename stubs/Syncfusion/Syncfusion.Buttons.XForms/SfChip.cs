// Stand-in for Syncfusion.Buttons.XForms: the chip as a plain bindable view that raises Clicked when
// tapped; nothing is drawn.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfChip : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfChip), "");

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public TextAlignment HorizontalTextAlignment { get; set; }
        public bool ShowCloseButton { get; set; }

        public event EventHandler Clicked;

        /// <summary>A tap on the chip.</summary>
        public void SendClicked()
        {
            if (IsEnabled)
                Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
