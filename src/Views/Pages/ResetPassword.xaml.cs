/*
 * Code-behind for a page that builds its view model with a reference to the page, binds the page
 * to it, and forwards completion of the code entry or PIN input to the view model's confirm
 * command. It also pops itself off the navigation stack on back and can shake the PIN input with a
 * short animation.
 */
using System;
using WelnoLin.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPassword : Base.BasePage
    {
        ResetPasswordViewModel ViewModel;
        public ResetPassword()
        {
            InitializeComponent();
            // The page passes itself to the view model, and this runs after InitializeComponent,
            // so named controls such as PINView1 already exist when the view model is built.
            ViewModel = new ResetPasswordViewModel(this);
            BindingContext = ViewModel;
        }
        private async void RegisteruButtonClick(object sender, EventArgs e)
        {
        }

        private void BackButton(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the handler returns before the navigation
            // finishes.
            Navigation.PopAsync();
        }


        private void Resend_Tapped(object sender, EventArgs e)
        {

        }

        private void FirstNameEntry_Completed(object sender, EventArgs e)
        {

        }

        private void LastNameEntry_Completed(object sender, EventArgs e)
        {

        }

        private void PhoneNumberEntry_Completed(object sender, EventArgs e)
        {


        }

        private void PassEntry_Completed(object sender, EventArgs e)
        {


        }

        private void PassConEntry_Completed(object sender, EventArgs e)
        {

        }

        private void ConfirmationCodeEntry_Completed(object sender, EventArgs e)
        {
            // Runs the command with a null parameter; the PIN view's completion handler below
            // triggers the same command.
            ViewModel.ConfirmCommand.Execute(null);
        }

        private void PassComEntry_Completed(object sender, EventArgs e)
        {
            
        }

        private void PassEntry_Completed_1(object sender, EventArgs e)
        {

        }

        private void PINView1_PINEntryCompleted(object sender, XFPINView.Helpers.PINCompletedEventArgs e)
        {
            ViewModel.ConfirmCommand.Execute(null);
        }

        /// <summary>
        /// Each TranslateTo starts from the offset the previous one left, so from 0 the view moves
        /// to 10, back to 0, to 10, back to 0, about 160 ms in all, ending where it started.
        /// </summary>
        public async void Shack()
        {
            await PINView1.TranslateTo(PINView1.TranslationX + 10, PINView1.TranslationY, 40);
            await PINView1.TranslateTo(PINView1.TranslationX - 10, PINView1.TranslationY, 40);
            await PINView1.TranslateTo(PINView1.TranslationX + 10, PINView1.TranslationY, 40);
            await PINView1.TranslateTo(PINView1.TranslationX - 10, PINView1.TranslationY, 40);
        }
    }
}
