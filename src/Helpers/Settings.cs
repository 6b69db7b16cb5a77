/*
 * Keeps the app's user and session values as static properties, each read and written straight
 * through Xamarin.Essentials Preferences under a key equal to its property name, except Password
 * and Token, which go through SecureStorage. Getters fall back to a default when nothing is
 * stored: "ar" for the language, 0 for the theme, true for FirstLaunch, false for the other flags,
 * empty text for strings and DateTime.MinValue for BarthDay. Reset wipes both stores but writes
 * back the language, theme, first-launch flag and the two update-request values, so only these
 * survive it.
 */
using System;
using Xamarin.Essentials;

namespace WelnoLin.Helpers
{
    public static class Settings
    {
        public static string SelectLanguage
        {
            get => Preferences.Get("SelectLanguage", "ar");
            set => Preferences.Set("SelectLanguage", value);
        }
        public static int SelectedTheme
        {
            get => Preferences.Get("SelectedTheme", 0);
            set => Preferences.Set("SelectedTheme", value);
        }
        public static bool FirstLaunch
        {
            get => Preferences.Get("FirstLaunch", true);
            set => Preferences.Set("FirstLaunch", value);
        }
        public static bool IsLogin
        {
            get => Preferences.Get("IsLogin", false);
            set => Preferences.Set("IsLogin", value);
        }
        public static bool IsConfirm
        {
            get => Preferences.Get("IsConfirm", false);
            set => Preferences.Set("IsConfirm", value);
        }
        public static bool IsGuest
        {
            get => Preferences.Get("IsGuest", false);
            set => Preferences.Set("IsGuest", value);
        }
        public static string PhoneNumber
        {
            get => Preferences.Get("PhoneNumber", "");
            set => Preferences.Set("PhoneNumber", value);
        }
        public static string Password
        {
            // SecureStorage offers only async calls, so .Result waits for the read; a missing
            // entry comes back null and is turned into "", so callers never get null.
            get => SecureStorage.GetAsync("Password").Result ?? "";
            // Wait() makes the write finish before the setter returns, so a read straight after it
            // sees the new value.
            set => SecureStorage.SetAsync("Password", value).Wait();
        }
        public static string Email
        {
            get => Preferences.Get("Email", "");
            set => Preferences.Set("Email", value);
        }
        public static string FirstName
        {
            get => Preferences.Get("FirstName", "");
            set => Preferences.Set("FirstName", value);
        }
        public static string LastName
        {
            get => Preferences.Get("LastName", "");
            set => Preferences.Set("LastName", value);
        }
        public static DateTime BarthDay
        {
            // DateTime.MinValue is what a caller gets when no birthday was ever stored.
            get => Preferences.Get("BarthDay", DateTime.MinValue);
            set => Preferences.Set("BarthDay", value);
        }
        public static string UserID
        {
            get => Preferences.Get("UserID", "");
            set => Preferences.Set("UserID", value);
        }
        public static string Name
        {
            get => Preferences.Get("Name", "");
            set => Preferences.Set("Name", value);
        }
        public static string Token
        {
            get => SecureStorage.GetAsync("Token").Result ?? "";
            set => SecureStorage.SetAsync("Token", value).Wait();
        }
        public static string LastUpdateRequest
        {
            get => Preferences.Get("LastUpdateRequest", "");
            // Storing "" in place of null keeps the getter's answer the same whether the value was
            // cleared or never set.
            set => Preferences.Set("LastUpdateRequest", value ?? "");
        }
        public static string LastUpdateRequestVersion
        {
            get => Preferences.Get("LastUpdateRequestVersion", "");
            set => Preferences.Set("LastUpdateRequestVersion", value);
        }
        public static bool Update
        {
            get => Preferences.Get("Update", false);
            set => Preferences.Set("Update", value);
        }

        public static void Reset()
        {
            // The kept values must be read before the stores are cleared; read afterwards they
            // would already be back at their defaults.
            var language = SelectLanguage;
            var theme = SelectedTheme;
            var firstLaunch = FirstLaunch;
            var lastUpdateRequest = LastUpdateRequest;
            var lastUpdateRequestVersion = LastUpdateRequestVersion;
            Preferences.Clear();
            SecureStorage.RemoveAll();
            // Writing back after the clear restores the five kept values; Password, Token and
            // every account field stay at their defaults.
            SelectLanguage = language;
            SelectedTheme = theme;
            FirstLaunch = firstLaunch;
            LastUpdateRequest = lastUpdateRequest;
            LastUpdateRequestVersion = lastUpdateRequestVersion;
        }
    }
}
