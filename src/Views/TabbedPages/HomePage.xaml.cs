/*
 * Code-behind for the home tab. It builds item templates for the slider, category and product
 * lists, then creates a fresh shared view model and binds to it. The page shows a login prompt to
 * guests and keeps the search box's suggestions in step with the saved search list. When the view
 * model reports new content, it scrolls the horizontal strips to their end. It routes taps on
 * sliders, categories and products to detail or list pages, and asks for a second back press
 * within two seconds before letting the page close.
 */
using BasePage = WelnoLin.Views.Pages.Base.BasePage;
using dotMorten.Xamarin.Forms;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Target.Models;
using Target.ViewModels.GetProduct;
using WelnoLin.DependencyServices;
using WelnoLin.Languages;
using WelnoLin.Models.ApiViewModel;
using WelnoLin.Renderers;
using WelnoLin.ViewModel;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages;
using WelnoLin.Views.Pages.Base;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelnoLin.Services;
using WelnoLin.Helpers;

namespace WelnoLin.Views.TabbedPages
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BasePage
    {
        /// <summary>
        /// Holds the same instance as HomePageViewModel.Instance, which is replaced every time a
        /// HomePage is constructed.
        /// </summary>
        HomePageViewModel ViewModel;
        /// <summary>
        /// True for two seconds after a first back press; OnBackButtonPressed reads it to tell a
        /// first press from a confirming second one.
        /// </summary>
        bool BackButton;        
        public HomePage()
        {
            // The templates must be assigned after InitializeComponent, because the named list
            // controls only exist once the XAML has loaded.
            InitializeComponent();
            SlidersView.ItemTemplate = CreateImageItemTemplate();
            CategoriesList.ItemTemplate = CreateCategoryItemTemplate();
            // The three product strips share one template factory, and each created item gets this
            // page as its root.
            BestSellerList.ItemTemplate = MyFavoritesList.ItemTemplate = PreviousViewedList.ItemTemplate =
                new DataTemplate(() => new ProductItemTemplate { root = this }.LoadDataTemplate());
            
            APIServices.CheckUpdate();            

            // Any earlier shared view model is overwritten here, so code that reads
            // HomePageViewModel.Instance sees this page's model.
            HomePageViewModel.Instance= new HomePageViewModel();
            ViewModel = HomePageViewModel.Instance;
            BindingContext = ViewModel;

            // The subscription is never removed in this class, so the handler stays attached for
            // the life of the view model.
            ViewModel.ContentChanged += ViewModel_ContentChanged;

            // Guests see the login image; signed-in users have it hidden.
            if (WelnoLin.Helpers.Settings.IsGuest)
            {
                loginImage.IsVisible = true;
               Anim();
            }
            else
            {
                loginImage.IsVisible = false;
            }


        }
        /// <summary>
        /// Waits 100 ms before scrolling, which gives the layout time to take in the new content;
        /// the scroll calls themselves are not awaited.
        /// </summary>
        private async void ViewModel_ContentChanged(object sender, System.EventArgs e)
        {
            await Task.Delay(100);
            ScrollToAsync();
        }
        /// <summary>
        /// Builds a horizontal shake of the login image as eight child animations over the first
        /// 80% of the parent's duration. Each child lasts 0.1 and jumps 7 units right or left of
        /// the current position, alternating, then eases linearly back. Example: with TranslationX
        /// at 0, the first segment (0 to 0.1) runs 7 to 0 and the second (0.1 to 0.2) runs -7 to 0.
        /// The start value is read once, when Shake is called, and nothing moves from 0.8 to 1.
        /// </summary>
        internal Animation Shake()
        {
            int offset = 7;
            var shakeAnimation = new Animation();
            shakeAnimation.WithConcurrent((f) => loginImage.TranslationX = f, loginImage.TranslationX + offset,
                loginImage.TranslationX, Easing.Linear, 0, 0.1);
            shakeAnimation.WithConcurrent((f) => loginImage.TranslationX = f, loginImage.TranslationX - offset,
                loginImage.TranslationX, Easing.Linear, 0.1, 0.2);
            shakeAnimation.WithConcurrent((f) => loginImage.TranslationX = f, loginImage.TranslationX + offset,
                loginImage.TranslationX, Easing.Linear, 0.2, 0.3);
            shakeAnimation.WithConcurrent((f) => loginImage.TranslationX = f, loginImage.TranslationX - offset,
                loginImage.TranslationX, Easing.Linear, 0.3, 0.4);
            shakeAnimation.WithConcurrent((f) => loginImage.TranslationX = f, loginImage.TranslationX + offset,
                loginImage.TranslationX, Easing.Linear, 0.4, 0.5);
            shakeAnimation.WithConcurrent((f) => loginImage.TranslationX = f, loginImage.TranslationX - offset,
                loginImage.TranslationX, Easing.Linear, 0.5, 0.6);
            shakeAnimation.WithConcurrent((f) => loginImage.TranslationX = f, loginImage.TranslationX + offset,
                loginImage.TranslationX, Easing.Linear, 0.6, 0.7);
            shakeAnimation.WithConcurrent((f) => loginImage.TranslationX = f, loginImage.TranslationX - offset,
                loginImage.TranslationX, Easing.Linear, 0.7, 0.8);
            return shakeAnimation;
        }

        private void LoadSearchList()
        {
            // Reads the "SearchList" preference as a JSON array of strings. When the key is
            // missing, the default is a serialized empty list, so the collection ends up empty
            // rather than null.
            ViewModel.SearchList = new System.Collections.ObjectModel.ObservableCollection<string>(JsonConvert.DeserializeObject<List<string>>(Preferences.Get("SearchList", JsonConvert.SerializeObject(new List<string>()))));
        }
        private void SearchEntry_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            AutoSuggestBox autoSuggestBox = (AutoSuggestBox)sender;
            // Replaces the suggestion list on every text change with the results of the current
            // prefix match.
            autoSuggestBox.ItemsSource = GetSuggestions(autoSuggestBox.Text);

        }


        /// <summary>
        /// Returns saved searches that start with the input, ignoring case under invariant culture;
        /// for example, "ph" matches "Phone" and "PHOTO". Blank or whitespace input returns null
        /// instead of a list.
        /// </summary>
        List<string> GetSuggestions(string input)
        {
            if (!string.IsNullOrWhiteSpace(input))
                return ViewModel.SearchList.Where(c => c.StartsWith(input, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return null;
        }
        private void SearchEntry_QuerySubmitted(object sender, AutoSuggestBoxQuerySubmittedEventArgs e)
        {
            // Submitting a query runs the view model's search command with no parameter, so the
            // command must get the query text from its own bound state.
            ViewModel.SearchCommand.Execute(null);
        }

        /// <summary>
        /// Two-press exit. The first press shows a "press again" message, starts a 2 s reset and
        /// returns true to swallow the press. A second press within those 2 s returns false, which
        /// lets normal back handling go ahead. Android uses the Toast dependency service; other
        /// platforms use a Community Toolkit toast lasting 3 s, right-to-left when the selected
        /// language is "ar".
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (!BackButton)
            {
                if (Device.RuntimePlatform == "Android")
                {
                    DependencyService.Get<Toast>().Show(AppResources.CloseTost);
                }
                else
                {
                    this.DisplayToastAsync(new ToastOptions
                    {
                        IsRtl = Helpers.Settings.SelectLanguage == "ar",
                        Duration = TimeSpan.FromSeconds(3),
                        MessageOptions = new MessageOptions
                        {
                            Message = AppResources.CloseTost,
                        }
                    });
                }
                // Runs without being awaited, so the flag is set on the next line straight away
                // and cleared about 2000 ms later.
                BackButtonTimer();
                BackButton = true;
                return true;
            }
            else
            {
                return false;
            }
        }
        private async Task BackButtonTimer()
        {
            await System.Threading.Tasks.Task.Delay(2000);
            BackButton = false;
        }

        /// <summary>
        /// Opens a product's detail page modally. The tapped view must be a PancakeView whose
        /// BindingContext is a GetProduct, and taps on products marked unavailable do nothing.
        /// </summary>
        async void ProductDetailClick(object sender, EventArgs e)
        {
            var item = sender as PancakeView;
            if (item is null)
                return;

            var product = item.BindingContext as GetProduct;
            if (product is null)
                return;
            if (product.isAvailable)

                await Navigation.PushModalAsync(new ProductDetail(product));
        }

        /// <summary>
        /// Wired up by the category item template, whose root view is a PancakeView bound to a
        /// Category. A category with exactly one subcategory skips the category list and opens that
        /// subcategory's products directly, first page (0) with 20 items. Any other count,
        /// including zero, opens CategoryListPage.
        /// </summary>
        async void ClickCategory(object sender, EventArgs e)
        {
            var item = sender as PancakeView;
            if (item is null)
                return;

            var category = item.BindingContext as Category;
            if (category is null)
                return;

            if (category.Categorys.Count == 1)
            {
                await Navigation.PushAsync(new FullProductsListPage(new SearchModel
                {
                    CategoryID = category.Categorys[0].ID,
                    KeyWords = new List<string>(),
                    ProductCount = 20,
                    ProductPage = 0,
                }, category.DisplayName,"",category));
            }
            else
            {
                await Navigation.PushAsync(new CategoryListPage(category));
            }
        }
        /// <summary>
        /// Opens the full best-seller list, passing the view model's collection and a localized
        /// title; the other "view all" handlers below work the same way for recently viewed items
        /// and favorites.
        /// </summary>
        async void VireAllTapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ProductsListPage(ViewModel.BestSellProducts, AppResources.BestSeller));
        }
        private void DragGestureRecognizer_DropCompleted(object sender, DropCompletedEventArgs e)
        {
        }
        private void DropBasketITem(object sender, DropEventArgs e)
        {
        }
        private void DragGestureRecognizer_DragStarting(object sender, DragStartingEventArgs e)
        {
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async void ViewAllPreviousViewed(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ProductsListPage(ViewModel.LastViews, AppResources.LastView));
        }
        private void BorderlessSearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
        }

        private async void FavViewAll(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ProductsListPage(ViewModel.FavProducts, AppResources.MyFavorites));
        }

        /// <summary>
        /// Resets the app's root to a navigation page over MainPage with its bar hidden, then shows
        /// LoginPage modally on top. The push is not awaited.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
                var homePage = new HomeTabbedPage();
                NavigationPage navigationPage = new NavigationPage(new MainPage());
                NavigationPage.SetHasNavigationBar(navigationPage, false);
                NavigationPage.SetHasNavigationBar(homePage, false);
                Application.Current.MainPage = navigationPage;
                Application.Current.MainPage.Navigation.PushModalAsync(new LoginPage());
        }
        /// <summary>
        /// Slider tap handler. The Grid's BindingContext must be a SliderModel. The two checks are
        /// independent, so a slider with both a product and a category first shows the product
        /// modally and then pushes the category list.
        /// </summary>
        async private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            var item = sender as Grid;
            if (item is null)
                return;

            var slider = item.BindingContext as SliderModel;
            if (slider is null)
                return;

            if (slider.Product != null)
            {
                await Navigation.PushModalAsync(new ProductDetail(slider.Product));
            }

            if (slider.Category != null)
            {
                await Navigation.PushAsync(new FullProductsListPage(new SearchModel
                {
                    CategoryID = slider.Category.ID,
                    KeyWords = new List<string>(),
                    ProductCount = 20,
                    ProductPage = 0,
                }, slider.Category.DisplayName,"",slider.Category));
            }
        }
        /// <summary>
        /// Starts all four scrolls without awaiting them. Only the category strip animates; the
        /// product strips jump straight to the end of their content.
        /// </summary>
        public void ScrollToAsync()
        {

            CategoriesScrollView.ScrollToAsync(CategoriesScrollView.Content, ScrollToPosition.End, true);
            PreviousViewedScrollView.ScrollToAsync(PreviousViewedScrollView.Content, ScrollToPosition.End, false);
            MyFavoritesScrollView.ScrollToAsync(MyFavoritesScrollView.Content, ScrollToPosition.End, false);
            BestSellerScrollView.ScrollToAsync(BestSellerScrollView.Content, ScrollToPosition.End, false);
        }

        /// <summary>
        /// Each category card is a PancakeView holding a cached image over a name and description.
        /// Colors and fonts come from dynamic resources, so they follow resource changes at
        /// runtime.
        /// </summary>
        private DataTemplate CreateCategoryItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var root = new ViewCell();

                // Failed image loads are retried up to 10 times, 500 ms apart, and the "noimage"
                // file is shown both while loading and after an error.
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
                // The bound Image value is treated as a file name and inserted into a fixed
                // absolute image URL.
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
                // The tap handler reads the category from this PancakeView's BindingContext, so it
                // has to be the root view for the cast in ClickCategory to succeed.
                tappedEvent.Tapped += ClickCategory;
                root.View.GestureRecognizers.Add(tappedEvent);
                return root;

            });
        }

        private void CategoriesScrollView_DescendantAdded(object sender, ElementEventArgs e)
        {
        }

        private void BestSeller_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
        }

        private void BasePage_Appearing_1(object sender, EventArgs e)
        {
        }
    }
}
