/*
 * Shows placeholder text inside an Editor by writing the placeholder into Text and switching to
 * the HintTextColor resource. On focus it restores the saved color and empties Text. Because the
 * placeholder lives in Text, any Text equal to PlaceholderText counts as the placeholder. The
 * placeholder comes back when the editor is left empty on unfocus, when ClearEntry is called, or
 * when PlaceholderText changes while the old placeholder or nothing is shown.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pelnoro.Components
{
    public class ExtendedEditor : Editor
    {
        public static BindableProperty PlaceholderTextProperty = BindableProperty.Create("PlaceholderText", typeof(string), typeof(ExtendedEditor), "", BindingMode.OneWay, null, UpdatePlaceholderText);

        /// <summary>
        /// Holds the color in use before the hint color was applied, so clearPlaceholder can put it
        /// back.
        /// </summary>
        private Color oldColor;
        public event Action<double, double> OnSizeChange;

        public ExtendedEditor() : base()
        {
            TextChanged += (sender, e) =>
            {
                // Re-measures on every text change so the editor's size follows its content.
                // OnSizeAllocated then reports the result through OnSizeChange.
                InvalidateMeasure();
            };

            // DefaultTextColor must already be defined in the current application's resources
            // before any editor is built.
            this.TextColor = (Color)Xamarin.Forms.Application.Current.Resources["DefaultTextColor"];

            Focused += onFocused;
            Unfocused += onUnfocused;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            OnSizeChange?.Invoke(width, height);
        }

        public string PlaceholderText
        {
            get { return (string)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }

        static void UpdatePlaceholderText(BindableObject bindable, object oldT, object newT)
        {
            var oldText = (string)oldT;
            var newText = (string)newT;
            // For example, if PlaceholderText changes from "Name" to "Full name" while Text is
            // "Name" or empty, "Full name" is shown. Text the user typed is left alone.
            if (!oldText.Equals(newText))
            {
                var self = (ExtendedEditor)bindable;
                if (self.Text == null || self.Text == "" || self.Text == oldText)
                {
                    self.setPlaceholder(newText);
                }
            }
        }

        void setPlaceholder(string text)
        {
            this.oldColor = this.TextColor;
            this.TextColor = (Color)Xamarin.Forms.Application.Current.Resources["HintTextColor"];
            this.Text = text;
        }

        void clearPlaceholder()
        {
            this.TextColor = this.oldColor;
            Text = "";
        }

        async void onFocused(object sender, FocusEventArgs e)
        {
            // The placeholder check runs only after a brief delay started on the thread pool.
            await Task.Run(() =>
            {
                return Task.Delay(1);
            });
            if (this.Text == PlaceholderText)
            {
                this.clearPlaceholder();
            }
        }

        void onUnfocused(object sender, FocusEventArgs e)
        {
            if (this.Text == "")
            {
                this.setPlaceholder(PlaceholderText);
            }
        }

        public void ClearEntry()
        {
            if (Text != PlaceholderText)
            {
                Text = "";
                this.setPlaceholder(this.PlaceholderText);
            }
        }
    }
}
