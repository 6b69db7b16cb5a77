/*
 * Builds the MyAddress page in code: a grid with a 50-unit header holding the navigation bar and,
 * below it, a scroll view whose layout switches through StateLayout, bound to MainState, among
 * three pulsing placeholder cards while loading, an empty image and text, an error view whose
 * retry button is bound to RetryCommand and IsBusy, and the address list that RepeaterView draws
 * from Addresses.
 */
using WelnoLin.CustomControl;
using WelnoLin.Languages;
using WelnoLin.MarkupExtensions;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages.Base;
using WelnoLin.Views.PartialViews;
using FFImageLoading.Forms;
using Xamanimation;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    public partial class MyAddress : BasePage
    {
        private StackLayout DetailsLoader;
        private ButtonWithSpinner ButtonWithSpinner;

        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
            NavigationPage.SetHasNavigationBar(this, false);

            var grid = new Grid { Margin = new Thickness(10) };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var headerLayout = new StackLayout { HeightRequest = 50 };
            var navigationBar = new NavigationBarPartialView();
            navigationBar.BackButtonVisibler = true;
            navigationBar.SetValue(NavigationBarPartialView.FavVisibleProperty, false);
            navigationBar.SetBinding(NavigationBarPartialView.AddVisibleProperty, new Binding("showAdd"));
            navigationBar.SetValue(NavigationBarPartialView.IsModalpageProperty, false);
            navigationBar.AddButtonClick += NavigationBarPartialView_AddButtonClick;
            navigationBar.SetValue(NavigationBarPartialView.NavigationTitleProperty, AppResources.MyAddress);
            headerLayout.Children.Add(navigationBar);
            grid.Children.Add(headerLayout);

            var scrollView = new ScrollView();
            Grid.SetRow(scrollView, 1);

            var mainLayout = new StackLayout();
            mainLayout.SetBinding(StateLayout.CurrentStateProperty, new Binding("MainState"));
            mainLayout.SetValue(StateLayout.AnimateStateChangesProperty, true);

            // Loading state
            var loadingView = new StateView { StateKey = LayoutState.Loading };
            DetailsLoader = new StackLayout();

            var loadingStoryBoard = new StoryBoard();
            loadingStoryBoard.Target = DetailsLoader;
            loadingStoryBoard.RepeatForever = true;
            loadingStoryBoard.Animations.Add(new FadeToAnimation { Opacity = 0.5, Duration = "500" });
            loadingStoryBoard.Animations.Add(new FadeToAnimation { Opacity = 1, Duration = "500" });
            loadingStoryBoard.Animations.Add(new FadeToAnimation { Opacity = 0.5, Duration = "500" });
            loadingStoryBoard.Animations.Add(new FadeToAnimation { Opacity = 1, Duration = "500" });
            loadingStoryBoard.Animations.Add(new FadeToAnimation { Opacity = 0.5, Duration = "500" });
            loadingStoryBoard.Animations.Add(new FadeToAnimation { Opacity = 1, Duration = "500" });
            DetailsLoader.Resources.Add("LoadingDetails", loadingStoryBoard);

            var busyTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("IsBusy"),
                Value = "true"
            };
            busyTrigger.EnterActions.Add(new BeginAnimation { Animation = loadingStoryBoard });
            DetailsLoader.Triggers.Add(busyTrigger);

            DetailsLoader.Children.Add(CreatePlaceholderCard());
            DetailsLoader.Children.Add(CreatePlaceholderCard());
            DetailsLoader.Children.Add(CreatePlaceholderCard());
            loadingView.Content = DetailsLoader;
            StateLayout.GetStateViews(mainLayout).Add(loadingView);

            // Empty state
            var emptyView = new StateView { StateKey = LayoutState.Empty };
            var emptyLayout = new StackLayout();
            var emptyImage = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            emptyImage.Source = (ImageSource)new EmbeddedImage { ResourceId = "WelnoLin.Images.placeorder1.png" }.ProvideValue(null);
            emptyLayout.Children.Add(emptyImage);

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
            emptyLayout.Children.Add(emptyLabel);
            emptyView.Content = emptyLayout;
            StateLayout.GetStateViews(mainLayout).Add(emptyView);

            // Error state
            var errorView = new StateView { StateKey = LayoutState.Error };
            var errorLayout = new StackLayout();
            var errorImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            errorImage.Source = (ImageSource)new EmbeddedImage { ResourceId = "WelnoLin.Images.Noconnectionve.png" }.ProvideValue(null);
            errorLayout.Children.Add(errorImage);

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
            errorLayout.Children.Add(errorLabel);

            ButtonWithSpinner = new ButtonWithSpinner();
            ButtonWithSpinner.Margin = new Thickness(20);
            ButtonWithSpinner.SetValue(ButtonWithSpinner.TextProperty, AppResources.Retry);
            ButtonWithSpinner.SetValue(ButtonWithSpinner.FontSizeProperty, 15d);
            ButtonWithSpinner.SetBinding(ButtonWithSpinner.CommandProperty, new Binding("RetryCommand"));
            ButtonWithSpinner.SetBinding(ButtonWithSpinner.IsBusyProperty, new Binding("IsBusy"));
            errorLayout.Children.Add(ButtonWithSpinner);
            errorView.Content = errorLayout;
            StateLayout.GetStateViews(mainLayout).Add(errorView);

            // Address list
            var addressesView = new RepeaterView();
            addressesView.SetBinding(RepeaterView.ItemsSourceProperty, new Binding("Addresses"));
            addressesView.Margin = new Thickness(0, 0, 0, 10);
            addressesView.Padding = new Thickness(2);

            var itemTemplate = new DataTemplate();
            var templateLoader = new AddressItemTemplate();
            templateLoader.ParentValues = new object[] { itemTemplate, addressesView, mainLayout, scrollView, grid, this };
            templateLoader.Root = this;
            itemTemplate = new DataTemplate(templateLoader.LoadDataTemplate);
            addressesView.SetValue(RepeaterView.ItemTemplateProperty, itemTemplate);
            mainLayout.Children.Add(addressesView);

            scrollView.Content = mainLayout;
            grid.Children.Add(scrollView);
            Content = grid;
        }

        /// <summary>
        /// One loading placeholder: a grey 100 × 100 box inside a rounded, themed card.
        /// </summary>
        private PancakeView CreatePlaceholderCard()
        {
            var card = new PancakeView
            {
                Margin = new Thickness(5),
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            card.SetDynamicResource(BackgroundColorProperty, "ItemColor");
            card.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(8));
            card.SetValue(PancakeView.ElevationProperty, 2);
            card.SetValue(PancakeView.HasShadowProperty, false);

            var cardLayout = new StackLayout();
            cardLayout.Children.Add(new BoxView
            {
                BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                HeightRequest = 100,
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.Fill
            });
            card.Content = cardLayout;
            return card;
        }
    }
}
