// Stands in for Xamarin.CommunityToolkit's toast options (UI.Views.Options), as the app fills them for DisplayToastAsync.
using System;

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    public class ToastOptions
    {
        public bool IsRtl { get; set; }
        public TimeSpan Duration { get; set; }
        public MessageOptions MessageOptions { get; set; }
    }

    public class MessageOptions
    {
        public string Message { get; set; }
    }
}
