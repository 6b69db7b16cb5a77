/*
 * Builds the discount-codes page in code: a navigation bar above a scroll view whose stack uses
 * the bound MainState to show loading, empty or error views, or the Discounts repeater.
 */
using System.Collections.Generic;
using FFImageLoading.Forms;
using WelnoLin.CustomControl;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.MarkupExtensions;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages.Base;
using WelnoLin.Views.PartialViews;
using Xamanimation;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    public partial class MyDiscounts : BasePage
    {
        /// <summary>
        /// Holds three grey placeholder cards, and pulses their opacity while the IsBusy trigger
        /// fires.
        /// </summary>
        private StackLayout DetailsLoader;
        private ButtonWithSpinner ButtonWithSpinner;

        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
            NavigationPage.SetHasNavigationBar(this, false);

            var mainGrid = new Grid { Margin = new Thickness(10) };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Navigation bar
            var navigationBarContainer = new StackLayout { HeightRequest = 50 };
            var navigationBar = new NavigationBarPartialView { BackButtonVisibler = true };
            navigationBar.SetValue(NavigationBarPartialView.FavVisibleProperty, false);
            navigationBar.SetValue(NavigationBarPartialView.IsModalpageProperty, false);
            navigationBar.SetValue(NavigationBarPartialView.NavigationTitleProperty, AppResources.DiscountCodes);
            navigationBarContainer.Children.Add(navigationBar);
            mainGrid.Children.Add(navigationBarContainer);

            var scrollView = new ScrollView();
            Grid.SetRow(scrollView, 1);

            var stateContainer = new StackLayout();
            stateContainer.SetBinding(StateLayout.CurrentStateProperty, "MainState");
            stateContainer.SetValue(StateLayout.AnimateStateChangesProperty, true);
            var stateViews = (ICollection<StateView>)stateContainer.GetValue(StateLayout.StateViewsProperty);

            // Loading state with pulsing placeholder cards
            var loadingState = new StateView { StateKey = LayoutState.Loading };
            DetailsLoader = new StackLayout();

            var loadingAnimation = new StoryBoard { Target = DetailsLoader, RepeatForever = true };
            loadingAnimation.Animations.Add(new FadeToAnimation { Opacity = 0.5, Duration = "500" });
            loadingAnimation.Animations.Add(new FadeToAnimation { Opacity = 1, Duration = "500" });
            loadingAnimation.Animations.Add(new FadeToAnimation { Opacity = 0.5, Duration = "500" });
            loadingAnimation.Animations.Add(new FadeToAnimation { Opacity = 1, Duration = "500" });
            loadingAnimation.Animations.Add(new FadeToAnimation { Opacity = 0.5, Duration = "500" });
            loadingAnimation.Animations.Add(new FadeToAnimation { Opacity = 1, Duration = "500" });
            DetailsLoader.Resources.Add("LoadingDetails", loadingAnimation);

            var busyTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("IsBusy"),
                Value = "true"
            };
            busyTrigger.EnterActions.Add(new BeginAnimation { Animation = loadingAnimation });
            DetailsLoader.Triggers.Add(busyTrigger);

            for (int i = 0; i < 3; i++)
            {
                var placeholderCard = new PancakeView
                {
                    Margin = new Thickness(5),
                    HeightRequest = 120,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                placeholderCard.SetDynamicResource(BackgroundColorProperty, "ItemColor");
                placeholderCard.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(8));
                placeholderCard.SetValue(PancakeView.ElevationProperty, 2);
                placeholderCard.SetValue(PancakeView.HasShadowProperty, false);

                var placeholderContent = new StackLayout();
                placeholderContent.Children.Add(new BoxView
                {
                    BackgroundColor = Color.FromHex("#CCCCCC"),
                    HeightRequest = 120,
                    WidthRequest = 100,
                    HorizontalOptions = LayoutOptions.Fill
                });
                placeholderCard.Content = placeholderContent;
                DetailsLoader.Children.Add(placeholderCard);
            }

            loadingState.Content = DetailsLoader;
            stateViews.Add(loadingState);

            // Empty state
            var emptyState = new StateView { StateKey = LayoutState.Empty };
            var emptyContent = new StackLayout();
            var emptyImage = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = (ImageSource)new EmbeddedImage { ResourceId = "WelnoLin.Images.placeorder1.png" }.ProvideValue(null)
            };
            emptyContent.Children.Add(emptyImage);

            var emptyLabel = new Label
            {
                FontSize = 25,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = AppResources.NoItems,
                VerticalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            emptyLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
            emptyLabel.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");
            emptyContent.Children.Add(emptyLabel);

            emptyState.Content = emptyContent;
            stateViews.Add(emptyState);

            // Error state with retry
            var errorState = new StateView { StateKey = LayoutState.Error };
            var errorContent = new StackLayout();
            var errorImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = (ImageSource)new EmbeddedImage { ResourceId = "WelnoLin.Images.Noconnectionve.png" }.ProvideValue(null)
            };
            errorContent.Children.Add(errorImage);

            var errorLabel = new Label
            {
                Margin = new Thickness(20),
                FontSize = 25,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.CharacterWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = AppResources.WeEncounteredAproblem,
                VerticalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            errorLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
            errorLabel.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");
            errorContent.Children.Add(errorLabel);

            ButtonWithSpinner = new ButtonWithSpinner { Margin = new Thickness(20) };
            ButtonWithSpinner.SetValue(ButtonWithSpinner.TextProperty, AppResources.Retry);
            ButtonWithSpinner.SetValue(ButtonWithSpinner.FontSizeProperty, 15d);
            ButtonWithSpinner.SetBinding(ButtonWithSpinner.CommandProperty, "RetryCommand");
            ButtonWithSpinner.SetBinding(ButtonWithSpinner.IsBusyProperty, "IsBusy");
            errorContent.Children.Add(ButtonWithSpinner);

            errorState.Content = errorContent;
            stateViews.Add(errorState);

            // Discounts list
            var discountsRepeater = new RepeaterView { Margin = new Thickness(0, 0, 0, 10) };
            discountsRepeater.SetBinding(RepeaterView.ItemsSourceProperty, "Discounts");
            discountsRepeater.SetValue(Layout.PaddingProperty, new Thickness(2));
            discountsRepeater.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(LoadDataTemplate));
            stateContainer.Children.Add(discountsRepeater);

            scrollView.Content = stateContainer;
            mainGrid.Children.Add(scrollView);

            Content = mainGrid;
        }
    }
}
