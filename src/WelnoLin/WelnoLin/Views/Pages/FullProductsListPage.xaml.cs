using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.Models;
using WelnoLin.Tools;
using WelnoLin.Services;
using WelnoLin.Views.Pages.Base;
using WelnoLin.Views.PartialViews;
using WelnoLin.Enums;
using Xamanimation;

namespace WelnoLin.Views.Pages
{
	public partial class FullProductsListPage : BasePage
	{
		public FullProductsListPage()
		{
			InitializeComponent();
		}
    }
}
