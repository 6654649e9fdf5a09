/*
 * Shows the view model's Files array as newline-separated text in a scrolling label, which the
 * constructor builds in code and adds to MainContainer. The text is set once during construction
 * and again whenever the view model reports a change to Files, and both paths post the assignment
 * to the main thread.
 */
using LANBEREX.IDM.Mobile.ViewModel;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    public partial class DebugListFiles : BDContentPage<DebugListFilesViewModel>
    {
        /// <summary>
        /// Assigned inside the ScrollView initializer, so it stays null until that runs; the change
        /// handler checks for null before using it.
        /// </summary>
        private Label Label;
        public DebugListFiles() : base(true, Color.White, false)
        {
            InitializeComponent();
            PageTitle = ViewModel.Title;
            HasBackButton = true;
            // The casts assume the StandardFont resource holds a double and DefaultTextColor holds
            // a Color.
            ScrollView scrollview = new ScrollView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = Label = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    FontSize = (double)Application.Current.Resources["StandardFont"],
                    TextColor = (Color) Application.Current.Resources["DefaultTextColor"],
                }
            };
            MainContainer.Children.Add(scrollview);
             
            string[] files = ViewModel.Files;
            // One entry per line, so {"a.txt", "b.txt"} becomes "a.txt\nb.txt"; String.Join throws
            // if the array itself is null.
            String viewSource = String.Join("\n", files);
            Device.BeginInvokeOnMainThread(() =>
            {
                Label.Text = viewSource;
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            // Only a change to Files refreshes the text, and it uses the same join as the
            // constructor.
            if (e.PropertyName == nameof(ViewModel.Files) && Label != null)
            {
                string[] files = ViewModel.Files;
                String viewSource = String.Join("\n", files);
                Device.BeginInvokeOnMainThread(() =>
                {
                    Label.Text = viewSource;
                });
            }
        }
    }
}
