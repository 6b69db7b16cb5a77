/*
 * Base page that hides the navigation bar, applies iOS-only page settings and picks the layout
 * direction from the stored language setting.
 */
using Xamarin.Forms;

namespace WelnoLin.Views.Pages.Base
{
    public class BasePage:ContentPage
    {
        public BasePage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
           
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetPrefersHomeIndicatorAutoHidden(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            // The fade status-bar animation call returns the iOS page configuration, which is then
            // passed on to set a red shadow colour.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.VisualElement.SetShadowColor(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetPreferredStatusBarUpdateAnimation(On<Xamarin.Forms.PlatformConfiguration.iOS>(),Xamarin.Forms.PlatformConfiguration.iOSSpecific.UIStatusBarAnimation.Fade), Color.Red);
            // Right-to-left applies only when the setting equals "ar"; any other value gives
            // left-to-right.
            FlowDirection = Helpers.Settings.SelectLanguage == "ar" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }
    }
}
