// Stands in for Plugin.LocalNotification: what the app's Notifications.Show needs to put a local notification on the
// phone, which prints it as "[notification] <title>: <body>".
using System;

namespace Plugin.LocalNotification
{
    public class NotificationRequest
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public static class NotificationCenter
    {
        public static void Show(NotificationRequest request)
        {
            // Prints only; unlike the plugin, it posts no system notification.
            Console.WriteLine($"[notification] {request.Title}: {request.Description}");
        }
    }
}
