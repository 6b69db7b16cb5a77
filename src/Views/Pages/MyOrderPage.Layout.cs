/*
 * Builds the orders page in code: a 50-unit header row with a navigation bar, and a scrolling row
 * whose StateLayout switches on the bound MainState between loading, empty and error views,
 * otherwise showing a repeater bound to Orders. The loading view starts fading its three
 * placeholder cards when IsBusy becomes true.
 */
using System.Collections.Generic;
using FFImageLoading.Forms;
using Xamanimation;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelnoLin.CustomControl;
using WelnoLin.Languages;
using WelnoLin.MarkupExtensions;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages.Base;
using WelnoLin.Views.PartialViews;

namespace WelnoLin.Views.Pages
{
    public partial class MyOrderPage : BasePage
    {
        private StackLayout DetailsLoader;
        private ButtonWithSpinner ButtonWithSpinner;
        /// <summary>
        /// Filled by LoadDataTemplate, which InitializeComponent calls before assigning this to the
        /// repeater.
        /// </summary>
        private DataTemplate MyOrderTemplate;

        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            this.SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
            NavigationPage.SetHasNavigationBar(this, false);

            var navigationBar = new NavigationBarPartialView { BackButtonVisibler = true };
            navigationBar.SetValue(NavigationBarPartialView.FavVisibleProperty, false);
            navigationBar.SetValue(NavigationBarPartialView.IsModalpageProperty, false);
            navigationBar.SetValue(NavigationBarPartialView.NavigationTitleProperty, AppResources.MyOrders);

            var header = new StackLayout { HeightRequest = 50 };
            header.Children.Add(navigationBar);

            // Loading state: pulsing placeholder cards
            DetailsLoader = new StackLayout();
            DetailsLoader.StyleId = "DetailsLoader";

            var loadingAnimation = new StoryBoard { Target = DetailsLoader };
            loadingAnimation.SetValue(AnimationBase.RepeatForeverProperty, true);
            for (var i = 0; i < 3; i++)
            {
                loadingAnimation.Animations.Add(new FadeToAnimation { Opacity = 0.5, Duration = "500" });
                loadingAnimation.Animations.Add(new FadeToAnimation { Opacity = 1, Duration = "500" });
            }
            DetailsLoader.Resources.Add("LoadingDetails", loadingAnimation);

            var busyTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("IsBusy"),
                Value = "true"
            };
            busyTrigger.EnterActions.Add(new BeginAnimation { Animation = (AnimationBase)DetailsLoader.Resources["LoadingDetails"] });
            DetailsLoader.Triggers.Add(busyTrigger);

            for (var i = 0; i < 3; i++)
            {
                DetailsLoader.Children.Add(CreatePlaceholderCard());
            }

            var loadingState = new StateView { StateKey = LayoutState.Loading, Content = DetailsLoader };

            // Empty state
            var emptyImage = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = LoadEmbeddedImage("WelnoLin.Images.placeorder1.png")
            };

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

            var emptyContent = new StackLayout();
            emptyContent.Children.Add(emptyImage);
            emptyContent.Children.Add(emptyLabel);

            var emptyState = new StateView { StateKey = LayoutState.Empty, Content = emptyContent };

            // Error state
            var errorImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = LoadEmbeddedImage("WelnoLin.Images.Noconnectionve.png")
            };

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

            ButtonWithSpinner = new ButtonWithSpinner { Margin = new Thickness(20) };
            ButtonWithSpinner.StyleId = "ButtonWithSpinner";
            ButtonWithSpinner.SetValue(ButtonWithSpinner.TextProperty, AppResources.Retry);
            ButtonWithSpinner.SetValue(ButtonWithSpinner.FontSizeProperty, 15d);
            ButtonWithSpinner.SetBinding(ButtonWithSpinner.CommandProperty, "RetryCommand");
            ButtonWithSpinner.SetBinding(ButtonWithSpinner.IsBusyProperty, "IsBusy");

            var errorContent = new StackLayout();
            errorContent.Children.Add(errorImage);
            errorContent.Children.Add(errorLabel);
            errorContent.Children.Add(ButtonWithSpinner);

            var errorState = new StateView { StateKey = LayoutState.Error, Content = errorContent };

            // Orders list
            var ordersView = new RepeaterView { Margin = new Thickness(0, 0, 0, 10) };
            ordersView.SetValue(Layout.PaddingProperty, new Thickness(2));
            ordersView.SetBinding(RepeaterView.ItemsSourceProperty, "Orders");
            LoadDataTemplate();
            ordersView.SetValue(RepeaterView.ItemTemplateProperty, MyOrderTemplate);

            var ordersStack = new StackLayout();
            ordersStack.SetBinding(StateLayout.CurrentStateProperty, "MainState");
            ordersStack.SetValue(StateLayout.AnimateStateChangesProperty, true);
            var stateViews = (ICollection<StateView>)ordersStack.GetValue(StateLayout.StateViewsProperty);
            stateViews.Add(loadingState);
            stateViews.Add(emptyState);
            stateViews.Add(errorState);
            ordersStack.Children.Add(ordersView);

            var scrollView = new ScrollView { Content = ordersStack };
            Grid.SetRow(scrollView, 1);

            var grid = new Grid { Margin = new Thickness(10) };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.Children.Add(header);
            grid.Children.Add(scrollView);

            Content = grid;
        }

        private static PancakeView CreatePlaceholderCard()
        {
            // Grey 130-high card that mimics an order row while loading.
            var card = new PancakeView
            {
                Margin = new Thickness(5),
                HeightRequest = 130,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            card.SetDynamicResource(BackgroundColorProperty, "ItemColor");
            card.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(8));
            card.SetValue(PancakeView.ElevationProperty, 2);
            card.SetValue(PancakeView.HasShadowProperty, false);

            var content = new StackLayout();
            content.Children.Add(new BoxView
            {
                BackgroundColor = new Color(0.8, 0.8, 0.8),
                HeightRequest = 130,
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.Fill
            });
            card.Content = content;

            return card;
        }

        private static ImageSource LoadEmbeddedImage(string resourceId)
        {
            // Runs the markup extension directly with no service provider to get the embedded
            // image.
            return (ImageSource)new EmbeddedImage { ResourceId = resourceId }.ProvideValue(null);
        }
    }
}
