using WelnoLin.Helpers;
using WelnoLin.Views.Pages.Base;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPage : BasePage
    {
        public NotificationPage()
        {
            InitializeComponent();
            NotificationsList.ItemsSource = Notifications.List;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            EmptyLabel.IsVisible = Notifications.List.Count == 0;
        }
    }
}
