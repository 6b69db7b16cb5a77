/*
 * Runs a first-run card carousel. The constructor binds a view model and tracks which card
 * appears, so the back control hides on the first card. One tap handler moves forward a card, or
 * after the last card clears the first-launch setting and replaces the app's root page. The other
 * moves back one card.
 */
using System;
using WelnoLin.CustomEventArgs;
using WelnoLin.Views.CustomView;
using WelnoLin.Delegate;
using WelnoLin.Helpers;
using WelnoLin.Views.Pages.Base;
using WelnoLin.Views.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin
{
    public partial class FirstLaunchPage : BasePage
    {

        public FirstLaunchPage()
        {
            InitializeComponent();
            BindingContext = new FirstLaunchViewModel();
            CarouselView.ItemAppeared += CarouselView_ItemAppeared;
        }

        void CarouselView_ItemAppeared(CardsView view, ItemAppearedEventArgs args)
        {
            if (args.Index == 0)
            {
                BackButton.IsVisible = false;
            }
            else
            {
                BackButton.IsVisible = true;
            }
        }

	
	private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			// With 3 items at index 2, 3 > 2, so the tour ends instead of moving past the last
			// card.
			if(CarouselView.SelectedIndex + 1 > CarouselView.ItemsCount - 1)
			{
				Settings.FirstLaunch = false;
				HomeTabbedPage home = new HomeTabbedPage();
				NavigationPage navigationPage = new NavigationPage(new MainPage());
				NavigationPage.SetHasNavigationBar(navigationPage, false);
				NavigationPage.SetHasNavigationBar(home, false);
				// Replacing the app's MainPage swaps out the root, leaving the carousel out of the
				// new navigation stack.
				Xamarin.Forms.Application.Current.MainPage = navigationPage;
			}
			else
			{
				CarouselView.SelectedIndex += 1;
			}
		}

		private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
		{
			// The guard stops index 0 from dropping to -1.
			if (CarouselView.SelectedIndex -1 >= 0)
			{
				CarouselView.SelectedIndex -= 1;
			}
		}
	}
}
