/*
 * Loads the page's XAML at runtime, then looks up two named elements and stores them in fields;
 * the lookups depend on the XAML having been loaded first.
 */
using WelnoLin.CustomControl;
using WelnoLin.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
	public partial class MyAddress : BasePage
	{
		private void __InitComponentRuntime()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::WelnoLin.Views.Pages.MyAddress));
			// The name strings must match the x:Name values in the XAML.
			DetailsLoader = global::Xamarin.Forms.NameScopeExtensions.FindByName<StackLayout>(this, "DetailsLoader");
			ButtonWithSpinner = global::Xamarin.Forms.NameScopeExtensions.FindByName<ButtonWithSpinner>(this, "ButtonWithSpinner");
		}
	}
}
