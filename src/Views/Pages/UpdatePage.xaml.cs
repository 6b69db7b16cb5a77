/*
 * Prompts for a newer app version. Update opens the version's URL and leaves the prompt up. Later
 * records when, and for which version, the prompt was postponed, then restores the page shown
 * before.
 */
using System;
using WelnoLin.Helpers;
using WelnoLin.Models;
using WelnoLin.Views.Pages.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatePage : BasePage
    {
        private readonly UpdateInfo Info;
        private readonly Page Previous;

        public UpdatePage(UpdateInfo info)
        {
            InitializeComponent();
            Info = info;
            // If an update prompt is already showing, this prompt inherits its saved page, so
            // Later never returns to another prompt.
            Previous = Application.Current.MainPage is UpdatePage shown ? shown.Previous : Application.Current.MainPage;
            VersionLabel.Text = "v" + info.NewVersion;
        }

        private async void UpdateClick(object sender, EventArgs e)
        {
            await Launcher.OpenAsync(Info.Url);
        }

        private void LaterClick(object sender, EventArgs e)
        {
            // The "o" format stores the local time as a round-trip ISO 8601 string.
            Settings.LastUpdateRequest = DateTime.Now.ToString("o");
            Settings.LastUpdateRequestVersion = Info.NewVersion;
            Application.Current.MainPage = Previous;
        }
    }
}
