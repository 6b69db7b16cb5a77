/*
 * Provides a reusable navigation bar whose back, title, cart, favourite, add, delete and OK
 * controls are shown or hidden through bindable properties. Each bindable property's change
 * callback runs the matching CLR setter. That setter stores the value and copies it onto the named
 * child control, so both XAML bindings and code assignments reach the UI. The IsModalpage value is
 * mirrored into a private field, which the back tap reads to choose between a modal pop and a
 * stack pop. Taps on the action images are forwarded as public events, while the cart tap switches
 * the root tabbed page to its basket before navigating away.
 */
using System;
using WelnoLin.Helpers;
using WelnoLin.Views.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.PartialViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationBarPartialView : StackLayout
    {
        public NavigationBarPartialView()
        {
            InitializeComponent();

            // The glyph depends on the selected language: "en" gets one glyph and every other
            // language gets the other.
            FontImageSource backIcon = new FontImageSource
            {
                Glyph = Settings.SelectLanguage == "en" ? "\uEAC9" : "\uEACA",
                Size = 50
            };
            // Dynamic resources let the icon's font family and colour follow later changes to
            // those resource dictionary entries, which fixed values would not.
            backIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialFontFamily");
            backIcon.SetDynamicResource(FontImageSource.ColorProperty, "IconBgColor");
            BackButton.Source = backIcon;
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // The handler reads the private isModalpage field when the tap happens, not at
            // construction, so a later IsModalpage change still picks the right kind of pop.
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                if (isModalpage)
                    Navigation.PopModalAsync();
                else
                    Navigation.PopAsync();
            };
            // These go through the CLR setters rather than SetValue, so each flag reaches its
            // child control. FavVisible defaults to true in its bindable property, so this block
            // is what hides the favourite image at start.
            AddVisible = false;
            DeleteVisible = false;
            OkVisible = false;
            FavVisible = false;
            FavVisible2 = false;
            CartVisible = false;
            BackButton.GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// This pattern is shared by every bindable property below. When a binding or style changes
        /// the value, the callback calls the CLR setter. The setter calls SetValue with the same
        /// value, which raises no further callback because the value is unchanged, and then updates
        /// the child control. Without the callback, bindings would change the stored value but not
        /// the child's visibility.
        /// </summary>
        public static BindableProperty CartVisibleProperty = BindableProperty.Create(nameof(CartVisible), typeof(bool), typeof(NavigationBarPartialView), false, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue)
               => ((NavigationBarPartialView)bindable).CartVisible = (bool)newValue);
        public bool CartVisible
        {
            get => (bool)GetValue(CartVisibleProperty);
            set
            {
                SetValue(CartVisibleProperty, value);
                cartImage.IsVisible = value;
            }
        }
        /// <summary>
        /// This is the only visibility flag that defaults to true, but the constructor sets it to
        /// false.
        /// </summary>
        public static BindableProperty FavVisibleProperty = BindableProperty.Create(nameof(FavVisible), typeof(bool), typeof(NavigationBarPartialView), true, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue)
                      => ((NavigationBarPartialView)bindable).FavVisible = (bool)newValue);
        public bool FavVisible
        {
            get => (bool)GetValue(FavVisibleProperty);
            set
            {
                SetValue(FavVisibleProperty, value);
                favImage.IsVisible = value;
            }
        }
        /// <summary>
        /// It is declared OneWay, unlike the TwoWay flags around it, so a bound source is never
        /// updated from this view.
        /// </summary>
        public static BindableProperty DeleteVisibleProperty = BindableProperty.Create(nameof(DeleteVisible), typeof(bool), typeof(NavigationBarPartialView), false, BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue)
            => ((NavigationBarPartialView)bindable).DeleteVisible = (bool)newValue);
        public bool DeleteVisible
        {
            get => (bool)GetValue(DeleteVisibleProperty);
            set
            {
                SetValue(DeleteVisibleProperty, value);
                DeleteButton.IsVisible = value;
            }
        }

        public static BindableProperty AddVisibleProperty = BindableProperty.Create(nameof(AddVisible), typeof(bool), typeof(NavigationBarPartialView), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((NavigationBarPartialView)bindable).AddVisible = (bool)newValue);
        public bool AddVisible
        {
            get => (bool)GetValue(AddVisibleProperty);
            set
            {
                SetValue(AddVisibleProperty, value);
                AddButton.IsVisible = value;
            }
        }
        public static BindableProperty FavVisible2Property = BindableProperty.Create(nameof(FavVisible2), typeof(bool), typeof(NavigationBarPartialView), false, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue)
                      => ((NavigationBarPartialView)bindable).FavVisible2 = (bool)newValue);
        public bool FavVisible2
        {
            get => (bool)GetValue(FavVisible2Property);
            set
            {
                SetValue(FavVisible2Property, value);
                favImage2.IsVisible = value;
            }
        }

        public static BindableProperty OkVisibleProperty = BindableProperty.Create(nameof(OkVisible), typeof(bool), typeof(NavigationBarPartialView), false, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue)
                      => ((NavigationBarPartialView)bindable).OkVisible = (bool)newValue);
        public bool OkVisible
        {
            get => (bool)GetValue(OkVisibleProperty);
            set
            {
                SetValue(OkVisibleProperty, value);
                OkButton.IsVisible = value;
            }
        }
        /// <summary>
        /// This field mirrors IsModalpage for the back tap handler. It starts true to match the
        /// bindable default, because the change callback only runs once a value differs from what
        /// is stored.
        /// </summary>
        private bool isModalpage = true;
        public static BindableProperty IsModalpageProperty = BindableProperty.Create(nameof(IsModalpage), typeof(bool), typeof(NavigationBarPartialView), true, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue)
             => ((NavigationBarPartialView)bindable).IsModalpage = (bool)newValue);
        public bool IsModalpage
        {
            get => (bool)GetValue(IsModalpageProperty);
            set
            {
                SetValue(IsModalpageProperty, value);
                isModalpage = value;
            }
        }
        public static BindableProperty BackButtonVisiblerProperty = BindableProperty.Create(nameof(BackButtonVisibler), typeof(bool), typeof(NavigationBarPartialView), true, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue)
                      => ((NavigationBarPartialView)bindable).BackButtonVisibler = (bool)newValue);
        public bool BackButtonVisibler
        {
            get => (bool)GetValue(BackButtonVisiblerProperty);
            set
            {
                SetValue(BackButtonVisiblerProperty, value);
                BackButton.IsVisible = value;
            }
        }
        public static BindableProperty NavigationTitleProperty = BindableProperty.Create(nameof(NavigationTitle), typeof(string), typeof(NavigationBarPartialView), string.Empty, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue)
                      => ((NavigationBarPartialView)bindable).NavigationTitle = (string)newValue);
        /// <summary>
        /// The text is copied into the Title label, and a null from a binding is passed straight
        /// through.
        /// </summary>
        public string NavigationTitle
        {
            get => (string)GetValue(NavigationTitleProperty);
            set
            {
                SetValue(NavigationTitleProperty, value);
                Title.Text = value;
            }
        }

        /// <summary>
        /// It pops the navigation stack whatever IsModalpage says, unlike the tap recognizer added
        /// in the constructor.
        /// </summary>
        private void BackButtonClick(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        /// <summary>
        /// Favourite events carry a bool instead of EventArgs, telling listeners which of the two
        /// favourite images was tapped.
        /// </summary>
        public delegate void SampleEventHandler(object sender, bool e);
        public event EventHandler OkButtonClick, DeleteButtonClick, AddButtonClick;
        public event SampleEventHandler FavButtonClick;

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // It is raised with this view as sender and null arguments, whereas the add and delete
            // events forward the tapped control and its EventArgs.
            OkButtonClick?.Invoke(this, null);
        }
        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // The sender must be an Image or the cast throws. ClassId "0" maps to false, and any
            // other ClassId, including null, maps to true.
            if(((Image)sender).ClassId=="0")
                FavButtonClick?.Invoke(sender, false);
            else
                FavButtonClick?.Invoke(sender, true);
        }

        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            AddButtonClick?.Invoke(sender, e);
        }

        private void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            DeleteButtonClick?.Invoke(sender, e);
        }

        private async void TapGestureRecognizer_Tapped_4(object sender, EventArgs e)
        {
            // This assumes MainPage is a NavigationPage whose root is a HomeTabbedPage; any other
            // arrangement throws InvalidCastException here. The basket is selected on the root
            // first, and then the current page is dismissed so the root shows. A modal page is
            // popped; otherwise the stack is popped back to the root.
            var rootHome = ((HomeTabbedPage)((NavigationPage)Application.Current.MainPage).RootPage);
            rootHome.GoTOBasket();
            if (IsModalpage)
                await  Application.Current.MainPage.Navigation.PopModalAsync();
            else
                await Application.Current.MainPage.Navigation.PopToRootAsync();
        }
    }
}
