using FFImageLoading.Forms;
using Plugin.FirebasePushNotification;
using WelnoLin.CustomViews;
using WelnoLin.Helper;
using WelnoLin.Models;
using WelnoLin.Network;
using WelnoLin.ViewModels;
using WelnoLin.Views.Pages.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XFPINView.Controls;

namespace WelnoLin.Views.TabbedPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BasePage
    {
    }
}
