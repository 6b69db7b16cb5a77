/*
 * Tabbed page that lets callers switch the visible tab to Home or Basket by assigning CurrentPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeTabbedPage : TabbedPage
    {
        
        public HomeTabbedPage()
        {
            // Builds the tabs, so Home and Basket are set before either switch method runs.
            InitializeComponent();

        }



        public void GoTOHome()
        {
            CurrentPage = Home;
        }

        public void GoTOBasket()
        {
            CurrentPage = Basket;
        }


        


    }
}
