/*
 * Handles the home page's appearance and builds its image item template. Each time the page
 * appears, it sets the status bar colour from the selected theme and reloads the view model and
 * the search list. A separate loop replays a shake animation on the login icon every 20 seconds.
 * The template factory builds each item as a tappable grid holding a cached image bound to the
 * item's Image path.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using WelnoLin.DependencyServices;
using WelnoLin.Models;
using WelnoLin.Views.Pages.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using Plugin.FirebasePushNotification;
using WelnoLin.MarkupExtensions;
using Newtonsoft.Json;
using System.Net.Http;

namespace WelnoLin.Views.TabbedPages
{
    public partial class HomePage : BasePage
    {
        #region Override Events
        protected async override void OnAppearing()
        {
            // Theme 0 gets the dark bar colour; any other value gets the light one. If no
            // IEnvironment service is registered, the status bar is left unchanged.
            if (Helpers.Settings.SelectedTheme == 0)
            {
                DependencyService.Get<IEnvironment>()?.SetStatusBarColor(Xamarin.Forms.Color.FromHex("222831"), false);
            }
            else
            {
                DependencyService.Get<IEnvironment>()?.SetStatusBarColor(Xamarin.Forms.Color.FromHex("f4f4f6"), true);
            }
            ViewModel.Load();
            LoadSearchList();
        }
        #endregion

        #region Shake Login Icon
        public async Task Anim()
        {
            // There is no exit condition, so the animation repeats for as long as the page exists.
            while (true)
            {
                await Task.Delay(TimeSpan.FromSeconds(20));
                loginImage.Animate("Shake", Shake(), length: 500);
            }
        }
        #endregion

        #region Item Templates
        private DataTemplate CreateImageItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // Each item gets its own recognizer, and every one of them shares the same
                // handler.
                tapGesture.Tapped += TapGestureRecognizer_Tapped_1;

                var image = new CachedImage
                {
                    RetryCount = 20,
                    RetryDelay = 250,
                    ErrorPlaceholder = "noimage",
                    LoadingPlaceholder = "noimage",
                    Margin = new Thickness(0),
                    Aspect = Aspect.AspectFill
                };
                // Because this is a dynamic resource, the background follows theme resource
                // changes made at runtime.
                image.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
                // An Image value of x.jpg becomes the asset base URL followed by x.jpg.
                image.SetBinding(CachedImage.SourceProperty, new Binding("Image", stringFormat: "https://shop-assets.example/images/{0}"));

                var grid = new Grid();
                grid.GestureRecognizers.Add(tapGesture);
                grid.Children.Add(image);

                return new ContentView { Content = grid };
            });
        }
        #endregion
    }
}
