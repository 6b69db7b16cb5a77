/*
 * Holds one loading popup, built on the first read of Loading and reused after that, so every
 * caller shows and dismisses the same instance.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace WelnoLin.Helpers
{
    public static class PopupsHelper
    {
        private static Popup _Loading;

        // The one loading popup (a spinner), shown while a call waits and dismissed after it.
        public static Popup Loading
        {
            get
            {
                if (_Loading == null)
                {
                    var spinner = new ActivityIndicator { IsRunning = true };
                    spinner.SetDynamicResource(ActivityIndicator.ColorProperty, "MainColor");
                    // Light dismiss is off, so tapping outside does not close the popup; only a
                    // Dismiss call does.
                    _Loading = new Popup
                    {
                        Size = new Size(100, 100),
                        IsLightDismissEnabled = false,
                        Content = spinner
                    };
                }
                return _Loading;
            }
        }
    }
}
