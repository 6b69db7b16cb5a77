/*
 * Code-behind for a profile-editing page that creates its view model once, in the constructor, and
 * makes it the binding source for the page's XAML.
 */
using WelnoLin.CustomControl;
using WelnoLin.Models;
using WelnoLin.Renderers;
using WelnoLin.Services;
using WelnoLin.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileEditPage : Base.BasePage
    {
        bool _open;
        ProfileEditViewModel ViewModel;
        public ProfileEditPage()
        {
            InitializeComponent();
            ViewModel = new ProfileEditViewModel();

            // Bindings declared in the XAML resolve against this object, so each page instance
            // edits through its own view model.
            BindingContext = ViewModel;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
