using Xamarin.Forms;

namespace WelnoLin.Renderers
{
    // A Picker that the platform renderers draw without underline or border.
    public class BorderlessPicker : Picker
    {
    }
}
