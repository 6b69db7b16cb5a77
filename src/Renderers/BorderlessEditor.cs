using Xamarin.Forms;

namespace WelnoLin.Renderers
{
    // An Editor that the platform renderers draw without underline or border.
    public class BorderlessEditor : Editor
    {
    }
}
