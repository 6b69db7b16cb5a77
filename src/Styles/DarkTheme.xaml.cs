/*
 * Code-behind of a theme resource dictionary; its constructor loads the resources declared in its
 * XAML.
 */
using Xamarin.Forms;

namespace WelnoLin.Styles
{
    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme()
        {
            InitializeComponent();
        }
    }
}
