/*
 * A list cell that keeps the ProfileQuestion it is bound to and, when clicked, passes that
 * question to the shared view model's UpdateAnswerCommand.
 */
using System;
using LANBEREX.IDM.Mobile.Model;
using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileInfoDefaultViewCell : ViewCell
    {
        ProfileInfoViewModel ViewModel;

        private ProfileQuestion question;
        public ProfileInfoDefaultViewCell(ProfileInfoViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
            // Binding to the cell itself leaves question null, since the cell is not a
            // ProfileQuestion.
            BindingContext = this;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The question stays null until a ProfileQuestion item becomes the context; a click
            // before then executes the command with null.
            question = BindingContext as ProfileQuestion;
        }

        void OnClick(object sender, EventArgs e)
        {
            ViewModel.UpdateAnswerCommand.Execute(question);
        }
    }
}
