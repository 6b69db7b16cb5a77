/*
 * Shows a local notification through the LocalNotification plugin and first records it at the
 * front of a static in-memory list. Bound views therefore see it appear at the top before the
 * plugin displays it.
 */
using System.Collections.ObjectModel;
using Plugin.LocalNotification;

namespace WelnoLin.Helpers
{
    public static class Notifications
    {
        // Every notification shown since the app started, newest first (NotificationPage lists them).
        public static ObservableCollection<NotificationRequest> List { get; } = new ObservableCollection<NotificationRequest>();

        public static void Show(string title, string body)
        {
            var notification = new NotificationRequest
            {
                Title = title,
                Description = body
            };
            List.Insert(0, notification);
            NotificationCenter.Show(notification);
        }
    }
}
