/*
 * Builds the reset-password page in code: a bound Step1, Step2 or Step3 flag shows one of three
 * panels, for a 10-digit phone number, a 4-digit code or a new password entered twice, with their
 * completion events wired to handlers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Shapes;
using WelnoLin.Views.Pages.Base;
using WelnoLin.Views.PartialViews;
using WelnoLin.Views.CustomView;
using WelnoLin.CustomControl;
using WelnoLin.Renderers;
using WelnoLin.MarkupExtensions;
using WelnoLin.Languages;
using XFPINView;
using XFPINView.Helpers;

namespace WelnoLin.Views.Pages
{
    public partial class ResetPassword : BasePage
    {
        private NavigationBarPartialView Navbar;
        private ScrollView Step1ScrollView;
        private BorderlessEntry PhoneNumberEntry;
        private ButtonWithSpinner ButtonWithSpinner;
        private ScrollView Step2ScrollView;
        private PINView PINView1;
        private ActivityIndicator InnerActivityIndicator;
        private ScrollView Step3ScrollView;
        private BorderlessEntry PassEntry;
        private BorderlessEntry PassComEntry;
        /// <summary>
        /// Starts hidden at scale zero and spans all three grid rows.
        /// </summary>
        private Ellipse InnerBoxView;

        /// <summary>
        /// The named fields stay null until this runs.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
            SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            NavigationPage.SetHasNavigationBar(this, false);
            Visual = VisualMarker.Material;

            var rootGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var backgroundImage = new FFImageLoading.Forms.CachedImage
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0.05,
                Source = (ImageSource)new EmbeddedImage { ResourceId = "WelnoLin.Images.bg1.png" }.ProvideValue(null)
            };
            Grid.SetRowSpan(backgroundImage, 3);
            rootGrid.Children.Add(backgroundImage);

            Navbar = new NavigationBarPartialView
            {
                HeightRequest = 50,
                BackButtonVisibler = true,
                Margin = Device.RuntimePlatform == Device.iOS
                    ? new Thickness(20, 40, 20, 20)
                    : Device.RuntimePlatform == Device.Android ? new Thickness(20) : new Thickness(0)
            };
            Navbar.SetValue(NavigationBarPartialView.OkVisibleProperty, false);
            Navbar.SetValue(NavigationBarPartialView.NavigationTitleProperty, AppResources.ResetPassword);
            Navbar.SetValue(NavigationBarPartialView.IsModalpageProperty, true);
            Navbar.SetValue(NavigationBarPartialView.FavVisibleProperty, false);
            rootGrid.Children.Add(Navbar);

            var logoImage = new FFImageLoading.Forms.CachedImage
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 140,
                WidthRequest = 150,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = (ImageSource)new EmbeddedImageSmartStyle { ResourceId = "WelnoLin.Images.logo1.png" }.ProvideValue(null)
            };
            Grid.SetRow(logoImage, 1);
            rootGrid.Children.Add(logoImage);

            var bottomPanel = new PancakeView { Padding = new Thickness(0) };
            bottomPanel.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemColor");
            bottomPanel.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(40, 40, 0, 0));
            Grid.SetRow(bottomPanel, 2);

            var panelStack = new StackLayout();

            // Step 1: phone number
            Step1ScrollView = new ScrollView();
            Grid.SetRow(Step1ScrollView, 1);
            Step1ScrollView.SetBinding(VisualElement.IsVisibleProperty, "Step1");

            var step1Stack = new StackLayout
            {
                Spacing = 20,
                Padding = new Thickness(30),
                HeightRequest = 250
            };

            var phoneLabel = new Label
            {
                FontSize = 15,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)Application.Current.Resources["LabelStyle"],
                Text = AppResources.EnterYourPhoneNumber
            };
            phoneLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
            step1Stack.Children.Add(phoneLabel);

            var phoneIcon = new FontImageSource { Glyph = "\uEC46", Size = 20 };
            phoneIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialFontFamily");
            phoneIcon.SetDynamicResource(FontImageSource.ColorProperty, "IconBgColor");
            var phoneIconImage = new Image { Source = phoneIcon };
            phoneIconImage.SetDynamicResource(VisualElement.StyleProperty, "ImageStyleEntryRegister");

            PhoneNumberEntry = new BorderlessEntry
            {
                Keyboard = Keyboard.Numeric,
                MaxLength = 10,
                Placeholder = AppResources.PhoneNumber
            };
            PhoneNumberEntry.SetDynamicResource(VisualElement.StyleProperty, "BorderlessEntry");
            PhoneNumberEntry.SetBinding(VisualElement.IsEnabledProperty, "PhoneNumberIsEnabled");
            PhoneNumberEntry.SetBinding(Entry.TextProperty, "PhoneNumber");
            PhoneNumberEntry.Completed += PhoneNumberEntry_Completed;

            var phoneFrame = new Frame
            {
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { phoneIconImage, PhoneNumberEntry }
                }
            };
            phoneFrame.SetDynamicResource(VisualElement.StyleProperty, "FrameStyle");
            phoneFrame.SetBinding(Frame.BorderColorProperty, "BC");
            step1Stack.Children.Add(phoneFrame);

            ButtonWithSpinner = new ButtonWithSpinner
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(20)
            };
            ButtonWithSpinner.SetValue(ButtonWithSpinner.TextProperty, AppResources.Next);
            ButtonWithSpinner.SetDynamicResource(ButtonWithSpinner.TextColorProperty, "WhiteDarkFontColor");
            ButtonWithSpinner.SetValue(ButtonWithSpinner.FontSizeProperty, 15d);
            ButtonWithSpinner.SetBinding(ButtonWithSpinner.CommandProperty, "RequestCommand");
            ButtonWithSpinner.SetBinding(ButtonWithSpinner.IsBusyProperty, "IsBusy");
            step1Stack.Children.Add(ButtonWithSpinner);

            Step1ScrollView.Content = step1Stack;
            panelStack.Children.Add(Step1ScrollView);

            // Step 2: confirmation code
            Step2ScrollView = new ScrollView
            {
                Margin = new Thickness(0, 0, 0, 20),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Step2ScrollView.SetBinding(VisualElement.IsVisibleProperty, "Step2");
            Grid.SetRowSpan(Step2ScrollView, 2);

            var step2Stack = new StackLayout
            {
                Padding = new Thickness(30),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = 250
            };

            var confirmationLabel = new Label
            {
                FontSize = 15,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)Application.Current.Resources["LabelStyle"],
                Text = AppResources.ConfirmationMassege
            };
            confirmationLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
            step2Stack.Children.Add(confirmationLabel);

            PINView1 = new PINView
            {
                FlowDirection = FlowDirection.LeftToRight,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            PINView1.SetDynamicResource(PINView.BoxBorderColorProperty, "MainColor");
            PINView1.PINEntryCompleted += PINView1_PINEntryCompleted;
            PINView1.SetValue(PINView.BoxBackgroundColorProperty, Color.FromHex("#11FFCB08"));
            PINView1.SetValue(PINView.AutoDismissKeyboardProperty, true);
            PINView1.SetValue(PINView.BoxShapeProperty, BoxShapeType.RoundCorner);
            PINView1.SetBinding(VisualElement.IsEnabledProperty, "CodeIsEnabled");
            PINView1.SetValue(PINView.PINLengthProperty, 4);
            PINView1.SetValue(PINView.IsPasswordProperty, false);
            PINView1.SetDynamicResource(PINView.BoxFocusColorProperty, "MainColor");
            PINView1.SetValue(PINView.BoxFocusAnimationProperty, FocusAnimationType.ZoomInOut);
            PINView1.SetDynamicResource(PINView.ColorProperty, "MainColor");
            PINView1.SetBinding(PINView.PINValueProperty, "ConfirmationCode");
            step2Stack.Children.Add(PINView1);

            var codeErrorLabel = new Label
            {
                FontSize = 15,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)Application.Current.Resources["LabelStyle"],
                Text = AppResources.ConfirmCodeNotValid,
                TextColor = Color.Red
            };
            codeErrorLabel.SetBinding(VisualElement.IsVisibleProperty, "CodeErorr");
            codeErrorLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
            step2Stack.Children.Add(codeErrorLabel);

            InnerActivityIndicator = new ActivityIndicator
            {
                Scale = Device.RuntimePlatform == Device.iOS
                    ? 1
                    : Device.RuntimePlatform == Device.Android ? 0.7 : 0
            };
            InnerActivityIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "MainColor");
            InnerActivityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            InnerActivityIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            step2Stack.Children.Add(InnerActivityIndicator);

            var resendTap = new TapGestureRecognizer();
            resendTap.SetBinding(TapGestureRecognizer.CommandProperty, "ReSendCommand");

            var resendLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 10),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = AppResources.Resend,
                TextDecorations = TextDecorations.Underline
            };
            resendLabel.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleResend");
            resendLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyle");
            resendLabel.GestureRecognizers.Add(resendTap);
            step2Stack.Children.Add(resendLabel);

            Step2ScrollView.Content = step2Stack;
            panelStack.Children.Add(Step2ScrollView);

            // Step 3: new password
            Step3ScrollView = new ScrollView();
            Grid.SetRow(Step3ScrollView, 1);
            Step3ScrollView.SetBinding(VisualElement.IsVisibleProperty, "Step3");

            var step3Stack = new StackLayout
            {
                Padding = new Thickness(30),
                HeightRequest = 250
            };

            var passIcon = new FontImageSource { Glyph = "\uEC46", Size = 20 };
            passIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialFontFamily");
            passIcon.SetDynamicResource(FontImageSource.ColorProperty, "IconBgColor");
            var passIconImage = new Image { Source = passIcon };
            passIconImage.SetDynamicResource(VisualElement.StyleProperty, "ImageStyleEntryRegister");

            PassEntry = new BorderlessEntry
            {
                IsPassword = true,
                Keyboard = Keyboard.Text,
                MaxLength = 10,
                Placeholder = AppResources.Pass
            };
            PassEntry.SetDynamicResource(VisualElement.StyleProperty, "BorderlessEntry");
            PassEntry.SetBinding(Entry.TextProperty, "Pass");
            PassEntry.Completed += PassEntry_Completed;

            var passFrame = new Frame
            {
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { passIconImage, PassEntry }
                }
            };
            passFrame.SetDynamicResource(VisualElement.StyleProperty, "FrameStyle");
            passFrame.SetBinding(Frame.BorderColorProperty, "BC2");
            step3Stack.Children.Add(passFrame);

            var passConfirmIcon = new FontImageSource { Glyph = "\uEC46", Size = 20 };
            passConfirmIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialFontFamily");
            passConfirmIcon.SetDynamicResource(FontImageSource.ColorProperty, "IconBgColor");
            var passConfirmIconImage = new Image { Source = passConfirmIcon };
            passConfirmIconImage.SetDynamicResource(VisualElement.StyleProperty, "ImageStyleEntryRegister");

            PassComEntry = new BorderlessEntry
            {
                IsPassword = true,
                Keyboard = Keyboard.Text,
                MaxLength = 10,
                Placeholder = AppResources.ConfirmPass
            };
            PassComEntry.SetDynamicResource(VisualElement.StyleProperty, "BorderlessEntry");
            PassComEntry.SetBinding(Entry.TextProperty, "PassCon");
            PassComEntry.Completed += PassComEntry_Completed;

            var passConfirmFrame = new Frame
            {
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { passConfirmIconImage, PassComEntry }
                }
            };
            passConfirmFrame.SetDynamicResource(VisualElement.StyleProperty, "FrameStyle");
            passConfirmFrame.SetBinding(Frame.BorderColorProperty, "BC3");
            step3Stack.Children.Add(passConfirmFrame);

            var resetButton = new ButtonWithSpinner
            {
                Margin = new Thickness(20),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            resetButton.SetValue(ButtonWithSpinner.TextProperty, AppResources.Next);
            resetButton.SetDynamicResource(ButtonWithSpinner.TextColorProperty, "WhiteDarkFontColor");
            resetButton.SetValue(ButtonWithSpinner.FontSizeProperty, 15d);
            resetButton.SetBinding(ButtonWithSpinner.CommandProperty, "ResetCommand");
            resetButton.SetBinding(ButtonWithSpinner.IsBusyProperty, "IsBusy");
            step3Stack.Children.Add(resetButton);

            Step3ScrollView.Content = step3Stack;
            panelStack.Children.Add(Step3ScrollView);

            bottomPanel.Content = panelStack;
            rootGrid.Children.Add(bottomPanel);

            InnerBoxView = new Ellipse
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                HeightRequest = 50,
                Scale = 0,
                IsVisible = false
            };
            InnerBoxView.SetDynamicResource(Shape.FillProperty, "BackgroundColor");
            Grid.SetRowSpan(InnerBoxView, 3);
            rootGrid.Children.Add(InnerBoxView);

            Content = rootGrid;
        }
    }
}
