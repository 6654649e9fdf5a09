using System;
using Xamarin.Forms;

namespace Pelnoro.Components
{
    /// <summary>
    /// A borderless entry with an underline in UnderlineColor, that raises UnfocusChanged when it
    /// loses the focus.
    /// </summary>
    public class BDBorderlessEntry : BorderlessEntry
    {
        public static readonly BindableProperty UnderlineColorProperty =
            BindableProperty.Create(nameof(UnderlineColor), typeof(Color), typeof(BDBorderlessEntry), Color.Default);

        public event EventHandler<FocusEventArgs> UnfocusChanged;

        public BDBorderlessEntry()
        {
            Unfocused += (sender, args) => UnfocusChanged?.Invoke(this, args);
        }

        public Color UnderlineColor
        {
            get => (Color)GetValue(UnderlineColorProperty);
            set => SetValue(UnderlineColorProperty, value);
        }
    }
}
