/*
 * Code-behind of the other theme dictionary; constructing it loads the resources its XAML
 * declares.
 */
using Xamarin.Forms;

namespace WelnoLin.Styles
{
    public partial class WhiteTheme : ResourceDictionary
    {
        public WhiteTheme()
        {
            InitializeComponent();
        }
    }
}
