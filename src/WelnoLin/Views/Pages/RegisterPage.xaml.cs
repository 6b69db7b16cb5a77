using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    public partial class RegisterPage : Base.BasePage
    {
        #region LoadFromXaml

        private void __InitComponentRuntime()
        {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml((object)this, typeof(global::WelnoLin.Views.Pages.RegisterPage));
            Navbar = Xamarin.Forms.NameScopeExtensions.FindByName<global::WelnoLin.Views.PartialViews.NavigationBarPartialView>(this, "Navbar");
            RegisterScrollView = Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ScrollView>(this, "RegisterScrollView");
            FirstNameEntry = Xamarin.Forms.NameScopeExtensions.FindByName<global::WelnoLin.Renderers.BorderlessEntry>(this, "FirstNameEntry");
            LastNameEntry = Xamarin.Forms.NameScopeExtensions.FindByName<global::WelnoLin.Renderers.BorderlessEntry>(this, "LastNameEntry");
            PhoneNumberEntry = Xamarin.Forms.NameScopeExtensions.FindByName<global::WelnoLin.Renderers.BorderlessEntry>(this, "PhoneNumberEntry");
            PassEntry = Xamarin.Forms.NameScopeExtensions.FindByName<global::WelnoLin.Renderers.BorderlessEntry>(this, "PassEntry");
            PassConEntry = Xamarin.Forms.NameScopeExtensions.FindByName<global::WelnoLin.Renderers.BorderlessEntry>(this, "PassConEntry");
            ButtonWithSpinner = Xamarin.Forms.NameScopeExtensions.FindByName<global::WelnoLin.CustomControl.ButtonWithSpinner>(this, "ButtonWithSpinner");
            ConfirmScrollView = Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ScrollView>(this, "ConfirmScrollView");
            PINView1 = Xamarin.Forms.NameScopeExtensions.FindByName<global::XFPINView.PINView>(this, "PINView1");
            InnerActivityIndicator = Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ActivityIndicator>(this, "InnerActivityIndicator");
            InnerBoxView = Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Shapes.Ellipse>(this, "InnerBoxView");
        }

        #endregion
    }
}
