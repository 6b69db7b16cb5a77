using Xamarin.Forms;
using Xamarin.CommunityToolkit.Effects;
using WelnoLin.Views.Pages.Base;
using WelnoLin.AuxScreens;
using static WelnoLin.Style.Guidelines;
using static WelnoLin.Classes.Constants;
using static WelnoLin.Localization.Resources;
using static WelnoLin.Classes.BasicClasses;
using static WelnoLin.Classes.Helpers;
using static WelnoLin.IConstants.IConstants;
using static WelnoLin.Features.PlaceOrder.OrderFactory;
using static WelnoLin.RestApi.WebMethods;
using static WelnoLin.Views.Views.MainScreen;
using WelnoLin.Style;
using WelnoLin.Views.Pages.Aux;
using Xamarin.Essentials;
using static WelnoLin.Views.Features.Welcome.WelcomePage;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using FFImageLoading.Forms;

namespace WelnoLin.Views.TabbedPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BasePage
    {
    }
}
