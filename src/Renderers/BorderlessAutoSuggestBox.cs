using dotMorten.Xamarin.Forms;

namespace WelnoLin.Renderers
{
    // An AutoSuggestBox that the platform renderers draw without underline or border.
    public class BorderlessAutoSuggestBox : AutoSuggestBox
    {
    }
}
