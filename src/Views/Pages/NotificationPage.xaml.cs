/*
 * Shows the shared notification list and keeps an empty-list label in step with it while the page
 * is visible.
 */
using System.Collections.Specialized;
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
            // Subscribing only while visible stops a hidden page from handling list events. The
            // direct call sets the label at once, since the list may have changed while the page
            // was away. The handler reads no arguments, so the nulls do no harm.
            Notifications.List.CollectionChanged += List_CollectionChanged;
            List_CollectionChanged(null, null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Notifications.List.CollectionChanged -= List_CollectionChanged;
        }

        // The empty label follows the list, also while the page is open and a notification comes.
        void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            EmptyLabel.IsVisible = Notifications.List.Count == 0;
        }
    }
}
