using Plugin.LocalNotification;
using Stormlion.PhotoBrowser;
using WelnoLin.Constant;
using WelnoLin.HelperFunction;
using WelnoLin.Helpers;
using WelnoLin.Models;
using WelnoLin.Pages;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages.Base;
using WelnoLin.WebSvc;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetails : BasePage
    {
    }
}
