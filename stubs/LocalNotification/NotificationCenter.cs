// Stands in for Plugin.LocalNotification: what the app's Notifications.Show needs to put a local notification on the
// phone, which prints it as "[notification] <title>: <body>" and keeps it in Shown.
using System;
using System.Collections.Generic;

namespace Plugin.LocalNotification
{
    public class NotificationRequest
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public static class NotificationCenter
    {
        static readonly List<NotificationRequest> shown = new List<NotificationRequest>();

        /// <summary>The notifications shown so far, oldest first.</summary>
        public static IReadOnlyList<NotificationRequest> Shown => shown;

        public static void Show(NotificationRequest request)
        {
            shown.Add(request);
            Console.WriteLine($"[notification] {request.Title}: {request.Description}");
        }
    }
}
