/*
 * Shows step text in two labels, re-split on every Text change: a short prefix ending in a colon
 * goes to the bold label, the rest to the regular one.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.Content
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramTopicStepLabel : ContentView
    {
        public ProgramTopicStepLabel()
        {
            InitializeComponent();
        }

        #region Attibutes

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ProgramTopicStepLabel), null, BindingMode.OneWay, null, OnTextChanged);

        public string Text
        {
            get { return ((string)this.GetValue(TextProperty)); }
            set { SetValue(TextProperty, value); }
        }

        #endregion

        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as ProgramTopicStepLabel;
            var newString = newValue as string ?? string.Empty;

            // A colon at index 2 to 9 marks a prefix; "Step 2: Relax" gives bold "Step 2:" and
            // regular "Relax".
            if (newString.IndexOf(':') > 1 && newString.IndexOf(':') < 10)
            {
                control.LabelBold.Text = newString.Substring(0, (newString.IndexOf(':') + 1));
                // Skips the colon and one following character; Math.Min stops "Step 1:" from
                // overrunning, leaving empty text.
                control.LabelRegular.Text = newString.Substring(Math.Min(newString.IndexOf(':') + 2, newString.Length));
                control.LabelBold.IsVisible = true;
            }
            else
            {
                // Null becomes empty text; the bold label is hidden but keeps its old text.
                control.LabelBold.IsVisible = false;
                control.LabelRegular.Text = newString;
            }
        }
    }
}
