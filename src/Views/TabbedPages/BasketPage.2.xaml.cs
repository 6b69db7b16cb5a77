using WelnoLin.CustomControls;
using WelnoLin.CustomControls.DataControls;
using WelnoLin.Models;
using WelnoLin.Models.DTOs;
using WelnoLin.Models.Enums;
using WelnoLin.Services;
using WelnoLin.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shapes = Xamarin.Forms.Shapes;

namespace WelnoLin.Views.TabbedPages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasketPage : BasePage {
        public BasketPage() {
            InitializeComponent();
        }

    }


}
