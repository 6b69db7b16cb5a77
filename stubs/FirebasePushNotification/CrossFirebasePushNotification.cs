// Stands in for Plugin.FirebasePushNotification: the device's push token and the notification events; the phone's
// "push <title> <body>" command calls Receive, which raises OnNotificationReceived with Data title/body (an empty one
// left out, as a message sent without it).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; } = new FirebasePushNotificationManager();
    }

    public class FirebasePushNotificationManager
    {
        /// <summary>
        /// The token is a random GUID-based string made here, unlike the plugin, whose token comes
        /// from Firebase.
        /// </summary>
        string _token = "fcm-" + Guid.NewGuid().ToString("N");

        /// <summary>This device's push token; a new one raises OnTokenRefresh.</summary>
        public string Token
        {
            get => _token;
            set
            {
                _token = value;
                OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(value));
            }
        }

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        /// <summary>No notification is ever opened from the system tray here.</summary>
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationOpened { add { } remove { } }

        public Task<string> GetTokenAsync() => Task.FromResult(Token);

        /// <summary>The app's process ends (the host puts the phone away): its handlers go with it.</summary>
        public void Reset()
        {
            OnTokenRefresh = null;
            OnNotificationReceived = null;
        }

        /// <summary>A notification arrives while the app runs.</summary>
        public void Receive(string title, string body)
        {
            var data = new Dictionary<string, object>();
            if (title != "")
                data["title"] = title;
            if (body != "")
                data["body"] = body;
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
        }
    }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) { Data = data; }
        public IDictionary<string, object> Data { get; }
    }
}
