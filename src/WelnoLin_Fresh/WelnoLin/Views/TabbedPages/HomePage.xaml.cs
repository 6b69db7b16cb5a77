using WelnoLin.DataServices;
using WelnoLin.Localization;
using WelnoLin.Services;
using WelnoLin.Styles;
using WelnoLin.ViewModels;
using WelnoLin.Views.Components.Input;
using WelnoLin.Views.Components.ListCell.Offers;
using WelnoLin.Views.Components.ListCell.Post;
using WelnoLin.Views.Components.Wish;
using WelnoLin.Views.DynamicsContent;
using WelnoLin.Views.Pages.Add_Page;
using WelnoLin.Views.Pages.Base;
using WelnoLin.Views.Pages.Expand;
using WelnoLin.Views.Pages.Search_Page;
using WelnoLin.Views.Pages.Segment_Page;
using WelnoLin.Views.Pages.SideDrawer;
using WelnoLin.Views.Pages.Wish;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.TabbedPages {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class HomePage : BasePage {
    }
}
