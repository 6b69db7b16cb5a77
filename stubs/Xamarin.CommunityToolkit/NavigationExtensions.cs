// Stands in for Xamarin.CommunityToolkit.Extensions: ShowPopup/ShowPopupAsync (called on a Page by the app) and
// DisplayToastAsync, whose toast the phone prints as "[toast] <message>".
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class NavigationExtensions
    {
        public static void ShowPopup(this Page page, Popup popup) => popup.Open();

        public static Task<object> ShowPopupAsync(this Page page, Popup popup) => popup.Open();

        public static Task DisplayToastAsync(this Page page, ToastOptions options)
        {
            Console.WriteLine("[toast] " + options.MessageOptions?.Message);
            return Task.CompletedTask;
        }
    }
}
