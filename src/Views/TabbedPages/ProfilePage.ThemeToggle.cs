/*
 * Switches the profile page between two themes: a shape filled with the incoming background color
 * grows over the page, the saved setting flips between 0 and 1, and the icon and page background
 * are updated after the animation.
 */
using System;
using System.Runtime.CompilerServices;
using WelnoLin.Helpers;
using WelnoLin.Views.Pages.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.TabbedPages
{
    public partial class ProfilePage : BasePage
    {
        public async void ToggleTheme(object sender, EventArgs e)
        {
            // The fill is picked from the setting before it flips, so it matches the background
            // set at the end.
            InnerBoxView.Fill = Settings.SelectedTheme == 0 ? Color.FromHex("f4f4f6") : Color.FromHex("222831");
            // Scale 0 hides the shape so the ScaleTo call can grow it from nothing.
            InnerBoxView.Scale = 0;
            var iconImage = ThemImage;
            if (Settings.SelectedTheme == 1)
            {
                Settings.SelectedTheme = 0;
                ThemeManager.ChangeTheme(ThemeManager.Themes.Dark);
            }
            else
            {
                Settings.SelectedTheme = 1;
                ThemeManager.ChangeTheme(ThemeManager.Themes.White);
            }
            // The icon and background change only after this 500 ms animation completes.
            await InnerBoxView.ScaleTo(25, 500);
            iconImage.Source = new FontImageSource
            {
                Size                = 50,
                Glyph               = Settings.SelectedTheme == 1 ? "\ueF9E" : "\ueE81",                
            };
            // Dynamic resources make the icon follow later theme switches.
            iconImage.Source.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialFontFamily");
            iconImage.Source.SetDynamicResource(FontImageSource.ColorProperty, "IconBgColor");
            BackgroundColor = Settings.SelectedTheme == 1 ? Color.FromHex("f4f4f6") : Color.FromHex("222831");
        }
    }
}
