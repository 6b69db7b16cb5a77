using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelnoLin.Views.Pages.Base;
using WelnoLin.Services.Interface;
using WelnoLin.CustomControl;
using WelnoLin.Views.Popups;
using WelnoLin.ViewModels;

namespace WelnoLin.Views.TabbedPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasketPage : BasePage
    {
        public BasketPage()
        {
            InitializeComponent();
        }
    }
}
