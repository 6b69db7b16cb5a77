/*
 * Builds a fixed, ordered list of three first-launch slides, each pairing an embedded image with
 * two localized strings, and exposes it as a bindable collection.
 */
namespace WelnoLin
{
    using System.Collections.ObjectModel;
    using Xamarin.Forms;
    using WelnoLin.Languages;
    using WelnoLin.ViewModel;
    public class SliderItem
    {
        public ImageSource Image { get; set; }
        public string Text { get; set; }
        public string Text2 { get; set; }
        /// <summary>
        /// Set by hand to match the item's position in Sliders (0, 1, 2); nothing keeps the two in
        /// step, so inserting or reordering slides means renumbering.
        /// </summary>
        public int Index { get; set; }
    }
    public class FirstLaunchViewModel : BaseVm
    {
        private ObservableCollection<SliderItem> _Sliders;
        /// <summary>
        /// Replacing the whole collection raises a change notification for Sliders, while adding
        /// items relies on ObservableCollection's own notifications.
        /// </summary>
        public ObservableCollection<SliderItem> Sliders { get { return _Sliders; } set { _Sliders = value; OnPropertyChanged(nameof(Sliders)); } }
        public FirstLaunchViewModel()
        {
            Sliders = new ObservableCollection<SliderItem>();
            Sliders.Add(new SliderItem()
            {
                Image = ImageSource.FromResource("WelnoLin.Images.signup.png"),
                Text2 = AppResources.SignupMessage,
                Index = 0,
                Text = AppResources.Signup
            });

            Sliders.Add(new SliderItem()
            {
                Image = ImageSource.FromResource("WelnoLin.Images.pickproduct1.png"),
                Text2 = AppResources.PickYourProductsMessage,
                Index = 1,
                Text = AppResources.PickYourProducts
            });

            Sliders.Add(new SliderItem()
            {
                Image = ImageSource.FromResource("WelnoLin.Images.placeorder1.png"),
                Text2 = AppResources.PlaceOrderMessage,
                Index = 2,
                Text = AppResources.PlaceOrder
            });
        }
    }
}
