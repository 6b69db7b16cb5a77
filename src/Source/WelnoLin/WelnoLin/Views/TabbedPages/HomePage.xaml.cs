using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamanimation;
using Xamarin.Essentials;
using FFImageLoading.Forms;
using WelnoLin.CustomControl;
using WelnoLin.Renderers;
using WelnoLin.ViewModels;
using WelnoLin.ViewModels.TabbedPages;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages.Base;

namespace WelnoLin.Views.TabbedPages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class HomePage : BasePage
{
    #region Fields

    private readonly MainHomeViewModel _viewModel;

    #endregion

    #region Constructors

    public HomePage()
    {
        InitializeComponent();

        CategoriesDataTemplate =
            new DataTemplate(() =>
            {
                var root = new ViewCell();

                var image = new CachedImage
                {
                    RetryCount = 10,
                    RetryDelay = 500,
                    DownsampleUseDipUnits = true,
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 240,
                    BackgroundColor = Color.White,
                    ErrorPlaceholder = ImageSource.FromFile("noimage"),
                    LoadingPlaceholder = ImageSource.FromFile("noimage")
                };
                image.SetBinding(CachedImage.SourceProperty, new Binding("Image", stringFormat: "https://shop-assets.example/Images/{0}"));

                var nameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.TailTruncation,
                };
                nameLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                nameLabel.SetBinding(Label.TextProperty, "DisplayName");
                nameLabel.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");

                var descriptionLabel = new Label
                {
                    FontSize = Device.RuntimePlatform == Device.iOS ? 14 : 12,
                    HorizontalOptions  = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                };
                descriptionLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                descriptionLabel.SetBinding(Label.TextProperty, "DisplayDescEn");
                descriptionLabel.SetDynamicResource(Label.TextColorProperty, "DescLabelColor");

                root.View = new PancakeView
                {
                    Margin = new Thickness(5),
                    WidthRequest = Device.Idiom == TargetIdiom.Tablet ? 300 : Device.Idiom == TargetIdiom.Phone ? 320 : -1,
                    CornerRadius = 8,
                    Elevation = 2,
                    HasShadow = false,
                    HeightRequest = 350,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Content = new StackLayout
                    {
                        Children =
                        {
                            image,
                            new StackLayout
                            {
                                Padding = new Thickness(5),
                                Children =
                                {
                                    nameLabel,
                                    descriptionLabel,
                                }
                            }
                        }
                    }
                };
                root.View.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemColor");
                var tappedEvent = new TapGestureRecognizer();
                tappedEvent.Tapped += ClickCategory;
                root.View.GestureRecognizers.Add(tappedEvent);
                return root;

            });

        if (BindingContext is TabbedPageViewModel vm)
            _viewModel = vm.Main;
    }

    #endregion

    protected override void OnPageLoad()
    {
        _viewModel.IsBusy = false;
    }
}
