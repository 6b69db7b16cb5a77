using Xamarin.Forms;

namespace WelnoLin.Renderers
{
    // An Entry that the platform renderers draw without underline or border.
    public class BorderlessEntry : Entry
    {
    }
}
