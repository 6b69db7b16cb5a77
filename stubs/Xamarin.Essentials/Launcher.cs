// Stands in for Xamarin.Essentials.Launcher, PhoneDialer and Clipboard: the phone prints what it would open,
// dial or copy.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("[open] " + uri);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            Console.WriteLine("[dial] " + number);
        }
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string value)
        {
            Console.WriteLine("[clipboard] " + value);
            return Task.CompletedTask;
        }
    }
}
