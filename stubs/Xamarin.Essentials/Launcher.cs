// Stands in for Xamarin.Essentials.Launcher, PhoneDialer and Clipboard: the phone prints what it would open,
// dial or copy, and keeps the last one.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static string LastOpened { get; private set; }

        public static Task OpenAsync(string uri)
        {
            LastOpened = uri;
            Console.WriteLine("[open] " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri) => OpenAsync(uri?.ToString());
    }

    public static class PhoneDialer
    {
        public static string LastNumber { get; private set; }

        public static void Open(string number)
        {
            LastNumber = number;
            Console.WriteLine("[dial] " + number);
        }
    }

    public static class Clipboard
    {
        static string text;

        public static Task SetTextAsync(string value)
        {
            text = value;
            Console.WriteLine("[clipboard] " + value);
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync() => Task.FromResult(text);
    }
}
