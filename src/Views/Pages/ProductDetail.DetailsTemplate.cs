using WelnoLin.Renderers;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    public partial class ProductDetail : BasePage
    {
        #region Templates
        /// <summary>
        /// Builds a row template whose binding context must expose DisplayName, Details,
        /// SelectedDetails and IsVisible, since every binding below uses those paths.
        /// </summary>
        static DataTemplate CreateDetailsTemplate()
        {
            // The factory runs once per created row, so each row gets its own label, picker and
            // frame.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, "DisplayName");
                nameLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColor");

                var detailsPicker = new BorderlessPicker
                {
                    ItemDisplayBinding = new Binding("DisplayName")
                };
                detailsPicker.SetBinding(Picker.ItemsSourceProperty, "Details");
                // TwoWay writes the user's choice back to SelectedDetails, and the picker lists
                // each entry by its DisplayName.
                detailsPicker.SetBinding(Picker.SelectedItemProperty, "SelectedDetails", BindingMode.TwoWay);
                // Dynamic resources follow later changes to the named resources, so colors update
                // without rebuilding rows.
                detailsPicker.SetDynamicResource(Picker.TitleColorProperty, "LabelTextColor");
                detailsPicker.SetDynamicResource(Picker.TextColorProperty, "LabelTextColor");
                detailsPicker.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

                var pickerFrame = new PancakeView
                {
                    BorderThickness = Device.RuntimePlatform == Device.Android ? 1f
                        : Device.RuntimePlatform == Device.iOS ? 2f
                        : 0f,
                    Padding = new Thickness(10, 0),
                    Content = detailsPicker
                };
                pickerFrame.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(10));
                pickerFrame.SetDynamicResource(PancakeView.BorderColorProperty, "PriceLabelColor");
                pickerFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

                var container = new StackLayout
                {
                    Children = { nameLabel, pickerFrame }
                };
                // Binding visibility on the container hides the label and picker together.
                container.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

                return new ViewCell { View = container };
            });
        }
        #endregion
    }
}
