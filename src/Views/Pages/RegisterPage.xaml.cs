/*
 * Code-behind for a registration page whose logic lives in a RegisterPageViewModel; both
 * constructors create one, hand it this page and set it as the binding context. Finishing each
 * entry moves focus through first name, last name, phone number, password and password
 * confirmation, and the last one runs the view model's RegisterCommand. Completing the
 * confirmation code entry or the PIN view runs ConfirmCommand instead. Shack gives PINView1 a
 * short horizontal shake.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelnoLin.ViewModel;
using WelnoLin.Services;
using Xamarin.Essentials;
using WelnoLin.Models;
using WelnoLin.Views.Pages.Base;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : BasePage
    {
        RegisterPageViewModel ViewModel;


        public RegisterPage()
        {
          

            InitializeComponent();
            ViewModel = new RegisterPageViewModel(this);
            BindingContext = ViewModel;
        }
        /// <summary>
        /// Same setup as the parameterless constructor, but passes the flag on to the view model's
        /// two-argument constructor.
        /// </summary>
        public RegisterPage(bool Confirm)
        {


            InitializeComponent();
            ViewModel = new RegisterPageViewModel(this, Confirm);
            BindingContext = ViewModel;
        }


        protected override async void OnAppearing()
        {

            base.OnAppearing();
         
       }

        private async void RegisteruButtonClick(object sender, EventArgs e)
        {
        }
        private void BackButton(object sender,EventArgs e)
        {
            Navigation.PopAsync();
        }
        private void Resend_Tapped(object sender, EventArgs e)
        {
        }

        private void FirstNameEntry_Completed(object sender, EventArgs e)
        {
            LastNameEntry.Focus();
        }

        private void LastNameEntry_Completed(object sender, EventArgs e)
        {
            PhoneNumberEntry.Focus();
        }

        private void PhoneNumberEntry_Completed(object sender, EventArgs e)
        {
            PassEntry.Focus();
        }

        private void PassEntry_Completed(object sender, EventArgs e)
        {
            PassConEntry.Focus();
        }

        private void PassConEntry_Completed(object sender, EventArgs e)
        {
            ViewModel.RegisterCommand.Execute(null);
        }

        private void ConfirmationCodeEntry_Completed(object sender, EventArgs e)
        {
           ViewModel.ConfirmCommand.Execute(null);
        }

        /// <summary>
        /// Each move is relative to the offset the previous await left, so starting at 0 the view
        /// goes to 10, 0, 10, 0 over 160 ms and ends where it began. Because it is async void,
        /// callers cannot await it.
        /// </summary>
        public async void Shack()
        {
            await PINView1.TranslateTo(PINView1.TranslationX + 10, PINView1.TranslationY, 40);
            await PINView1.TranslateTo(PINView1.TranslationX - 10, PINView1.TranslationY, 40);
            await PINView1.TranslateTo(PINView1.TranslationX + 10, PINView1.TranslationY, 40);
            await PINView1.TranslateTo(PINView1.TranslationX - 10, PINView1.TranslationY, 40);

        }



        private void PINView1_PINEntryCompleted(object sender, XFPINView.Helpers.PINCompletedEventArgs e)
        {
            ViewModel.ConfirmCommand.Execute(null);
        }
    }
}
